/*
 * Describes the altar game's collectible things and fills each one from its own text config at
 * startup. AltarGameDefinition.Initialize runs ParseConfig over every thing definition, reading
 * "Key=Value" lines into that thing's fields, mood-text lists and meaning lists. At play time
 * AltarThingDefinition picks random entries from those lists, so Initialize has to run before any
 * GetRandom call to see the config's entries. The parser writes into the same objects the
 * inspector holds and never clears the lists, so a second Initialize appends every entry again.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AltarThingDefinition
{
    /// <summary>
    /// Parsed from the config's Type value; Tarot is the only value GetRandomMeaning treats
    /// differently.
    /// </summary>
    public enum AltarThingType
    {
        Default,
        Tarot,
        Moon
    }
    
    /// <summary>
    /// AltarGameDefinitionUtil.FindThingDefinition looks a thing up by the hash of this string, and
    /// the altar sort in DefinitionManager orders by it.
    /// </summary>
    public string thingDefinitionID = string.Empty;
    public Sprite sprite;
    public Color color = Color.white;
    public string title = string.Empty;
    public TextAsset config;
    /// <summary>
    /// Filled by lines that follow "Text=Found"; updateMoodText gets every other mood line.
    /// </summary>
    public MoodText foundMoodText = new MoodText();
    public MoodText updateMoodText = new MoodText();
    /// <summary>
    /// Holds the last Meaning line parsed, while meaningList holds every one in file order; the
    /// extended and secondary pairs below follow the same pattern.
    /// </summary>
    public string meaning = string.Empty;
    public List<string> meaningList = new List<string>();
    public string extendedMeaning = string.Empty;
    public List<string> extendedMeaningList = new List<string>();
    public string secondaryMeaning = string.Empty;
    public List<string> secondaryMeaningList = new List<string>();
    public string tarot = string.Empty;
    /// <summary>
    /// Parsed with the invariant culture, so "1.5" reads the same on any system locale.
    /// </summary>
    public float yOffset = 0.0f;
    public bool flip = false;
    /// <summary>
    /// Stays true unless the config has a RandomFind line.
    /// </summary>
    public bool canBeFoundRandomly = true;
    public AltarThingType type;

    /// <summary>
    /// Tarot things drawn without the primary meaning get " Reversed" inserted before the first
    /// period of a random meaning, or at its end when it has none.
    /// </summary>
    public string GetRandomMeaning(bool usePrimaryMeaning)
    {
        string meaning = GetRandomElementFromList(meaningList);
        if (type == AltarThingType.Tarot && !usePrimaryMeaning)
        {
            meaning = AddReverseClassifier(meaning);
        }
        return meaning;
    }

    /// <summary>
    /// A text without a '.', an empty meaning too, gets the classifier at its end.
    /// </summary>
    private string AddReverseClassifier(string meaning)
    {
        int index = meaning.IndexOf('.');
        return meaning.Insert(index < 0 ? meaning.Length : index, " Reversed");
    }

    public string GetRandomExtendedMeaning()
    {
        return GetRandomElementFromList(extendedMeaningList);
    }

    public string GetRandomSecondaryMeaning()
    {
        return GetRandomElementFromList(secondaryMeaningList);
    }

    private string GetRandomElementFromList(List<string> list)
    {
        if (list.Count > 0)
        {
            // Next(Count) returns 0 to Count - 1, so with three meanings the index is 0, 1 or 2.
            return list[new System.Random().Next(list.Count)];
        }
        // An empty list yields an empty string rather than throwing.
        return string.Empty;
    }
}

[System.Serializable]
public class AltarGameDefinition
{
    [System.Serializable]
    public class CustomizationDefinition
    {
        public string customizationID = string.Empty;
        public Sprite background;
    }

    public float maxX = 300;
    public float maxY = 400;
    public List<AltarThingDefinition> thingDefinitions = new List<AltarThingDefinition>();
    public List<CustomizationDefinition> customization = new List<CustomizationDefinition>();

    /// <summary>
    /// Definitions are parsed in list order.
    /// </summary>
    public void Initialize()
    {
        for (int i = 0; i < thingDefinitions.Count; ++i)
        {
            ParseConfig(thingDefinitions[i]);
        }
    }

    private void ParseConfig(AltarThingDefinition thingDef)
    {
        // A thing with no config keeps the values set in the inspector.
        if (thingDef.config == null)
        {
            return;
        }
        // Listing "\r\n" first makes a Windows line ending a single break; any blank line the
        // split still makes is skipped below.
        string[] delims = { "\r\n", "\r", "\n" };
        string[] lines = thingDef.config.text.Split(delims, System.StringSplitOptions.None);
        char[] chars = { '=' };
        // Mood lines before the first Text line go into updateMoodText.
        var moodText = thingDef.updateMoodText;
        for (int i = 0; i < lines.Length; ++i)
        {
            string text = lines[i];
            // Split on the first '=' only, so a value may hold '=' itself.
            string[] values = text.Split(chars, 2, System.StringSplitOptions.None);
            // A line with no '=' is skipped, blank lines included.
            if (values.Length < 2)
            {
                continue;
            }

            // Only the value is trimmed and the key is matched exactly, so "Meaning =" with a
            // space before '=' falls to default and is ignored.
            values[1] = values[1].Trim();
            switch (values[0])
            {
                case "Text":    // should be Found Text or Update Text
                    // Only the exact value "Found" switches to found text; any other value, such
                    // as "Update", switches back.
                    if (values[1] == "Found")
                    {
                        moodText = thingDef.foundMoodText;
                    }
                    else
                    {
                        moodText = thingDef.updateMoodText;
                    }
                    break;
                case "VeryGoodMoodText":
                    moodText.veryGoodMoodText.Add(values[1]);
                    break;
                case "GoodMoodText":
                    moodText.goodMoodText.Add(values[1]);
                    break;
                case "NeutralMoodText":
                    moodText.neutralMoodText.Add(values[1]);
                    break;
                case "BadMoodText":
                    moodText.badMoodText.Add(values[1]);
                    break;
                case "VeryBadMoodText":
                    moodText.veryBadMoodText.Add(values[1]);
                    break;
                case "MoodText":
                    // One MoodText line adds the same string to all five mood lists.
                    moodText.veryGoodMoodText.Add(values[1]);
                    moodText.goodMoodText.Add(values[1]);
                    moodText.neutralMoodText.Add(values[1]);
                    moodText.badMoodText.Add(values[1]);
                    moodText.veryBadMoodText.Add(values[1]);
                    break;
                case "Tarot":
                    thingDef.tarot = values[1];
                    break;
                case "Meaning":
                    {
                        // Turns the two characters backslash and n into a real line break, so
                        // "One\nTwo" in the file shows on two lines.
                        string meaning = values[1].Replace("\\n", "\n");
                        thingDef.meaning = meaning;
                        thingDef.meaningList.Add(meaning);
                    }
                    break;
                case "ExtendedMeaning":
                    {
                        string meaning = values[1].Replace("\\n", "\n");
                        thingDef.extendedMeaning = meaning;
                        thingDef.extendedMeaningList.Add(meaning);
                    }
                    break;
                case "SecondaryMeaning":
                    {
                        string meaning = values[1].Replace("\\n", "\n");
                        thingDef.secondaryMeaning = meaning;
                        thingDef.secondaryMeaningList.Add(meaning);
                    }
                    break;
                case "YOffset":
                    // A value that is not a number throws FormatException, which leaves
                    // Initialize, so later definitions are not parsed.
                    thingDef.yOffset = float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "Flip":
                    // bool.Parse accepts "true" or "false" in any letter case; any other value
                    // throws.
                    thingDef.flip = bool.Parse(values[1]);
                    break;
                case "RandomFind":
                    thingDef.canBeFoundRandomly = bool.Parse(values[1]);
                    break;
                case "Type":
                    if (values[1] == "Tarot")
                    {
                        thingDef.type = AltarThingDefinition.AltarThingType.Tarot;
                    }
                    else if (values[1] == "Moon")
                    {
                        thingDef.type = AltarThingDefinition.AltarThingType.Moon;
                    }
                    else
                    {
                        // An unknown or misspelled type resets the thing to Default.
                        thingDef.type = AltarThingDefinition.AltarThingType.Default;
                    }
                    break;
                case "Name":
                    thingDef.title = values[1];
                    break;
                // Unknown keys are ignored.
                default:
                    break;
            }
        }
    }
}
