/*
 * Serializable data with two lists. Named breathing patterns hold in, hold and out times plus
 * three control values. Customization entries hold a material, a background color and sprite, a
 * boost sprite, a sprite list, an animate flag and a scale.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlantBreatheGameDefinition
{
    [System.Serializable]
    public class PatternDefinition
    {
        public string name = string.Empty;
        public float breatheInTime;
        public float holdBreathTime;
        public float breatheOutTime;

        public float controlA;
        public float controlB;
        /// <summary>
        /// controlC defaults to 1, while controlA and controlB default to 0.
        /// </summary>
        public float controlC = 1.0f;
    }

    [System.Serializable]
    public class CustomizationDefinition
    {
        public string customizationID = string.Empty;
        public Material material;
        public Color backgroundColor;
        public Sprite background;
        public Sprite boost;
        public List<Sprite> sprites = new List<Sprite>();

        public bool animateBackground = true;

        public float scale = 1.0f;
    }

    public List<PatternDefinition> patterns = new List<PatternDefinition>();
    public List<CustomizationDefinition> customization = new List<CustomizationDefinition>();
}
