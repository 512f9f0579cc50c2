/*
 * Holds serializable moon data and static lookups over it: hemisphere scales and titles, phase
 * entries with text configs, and image sprites. Initialize parses each phase's config TextAsset
 * into its themes and mood text lists, so it must run before those lists are read.
 * MoonGameDefinitionUtil reads the shared instance from DefinitionManager and finds phase or image
 * entries by comparing each string ID's hash with an int. It picks the current phase or image by
 * mapping elapsed time since a fixed start date onto list order.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MoonHemisphereDefinition
{
    public string hemisphereDefinitionID = string.Empty;

    public float xScale = 1.0f;
    public float yScale = 1.0f;

    public string title = string.Empty;
}

[System.Serializable]
public class MoonPhaseDefinition
{
    public string phaseDefinitionID = string.Empty;

    public TextAsset config;

    public string phaseTitle = string.Empty;

    public List<string> themes = new List<string>();
    public MoodText phaseMoodText = new MoodText();
}

[System.Serializable]
public class MoonImageDefinition
{
    public string imageDefinitionID = string.Empty;

    public Sprite sprite;
    public bool flipX;
}

[System.Serializable]
public class MoonGameDefinition
{
    public List<MoonHemisphereDefinition> hemisphereDefinitions = new List<MoonHemisphereDefinition>();
    public List<MoonPhaseDefinition> phaseDefinitions = new List<MoonPhaseDefinition>();
    public List<MoonImageDefinition> imageDefinitions = new List<MoonImageDefinition>();

    /// <summary>
    /// Parsing only appends to the existing lists, so a second call adds every config line again.
    /// </summary>
    public void Initialize()
    {
        for (int index = 0; index < phaseDefinitions.Count; index++)
        {
            ParseConfig(phaseDefinitions[index]);
        }
    }

    /// <summary>
    /// Reads Key=Value lines. Keys must match exactly with no surrounding spaces, and values are
    /// trimmed. Unknown keys and lines without '=' are skipped, and only the text between the first
    /// and second '=' is kept. A repeated key adds one entry each time, so two Themes lines give
    /// two themes.
    /// </summary>
    void ParseConfig(MoonPhaseDefinition phaseDef)
    {
        if (phaseDef.config == null) return;

        // All three line-ending styles are split on, so files saved on any platform parse the same
        // way. \r\n is listed first so that it counts as one break rather than two.
        string[] newlines = new string[] { "\r\n", "\r", "\n" };
        char[] delimieters = new char[] { '=' };

        string[] config = phaseDef.config.text.Split(newlines, System.StringSplitOptions.None);

        foreach (string s in config)
        {
            string[] parameter = s.Split(delimieters, System.StringSplitOptions.None);

            if (parameter.Length < 2) continue;

            switch (parameter[0])
            {
                case "Themes":
                    phaseDef.themes.Add(parameter[1].Trim());
                    break;
                case "VeryGoodMoodText":
                    phaseDef.phaseMoodText.veryGoodMoodText.Add(parameter[1].Trim());
                    break;
                case "GoodMoodText":
                    phaseDef.phaseMoodText.goodMoodText.Add(parameter[1].Trim());
                    break;
                case "NeutralMoodText":
                    phaseDef.phaseMoodText.neutralMoodText.Add(parameter[1].Trim());
                    break;
                case "BadMoodText":
                    phaseDef.phaseMoodText.badMoodText.Add(parameter[1].Trim());
                    break;
                case "VeryBadMoodText":
                    phaseDef.phaseMoodText.veryBadMoodText.Add(parameter[1].Trim());
                    break;
            }
        }
    }
}

public class MoonGameDefinitionUtil
{
    /// <summary>
    /// Returns the first phase whose ID string hashes to the given int, or null if none does. The
    /// int must come from GetHashCode on the same string.
    /// </summary>
    static public MoonPhaseDefinition FindPhaseDefinition(int phaseDefinitionID)
    {
        MoonGameDefinition moonGameDefinition = DefinitionManager.Instance.interactionDefinitions.moonGameDefinition;

        return moonGameDefinition.phaseDefinitions.Find(delegate (MoonPhaseDefinition x) { return x.phaseDefinitionID.GetHashCode() == phaseDefinitionID; });
    }

    static public MoonImageDefinition FindImageDefinition(int imageDefinitionID)
    {
        MoonGameDefinition moonGameDefinition = DefinitionManager.Instance.interactionDefinitions.moonGameDefinition;

        return moonGameDefinition.imageDefinitions.Find(delegate (MoonImageDefinition x) { return x.imageDefinitionID.GetHashCode() == imageDefinitionID; });
    }

    static public string CalculatePhase()
    {
        MoonGameDefinition moonGameDefinition = DefinitionManager.Instance.interactionDefinitions.moonGameDefinition;

        System.DateTime oaDate = new System.DateTime(2018, 03, 17);
        // Both dates become OLE Automation day numbers, so their difference is in days, with the
        // time of day as the fraction.
        float startDate = (float)oaDate.ToOADate();
        float dateNow = (float)System.DateTime.Now.ToOADate();
        float difference = dateNow - startDate;

        // The elapsed days divided by 29.53 give a cycle count; its fractional part is the
        // position within the current cycle.
        float moonPhaseFloat = difference / 29.53f;

        int moonPhase = (int)moonPhaseFloat;

        int totalPhases = moonGameDefinition.phaseDefinitions.Count;

        // Example with 8 phases: 12.4 cycles leaves 0.4, and 8 * 0.4 = 3.2 truncates to index 3.
        int phaseIndex = (int)((float)totalPhases * (moonPhaseFloat - moonPhase));

        // Before the start date the fraction is negative (for example -0.25 * 8 = -2), so such
        // indices fall back to the first entry.
        if (phaseIndex < 0 || phaseIndex >= moonGameDefinition.phaseDefinitions.Count)
        {
            phaseIndex = 0;
        }

        return moonGameDefinition.phaseDefinitions[phaseIndex].phaseDefinitionID;
    }

    /// <summary>
    /// Uses the same calculation as CalculatePhase but indexes the image list. With 4 images and a
    /// fraction of 0.4, 4 * 0.4 = 1.6 gives image 1, while 8 phases give phase 3.
    /// </summary>
    static public string CalculateImage()
    {
        MoonGameDefinition moonGameDefinition = DefinitionManager.Instance.interactionDefinitions.moonGameDefinition;

        System.DateTime oaDate = new System.DateTime(2018, 03, 17);
        float startDate = (float)oaDate.ToOADate();
        float dateNow = (float)System.DateTime.Now.ToOADate();
        float difference = dateNow - startDate;

        float moonPhaseFloat = difference / 29.53f;

        int moonPhase = (int)moonPhaseFloat;

        int totalImages = moonGameDefinition.imageDefinitions.Count;

        int imageIndex = (int)((float)totalImages * (moonPhaseFloat - moonPhase));

        if (imageIndex < 0 || imageIndex >= moonGameDefinition.imageDefinitions.Count)
        {
            imageIndex = 0;
        }

        return moonGameDefinition.imageDefinitions[imageIndex].imageDefinitionID;
    }
}
