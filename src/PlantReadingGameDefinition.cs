/*
 * Holds a yes reading and a no reading. Initialize parses each one's text config into its readings
 * list and its mood text lists, using Key=Value lines in which Reading lines feed the readings.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlantReadingDefinition
{
    public string readingDefinitionID;

    public TextAsset config;

    /// <summary>
    /// Filled from Reading lines in the config, in file order.
    /// </summary>
    public List<string> readings;
    public MoodText readingMoodText = new MoodText();
}

[System.Serializable]
public class PlantReadingGameDefinition
{
    public PlantReadingDefinition yesReadingDefinition;
    public PlantReadingDefinition noReadingDefinition;

    /// <summary>
    /// Skips a missing definition or a missing config. Keys must match exactly and values are
    /// trimmed. Only text up to a second '=' is kept, and unknown keys or lines without '=' are
    /// ignored.
    /// </summary>
    private void ParseConfig(PlantReadingDefinition readingDef)
    {
        if (readingDef == null || readingDef.config == null) return;

        string[] newlines = new string[] { "\r\n", "\r", "\n" };
        char[] delimieters = new char[] { '=' };

        string[] config = readingDef.config.text.Split(newlines, System.StringSplitOptions.None);

        foreach (string s in config)
        {
            string[] parameter = s.Split(delimieters, System.StringSplitOptions.None);

            if (parameter.Length < 2) continue;

            switch (parameter[0])
            {
                case "Reading":
                    readingDef.readings.Add(parameter[1].Trim());
                    break;
                case "VeryGoodMoodText":
                    readingDef.readingMoodText.veryGoodMoodText.Add(parameter[1].Trim());
                    break;
                case "GoodMoodText":
                    readingDef.readingMoodText.goodMoodText.Add(parameter[1].Trim());
                    break;
                case "NeutralMoodText":
                    readingDef.readingMoodText.neutralMoodText.Add(parameter[1].Trim());
                    break;
                case "BadMoodText":
                    readingDef.readingMoodText.badMoodText.Add(parameter[1].Trim());
                    break;
                case "VeryBadMoodText":
                    readingDef.readingMoodText.veryBadMoodText.Add(parameter[1].Trim());
                    break;
            }
        }
    }

    /// <summary>
    /// Parses the yes reading before the no reading. Both only append, so calling this again
    /// duplicates every entry.
    /// </summary>
    public void Initialize()
    {
        ParseConfig(yesReadingDefinition);
        ParseConfig(noReadingDefinition);
    }
}
