/*
 * Serializable customization list in which each entry, keyed by a string ID, supplies a mood
 * palette and a background sprite.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MassagerGameDefinition
{
    [System.Serializable]
    public class CustomizationDefinition
    {
        public string customizationID = string.Empty;
        public MoodPalette palette;
        public Sprite background;
    }

    public List<CustomizationDefinition> customization = new List<CustomizationDefinition>();
}
