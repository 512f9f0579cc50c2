/*
 * Serializable customization data: each entry, keyed by a string ID, pairs a crystal sprite and a
 * glow sprite with their own scales (default 1, 1, 1) and a counter-rotate flag.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CrystalsGameDefinition
{
    [System.Serializable]
    public class CustomizationDefinition
    {
        public string customizationID = string.Empty;
        public Sprite crystal;
        public Sprite glow;
        public Vector3 crystalScale = new Vector3(1.0f, 1.0f, 1.0f);
        public Vector3 glowScale = new Vector3(1.0f, 1.0f, 1.0f);

        public bool counterRotate;
    }

    public List<CustomizationDefinition> customization = new List<CustomizationDefinition>();
}
