/*
 * Lists the clothes customizations, each pairing an ID with its color groups; nothing here parses
 * or initializes data.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ClothesGameDefinition
{
    [System.Serializable]
    public class CustomizationDefinition
    {
        public string customizationID = string.Empty;
        public List<ColorGroup> clothesColorGroups = new List<ColorGroup>();
    }

    public List<CustomizationDefinition> customization = new List<CustomizationDefinition>();
}
