/*
 * Holds the candle game's customization data as three inspector-filled lists: combined glow
 * entries, separate glow entries and wax sprites. None of them is parsed or initialized at
 * startup.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CandleGameDefinition
{
    [System.Serializable]
    public class CustomizationDefinition
    {
        public string customizationID = string.Empty;
        public GameObject glow;
        /// <summary>
        /// Without inspector values, glowStart and glowEnd keep the default Color, with all four
        /// channels zero.
        /// </summary>
        public Color glowStart;
        public Color glowEnd;
    }

    [System.Serializable]
    public class GlowCustomizationDefinition
    {
        public string customizationID = string.Empty;
        public GameObject glow;
        public Color glowStart;
        public Color glowEnd;
    }

    [System.Serializable]
    public class WaxCustomizationDefinition
    {
        public string customizationID = string.Empty;
        public Sprite wax;
    }

    public List<CustomizationDefinition> customization = new List<CustomizationDefinition>();
    public List<GlowCustomizationDefinition> glows = new List<GlowCustomizationDefinition>();
    public List<WaxCustomizationDefinition> waxes = new List<WaxCustomizationDefinition>();
}
