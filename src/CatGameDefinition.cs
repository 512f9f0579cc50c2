/*
 * Holds the cat's customization options in three inspector-filled lists: eyes and collars as
 * colors, and trinkets as a sprite with a color.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CatGameDefinition
{
    /// <summary>
    /// The interaction menu's customization buttons, by index.
    /// </summary>
    public enum CustomizeSections
    {
        /// <summary>
        /// Trinket is index 0, Collar 1 and Eyes 2, so reordering these changes which button maps
        /// to which section.
        /// </summary>
        Trinket,
        Collar,
        Eyes
    }

    [System.Serializable]
    public class EyeCustomizationDefinition
    {
        public string customizationID = string.Empty;
        /// <summary>
        /// Color here has no initializer, so an entry left unset is fully transparent black.
        /// </summary>
        public Color color;
    }

    [System.Serializable]
    public class CollarCustomizationDefinition
    {
        public string customizationID = string.Empty;
        public Color color;
    }

    [System.Serializable]
    public class TrinketCustomizationDefinition
    {
        public string customizationID = string.Empty;
        public Sprite trinket;
        public Color color;
    }

    public List<EyeCustomizationDefinition> eyes = new List<EyeCustomizationDefinition>();
    public List<CollarCustomizationDefinition> collars = new List<CollarCustomizationDefinition>();
    public List<TrinketCustomizationDefinition> trinkets = new List<TrinketCustomizationDefinition>();
}
