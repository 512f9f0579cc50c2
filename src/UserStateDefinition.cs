/*
 * Mood-keyed containers shared by the other definitions. Text lists, colors, float and int values,
 * sprites and palettes each hold one entry per SelfCareState.MoodLevel and expose a getter that
 * switches on the level. Every getter returns the neutral entry for any level outside its five
 * cases. MoodParameterSet and MoodDefinition bundle these colors and values into serialized mood
 * settings.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MoodText
{
    public List<string> veryGoodMoodText = new List<string>();
    public List<string> goodMoodText = new List<string>();
    public List<string> neutralMoodText = new List<string>();
    public List<string> badMoodText = new List<string>();
    public List<string> veryBadMoodText = new List<string>();

    /// <summary>
    /// Returns the live list rather than a copy, so entries added by the config parsers are what
    /// callers see. A level with no lines yields the empty list created with the instance.
    /// </summary>
    public List<string> GetText(SelfCareState.MoodLevel moodLevel)
    {
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                return veryGoodMoodText;
            case SelfCareState.MoodLevel.GoodMood:
                return goodMoodText;
            case SelfCareState.MoodLevel.NeutralMood:
                return neutralMoodText;
            case SelfCareState.MoodLevel.BadMood:
                return badMoodText;
            case SelfCareState.MoodLevel.VeryBadMood:
                return veryBadMoodText;
        }

        // Reached only for a MoodLevel value outside the five handled cases, such as an integer
        // cast to the enum.
        return neutralMoodText;
    }
}

[System.Serializable]
public class MoodColor
{
    /// <summary>
    /// All five colors default to opaque white until set.
    /// </summary>
    public Color veryGoodMoodColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color goodMoodColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color neutralMoodColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color badMoodColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color veryBadMoodColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Same mapping as MoodText.GetText. Color is a struct, so callers receive a copy.
    /// </summary>
    public Color GetColor(SelfCareState.MoodLevel moodLevel)
    {
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                return veryGoodMoodColor;
            case SelfCareState.MoodLevel.GoodMood:
                return goodMoodColor;
            case SelfCareState.MoodLevel.NeutralMood:
                return neutralMoodColor;
            case SelfCareState.MoodLevel.BadMood:
                return badMoodColor;
            case SelfCareState.MoodLevel.VeryBadMood:
                return veryBadMoodColor;
        }

        return neutralMoodColor;
    }
}

[System.Serializable]
public class MoodValue
{
    /// <summary>
    /// All values default to 0, so an unset level reads as 0.
    /// </summary>
    public float veryGoodMoodValue = 0.0f;
    public float goodMoodValue = 0.0f;
    public float neutralMoodValue = 0.0f;
    public float badMoodValue = 0.0f;
    public float veryBadMoodValue = 0.0f;

    public float GetValue(SelfCareState.MoodLevel moodLevel)
    {
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                return veryGoodMoodValue;
            case SelfCareState.MoodLevel.GoodMood:
                return goodMoodValue;
            case SelfCareState.MoodLevel.NeutralMood:
                return neutralMoodValue;
            case SelfCareState.MoodLevel.BadMood:
                return badMoodValue;
            case SelfCareState.MoodLevel.VeryBadMood:
                return veryBadMoodValue;
        }

        return neutralMoodValue;
    }
}

[System.Serializable]
public class MoodValueInt
{
    public int veryGoodMoodValue = 0;
    public int goodMoodValue = 0;
    public int neutralMoodValue = 0;
    public int badMoodValue = 0;
    public int veryBadMoodValue = 0;

    /// <summary>
    /// Integer counterpart of MoodValue, with the same neutral fallback.
    /// </summary>
    public int GetValue(SelfCareState.MoodLevel moodLevel)
    {
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                return veryGoodMoodValue;
            case SelfCareState.MoodLevel.GoodMood:
                return goodMoodValue;
            case SelfCareState.MoodLevel.NeutralMood:
                return neutralMoodValue;
            case SelfCareState.MoodLevel.BadMood:
                return badMoodValue;
            case SelfCareState.MoodLevel.VeryBadMood:
                return veryBadMoodValue;
        }

        return neutralMoodValue;
    }
}

[System.Serializable]
public class MoodSprite
{
    public Sprite veryGoodMoodSprite;
    public Sprite goodMoodSprite;
    public Sprite neutralMoodSprite;
    public Sprite badMoodSprite;
    public Sprite veryBadMoodSprite;

    /// <summary>
    /// Unassigned sprites are null, and the getter returns that null unchanged.
    /// </summary>
    public Sprite GetSprite(SelfCareState.MoodLevel moodLevel)
    {
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                return veryGoodMoodSprite;
            case SelfCareState.MoodLevel.GoodMood:
                return goodMoodSprite;
            case SelfCareState.MoodLevel.NeutralMood:
                return neutralMoodSprite;
            case SelfCareState.MoodLevel.BadMood:
                return badMoodSprite;
            case SelfCareState.MoodLevel.VeryBadMood:
                return veryBadMoodSprite;
        }

        return neutralMoodSprite;
    }
}

[System.Serializable]
public class Gradient
{
    /// <summary>
    /// count defaults to 2, and all four color slots A to D default to white.
    /// </summary>
    public int count = 2;
    public Color A = Color.white;
    public Color B = Color.white;
    public Color C = Color.white;
    public Color D = Color.white;
}

[System.Serializable]
public class Palette
{
    public List<Gradient> gradients = new List<Gradient>();
}

[System.Serializable]
public class MoodPalette
{
    /// <summary>
    /// Unlike MoodText, these palette fields have no initializer, so an instance built in code
    /// holds null palettes.
    /// </summary>
    public Palette veryGoodMoodPalette;
    public Palette goodMoodPalette;
    public Palette neutralMoodPalette;
    public Palette badMoodPalette;
    public Palette veryBadMoodPalette;

    public Palette GetPalette(SelfCareState.MoodLevel moodLevel)
    {
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                return veryGoodMoodPalette;
            case SelfCareState.MoodLevel.GoodMood:
                return goodMoodPalette;
            case SelfCareState.MoodLevel.NeutralMood:
                return neutralMoodPalette;
            case SelfCareState.MoodLevel.BadMood:
                return badMoodPalette;
            case SelfCareState.MoodLevel.VeryBadMood:
                return veryBadMoodPalette;
        }

        return neutralMoodPalette;
    }
}

[System.Serializable]
public class MoodParameterSet
{
    /// <summary>
    /// Base background and foreground colors plus three MoodColor sets, all defaulting to white.
    /// The three sets are created on construction.
    /// </summary>
    public Color background = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color foreground = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public MoodColor mood = new MoodColor();
    public MoodColor moodIncrease = new MoodColor();
    public MoodColor moodDecrease = new MoodColor();
}

[System.Serializable]
public class MoodDefinition
{
    /// <summary>
    /// boostAlphaMultiplier has no initializer, while the parameter set list starts empty.
    /// </summary>
    public MoodValue boostAlphaMultiplier;
    public List<MoodParameterSet> moodParameterSets = new List<MoodParameterSet>();
}
