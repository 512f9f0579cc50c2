/*
 * Defines tarot card data grouped by customization; each customization pairs card back art and
 * colors with its own card list. Initialize walks every card in every customization and parses its
 * config TextAsset into upright and reversed themes and mood texts. TarotGameDefinitionUtil reads
 * the shared definition from DefinitionManager. It picks a customization either by ID hash or by
 * list index, then finds a card in it by the hash of the card ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TarotCardDefinition
{
    public string cardDefinitionID;

    public TextAsset config;

    public Sprite cardSprite;

    public string cardTitle;
    public List<string> themes;
    public List<string> themesReversed;

    public MoodText cardMoodText = new MoodText();
    public MoodText cardMoodTextReversed = new MoodText();
}

[System.Serializable]
public class TarotGameDefinition
{
    [System.Serializable]
    public class CustomizationDefinition
    {
        public string customizationID = string.Empty;

        public Sprite cardBack;
        public Color cardBackColor = Color.black;

        public Sprite cardBackImage;
        public Color cardBackImageColor = Color.white;

        public List<TarotCardDefinition> cardDefinitions = new List<TarotCardDefinition>();
    }

    public List<CustomizationDefinition> customization = new List<CustomizationDefinition>();

    /// <summary>
    /// Lines are Key=Value, with exact keys and trimmed values. Themes and ThemesReversed go
    /// straight to their lists. The five mood keys go to whichever MoodText the last CardDirection
    /// line selected.
    /// </summary>
    void ParseConfig(TarotCardDefinition cardDef)
    {
        if (cardDef.config == null) return;

        string[] newlines = new string[] { "\r\n", "\r", "\n" };
        char[] delimieters = new char[] { '=' };

        string[] config = cardDef.config.text.Split(newlines, System.StringSplitOptions.None);

        // Starts unset, so mood text lines must follow a CardDirection line.
        MoodText moodText = null;

        for (int index = 0; index < config.Length; index++)
        {
            string s = config[index];

            string[] parameter = s.Split(delimieters, System.StringSplitOptions.None);

            if (parameter.Length < 2) continue;

            switch (parameter[0])
            {
                case "Themes":
                    cardDef.themes.Add(parameter[1].Trim());
                    break;
                case "ThemesReversed":
                    cardDef.themesReversed.Add(parameter[1].Trim());
                    break;
                case "CardDirection":
                    // Zero or any positive number selects the upright texts, and any negative
                    // number selects the reversed ones. For example, CardDirection=1 then
                    // GoodMoodText=Hope adds Hope to cardMoodText, and a later CardDirection=-1
                    // sends the lines after it to cardMoodTextReversed. A non-integer value makes
                    // int.Parse throw.
                    if (int.Parse(parameter[1].Trim()) >= 0)
                    {
                        moodText = cardDef.cardMoodText;
                    }
                    else
                    {
                        moodText = cardDef.cardMoodTextReversed;
                    }
                    break;
                case "VeryGoodMoodText":
                    moodText.veryGoodMoodText.Add(parameter[1].Trim());
                    break;
                case "GoodMoodText":
                    moodText.goodMoodText.Add(parameter[1].Trim());
                    break;
                case "NeutralMoodText":
                    moodText.neutralMoodText.Add(parameter[1].Trim());
                    break;
                case "BadMoodText":
                    moodText.badMoodText.Add(parameter[1].Trim());
                    break;
                case "VeryBadMoodText":
                    moodText.veryBadMoodText.Add(parameter[1].Trim());
                    break;
            }
        }
    }

    /// <summary>
    /// Appends to each card's lists, so it should run once after the definition is loaded.
    /// </summary>
    public void Initialize()
    {
        for (int index = 0; index < customization.Count; index++)
        {
            for (int cardIndex = 0; cardIndex < customization[index].cardDefinitions.Count; cardIndex++)
            {
                ParseConfig(customization[index].cardDefinitions[cardIndex]);
            }
        }
    }
}

public class TarotGameDefinitionUtil
{
    /// <summary>
    /// Finds the first customization whose ID hash equals customizationID, then the first card in
    /// it whose ID hash equals cardDefinitionID. It returns null when no card matches, and it
    /// requires a matching customization.
    /// </summary>
    static public TarotCardDefinition FindCardDefinitionByCustomizationID(int customizationID, int cardDefinitionID)
    {
        TarotGameDefinition tarotGameDefinition = DefinitionManager.Instance.interactionDefinitions.tarotGameDefinition;

        TarotGameDefinition.CustomizationDefinition customizationDefinition = tarotGameDefinition.customization.Find(delegate (TarotGameDefinition.CustomizationDefinition x) { return x.customizationID.GetHashCode() == customizationID; });

        return customizationDefinition.cardDefinitions.Find(delegate (TarotCardDefinition x) { return x.cardDefinitionID.GetHashCode() == cardDefinitionID; });
    }

    /// <summary>
    /// Takes the customization by position, so customizationIndex must lie within the list, then
    /// matches the card by ID hash.
    /// </summary>
    static public TarotCardDefinition FindCardDefinitionByCustomizationIndex(int customizationIndex, int cardDefinitionID)
    {
        TarotGameDefinition tarotGameDefinition = DefinitionManager.Instance.interactionDefinitions.tarotGameDefinition;

        TarotGameDefinition.CustomizationDefinition customizationDefinition = tarotGameDefinition.customization[customizationIndex];

        return customizationDefinition.cardDefinitions.Find(delegate (TarotCardDefinition x) { return x.cardDefinitionID.GetHashCode() == cardDefinitionID; });
    }
}
