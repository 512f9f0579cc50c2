/*
 * Lists the bubbles game's customizations, each an ID with a list of materials; nothing here is
 * parsed or initialized.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BubblesGameDefinition
{
    [System.Serializable]
    public class CustomizationDefinition
    {
        public string customizationID = string.Empty;
        public List<Material> materials;
    }

    public List<CustomizationDefinition> customization = new List<CustomizationDefinition>();
}
