/*
 * Validates the books game's phrase configs and loads their phrases into each customization's mood
 * lists. Initialize runs ParseConfig over every customization, and the parser points five buckets
 * at the phraseMoodText lists, so adding to a bucket fills the matching mood list directly. Each
 * "Phrase_<Mood>=text" line is trimmed and kept only if it passes the length check. Every rejected
 * line, empty mood list or missing config is logged with Debug.LogError, followed by one summary
 * error; failures are only logged, so play goes on with whatever phrases passed.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BooksGameDefinition
{
    [System.Serializable]
    public class CustomizationDefinition
    {
        public string customizationID = string.Empty;
        public Sprite mood;
        public Sprite boostMood;
        public Color background = Color.white;
        public TextAsset config;
        public MoodText phraseMoodText = new MoodText();
    }

    public List<CustomizationDefinition> customization = new List<CustomizationDefinition>();

    public void Initialize()
    {
        for (int i = 0; i < customization.Count; ++i)
        {
            ParseConfig(customization[i]);
        }
    }

    private void ParseConfig(CustomizationDefinition customizationDef)
    {
        // PhraseBucket is a struct, so each slot starts with a null list and type; all five
        // assignments must come before the loop reads them.
        PhraseBucket[] phraseBuckets = new PhraseBucket[5];

        phraseBuckets[0].list = customizationDef.phraseMoodText.veryGoodMoodText;
        phraseBuckets[0].type = "Phrase_VeryGoodMood";
        phraseBuckets[1].list = customizationDef.phraseMoodText.goodMoodText;
        phraseBuckets[1].type = "Phrase_GoodMood";
        phraseBuckets[2].list = customizationDef.phraseMoodText.neutralMoodText;
        phraseBuckets[2].type = "Phrase_NeutralMood";
        phraseBuckets[3].list = customizationDef.phraseMoodText.badMoodText;
        phraseBuckets[3].type = "Phrase_BadMood";
        phraseBuckets[4].list = customizationDef.phraseMoodText.veryBadMoodText;
        phraseBuckets[4].type = "Phrase_VeryBadMood";

        bool foundErrors = false;

        TextAsset config = customizationDef.config;
        if (config != null)
        {
            string configName = config.name;
            string[] delims = { "\r\n", "\r", "\n" };
            string[] lines = config.text.Split(delims, System.StringSplitOptions.None);
            char[] chars = { '=' };
            
            for (int i = 0; i < lines.Length; ++i)
            {
                string text = lines[i];
                // Line numbers in the error messages count from 1.
                int lineNum = i + 1;

                // Only values[1], the text between the first and any second '=', is read as the
                // phrase.
                string[] values = text.Split(chars, System.StringSplitOptions.None);
                if (values.Length < 2)
                {
                    continue;
                }

                string tag = values[0];
                List<string> textList = null;
                // A tag that matches no bucket leaves textList null, so that line is ignored
                // without an error.
                for (uint ii = 0; ii < phraseBuckets.Length; ++ii)
                {
                    if (tag == phraseBuckets[ii].type)
                    {
                        textList = phraseBuckets[ii].list;
                        break;
                    }
                }

                // If we found the tag we're looking for
                if (textList != null)
                {
                    string phrase = values[1].Trim();
                    if (!string.IsNullOrEmpty(phrase))
                    {
                        string phrase1;
                        string phrase2;
                        // The phrase is kept only when both parts SplitPhrase returns fit in 12
                        // characters; 12 is passed as both part limits and checked again here.
                        BooksGameUtil.SplitPhrase(phrase, 12, 12, out phrase1, out phrase2);
                        if (phrase1.Length <= 12 && phrase2.Length <= 12)
                        {
                            // The whole trimmed phrase is stored, not the split parts.
                            textList.Add(phrase);
                        }
                        else
                        {
                            foundErrors = true;
                            Debug.LogError("ERROR: " + configName + "(line " + lineNum + "): Phrase too long!");
                        }
                    }
                    else
                    {
                        foundErrors = true;
                        Debug.LogError("ERROR: " + configName + "(line " + lineNum + "): Empty phrase!");
                    }
                }
            }

            // Runs only when a config exists, so a missing config reports one "Missing config"
            // error rather than five empty-list ones.
            for (uint i = 0; i < phraseBuckets.Length; ++i)
            {
                if (phraseBuckets[i].list.Count == 0)
                {
                    foundErrors = true;
                    Debug.LogError("ERROR: " + configName + ": does not contain any " + phraseBuckets[i].type + " phrases.");
                }
            }
        }
        else
        {
            foundErrors = true;
            Debug.LogError("ERROR: " + customizationDef.customizationID + ": Missing config.");
        }

        if (foundErrors)
        {
            Debug.LogError("ERROR: " + customizationDef.customizationID + ": Validation failed.");
        }
    }

    /// <summary>
    /// Pairs a config tag with the mood list its phrases are added to.
    /// </summary>
    public struct PhraseBucket
    {
        public List<string> list;
        public string type;
    }
}
