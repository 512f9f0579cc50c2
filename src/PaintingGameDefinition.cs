/*
 * Serializable customization list in which each entry, keyed by a string ID, holds one painting
 * sprite.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PaintingGameDefinition
{
    [System.Serializable]
    public class CustomizationDefinition
    {
        public string customizationID = string.Empty;
        public Sprite painting;
    }

    public List<CustomizationDefinition> customization = new List<CustomizationDefinition>();
}
