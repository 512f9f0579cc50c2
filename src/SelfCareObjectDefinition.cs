using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

/// <summary>
/// Holds one self-care object's settings, read from plain-text assets by Initialize rather than
/// edited in the inspector.
/// </summary>
[System.Serializable]
public class SelfCareObjectDefinition
{
    #region Config

    /// <summary>
    /// Chooser defaults to Zero, and any config value other than "Random" or "Progression" also
    /// falls back to Zero.
    /// </summary>
    [System.Serializable]
    public enum Chooser
    {
        Zero = 0,
        Random = 1,
        Progression = 2
    }

    /// <summary>
    /// Filled only by the Parse methods; every list and mood holder starts non-null so the parsers
    /// can Add to them straight away.
    /// </summary>
    public class ConfigValues
    {
        public string displayName;
        public float waitTimeBetweenUses;
        /// <summary>
        /// Set from the "IsDisabled" key in the main config.
        /// </summary>
        public bool isWaiting = false;
        public Chooser chooser = Chooser.Zero;

        /// <summary>
        /// The generic "WaitText" key adds to all five mood lists, while the mood-specific keys add
        /// to one list each.
        /// </summary>
        public MoodText waitText = new MoodText();
        public MoodValue waitStoryChance = new MoodValue();

        /// <summary>
        /// Effects, variables and story tutorials are appended and never cleared, so calling
        /// Initialize twice duplicates them.
        /// </summary>
        public List<SelfCareObjectEffectDefinition> effects = new List<SelfCareObjectEffectDefinition>();
        public List<VariableDefinition> variables = new List<VariableDefinition>();

        public Tutorial introductionTutorial = new Tutorial();
        public Tutorial interactionTutorial = new Tutorial();
        public Tutorial midInteractionTutorial = new Tutorial();
        public Tutorial postInteractionTutorial = new Tutorial();
        public List<Tutorial> storyTutorials = new List<Tutorial>();
    }

    public ConfigValues configValues = new ConfigValues();

    #endregion

    #region Fields

    [SerializeField]
    public string ID = string.Empty;

    [SerializeField]
    private List<TextAsset> effectConfigs = new List<TextAsset>();
    [SerializeField]
    private List<Sprite> imageBank = new List<Sprite>();

    [SerializeField]
    private TextAsset mainConfig;
    [SerializeField]
    private TextAsset variablesConfig;
    [SerializeField]
    private TextAsset tutorialConfig;
    [SerializeField]
    public GameObject miniGame;

    #endregion
    
    #region Initialization

    /// <purpose>Initialize SelfCare Object Definitions</purpose>
    public void Initialize()
    {
        // The main config is parsed first; the other three parsers write to separate parts of
        // configValues, so their order among themselves does not matter.
        ParseMainConfig();
        ParseEffectConfigs();
        ParseVariablesConfig();
        ParseTutorialConfig();

        if (miniGame != null)
        {
            // Replaces the reference with the spawned clone, so a second Initialize would clone
            // the clone.
            miniGame = Object.Instantiate(miniGame) as GameObject;
        }
    }
    
    /// <purpose> Parses the main configuration file </purpose>
    /// <context> This is done so we can give VO and Game Designers a simple text file when they are adding content in the future.</context>
    private void ParseMainConfig()
    {
        // A missing main config leaves every default in configValues untouched.
        if (mainConfig == null)
        {
            return;
        }

        // Break the contents of the file into "lines", 
        // by looking for new line characters.
        string[] lines = mainConfig.text.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);

        // Empty and comment-like lines fall through, because they split into fewer than two
        // tokens.
        for (int i = 0; i < lines.Length; i++)
        {
            // Each line is expected to be composed of a key (the first value) and
            // a value (the second value), separated by an equal sign (=).
            string[] line = lines[i].Split(new char[] { '=' });

            // If the line doesn't contain our basic key/value structure, 
            // skip it and move along to the next line.
            if (line.Length < 2)
            {
                // Only the text before the first '=' and the text after it are read; anything
                // after a second '=' is dropped.
                continue;
            }

            // Our values could be padded with spaces, so trim those off before
            // storing them.
            line[1] = line[1].Trim();

            // Keys are matched exactly, case-sensitive and untrimmed, so "DisplayName =" with a
            // space before '=' is ignored.
            switch (line[0])
            {
                case "DisplayName":
                    this.configValues.displayName = line[1];
                    break;
                case "Chooser":
                    if (line[1] == "Random")
                    {
                        this.configValues.chooser = Chooser.Random;
                    }
                    else if (line[1] == "Progression")
                    {
                        this.configValues.chooser = Chooser.Progression;
                    }
                    else
                    {
                        this.configValues.chooser = Chooser.Zero;
                    }
                    break;
                case "TimeBetweenUses":
                    // float.Parse reads a dot decimal whatever the device's locale, and throws on
                    // malformed text, which aborts the whole Initialize.
                    this.configValues.waitTimeBetweenUses = float.Parse(line[1], CultureInfo.InvariantCulture);
                    break;
                case "IsDisabled":
                    // bool.Parse accepts only "True" or "False" in any casing, and throws on
                    // anything else.
                    this.configValues.isWaiting = bool.Parse(line[1]);
                    break;
                case "WaitText":
                    // One WaitText line becomes one entry in each mood list, so it can be picked
                    // whatever the mood.
                    this.configValues.waitText.veryGoodMoodText.Add(line[1]);
                    this.configValues.waitText.goodMoodText.Add(line[1]);
                    this.configValues.waitText.neutralMoodText.Add(line[1]);
                    this.configValues.waitText.badMoodText.Add(line[1]);
                    this.configValues.waitText.veryBadMoodText.Add(line[1]);
                    break;
                case "VeryGoodMoodWaitText":
                    this.configValues.waitText.veryGoodMoodText.Add(line[1]);
                    break;
                case "GoodMoodWaitText":
                    this.configValues.waitText.goodMoodText.Add(line[1]);
                    break;
                case "NeutralMoodWaitText":
                    this.configValues.waitText.neutralMoodText.Add(line[1]);
                    break;
                case "BadMoodWaitText":
                    this.configValues.waitText.badMoodText.Add(line[1]);
                    break;
                case "VeryBadMoodWaitText":
                    this.configValues.waitText.veryBadMoodText.Add(line[1]);
                    break;
                case "VeryGoodMoodWaitStoryChance":
                    this.configValues.waitStoryChance.veryGoodMoodValue = float.Parse(line[1], CultureInfo.InvariantCulture);
                    break;
                case "GoodMoodWaitStoryChance":
                    this.configValues.waitStoryChance.goodMoodValue = float.Parse(line[1], CultureInfo.InvariantCulture);
                    break;
                case "NeutralMoodWaitStoryChance":
                    this.configValues.waitStoryChance.neutralMoodValue = float.Parse(line[1], CultureInfo.InvariantCulture);
                    break;
                case "BadMoodWaitStoryChance":
                    this.configValues.waitStoryChance.badMoodValue = float.Parse(line[1], CultureInfo.InvariantCulture);
                    break;
                case "VeryBadMoodWaitStoryChance":
                    this.configValues.waitStoryChance.veryBadMoodValue = float.Parse(line[1], CultureInfo.InvariantCulture);
                    break;
            }
        }
    }
    /// <summary>
    /// Each asset is parsed into configValues.effects; the returned definition is not used here.
    /// </summary>
    private void ParseEffectConfigs()
    {
        foreach (TextAsset config in effectConfigs)
        {
            ParseEffectConfig(config);
        }
    }
    
    /// <summary>
    /// One asset may hold several effects, and each "EffectID" line starts a new one, so the return
    /// value is only the last effect.
    /// </summary>
    private SelfCareObjectEffectDefinition ParseEffectConfig(TextAsset effectConfig)
    {
        if (effectConfig == null)
        {
            return null;
        }

        // Break the contents of the file into "lines", 
        // by looking for new line characters.
        string[] lines = effectConfig.text.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
        
        // Stays null until the first EffectID line, so any effect key above it throws
        // NullReferenceException.
        SelfCareObjectEffectDefinition effectDefinition = null;

        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            // Each line is expected to be composed of a key (the first value) and
            // a value (the second value), separated by an equal sign (=).
            string[] tokens = line.Split(new char[] { '=' });

            // If the line doesn't contain our basic key/value structure, 
            // skip it and move along to the next line.
            if (tokens.Length < 2)
            {
                continue;
            }

            // Our values could be padded with spaces, so trim those off before
            // storing them.
            tokens[1] = tokens[1].Trim();

            switch (tokens[0])
            {
                case "EffectID":
                    // The EffectID value itself is never stored; the key only marks where a new
                    // effect begins.
                    effectDefinition = new SelfCareObjectEffectDefinition();
                    this.configValues.effects.Add(effectDefinition);
                    break;
                case "Name":
                    effectDefinition.name = tokens[1];
                    break;
                case "Strength":
                    // Strength defaults to 1.0 and the use limits to 5 when the file leaves them
                    // out.
                    effectDefinition.strength = float.Parse(tokens[1], CultureInfo.InvariantCulture);
                    break;
                case "RandomFactor":
                    effectDefinition.randomFactor = float.Parse(tokens[1], CultureInfo.InvariantCulture);
                    break;

                case "NumEffectiveUses":
                    effectDefinition.numEffectiveUses = int.Parse(tokens[1]);
                    break;
                case "TimeEffectiveUses":
                    effectDefinition.timeEffectiveUses = float.Parse(tokens[1], CultureInfo.InvariantCulture);
                    break;
                case "UsesToNextUpgrade":
                    effectDefinition.usesToNextUpgrade = int.Parse(tokens[1]);
                    break;
                case "CanRepeat":
                    effectDefinition.canRepeat = bool.Parse(tokens[1]);
                    break;

                case "VeryGoodMoodText":
                    effectDefinition.veryGoodMoodText.Add(tokens[1]);
                    break;
                case "GoodMoodText":
                    effectDefinition.goodMoodText.Add(tokens[1]);
                    break;
                case "NeutralMoodText":
                    effectDefinition.neutralMoodText.Add(tokens[1]);
                    break;
                case "BadMoodText":
                    effectDefinition.badMoodText.Add(tokens[1]);
                    break;
                case "VeryBadMoodText":
                    effectDefinition.veryBadMoodText.Add(tokens[1]);
                    break;
            }
        }

        return effectDefinition;
    }

    private void ParseVariablesConfig()
    {
        if (variablesConfig == null)
        {
            return;
        }

        // Break the contents of the file into "lines", 
        // by looking for new line characters.
        string[] lines = variablesConfig.text.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);

        // A "VariableValue" line before any "VariableKey" dereferences this null and throws.
        VariableDefinition variable = null;
    
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];

            // Each line is expected to be composed of a key (the first value) and
            // a value (the second value), separated by an equal sign (=).
            string[] tokens = line.Split(new char[] { '=' });

            // If the line doesn't contain our basic key/value structure, 
            // skip it and move along to the next line.
            if (tokens.Length < 2)
            {
                continue;
            }

            // Our values could be padded with spaces, so trim those off before
            // storing them.
            tokens[1] = tokens[1].Trim();

            switch (tokens[0])
            {
                case "VariableKey":
                    // Each key starts a new variable, and the "VariableValue" lines after it
                    // collect as its possible values, in file order.
                    variable = new VariableDefinition();
                    this.configValues.variables.Add(variable);
                    variable.name = tokens[1];
                    break;
                case "VariableValue":
                    variable.possibleValues.Add(tokens[1]);
                    break;
            }
        }
    }
    
    private void ParseTutorialConfig()
    {
        if (tutorialConfig == null)
        {
            return;
        }

        // Break the contents of the file into "lines", 
        // by looking for new line characters.
        string[] lines = tutorialConfig.text.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);

        // "Tutorial" must come before any tutorial key, and "TutorialText" before any per-text
        // key, otherwise these nulls throw.
        Tutorial tutorial = null;
        TutorialText text = null;
    
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];

            // Each line is expected to be composed of a key (the first value) and
            // a value (the second value), separated by an equal sign (=).
            string[] tokens = line.Split(new char[] { '=' });

            // If the line doesn't contain our basic key/value structure, 
            // skip it and move along to the next line.
            if (tokens.Length < 2)
            {
                continue;
            }

            // Our values could be padded with spaces, so trim those off before
            // storing them.
            tokens[1] = tokens[1].Trim();

            switch (tokens[0])
            {
                // An unknown tutorial name leaves the previous target in place, so the keys that
                // follow go to the earlier tutorial.
                case "Tutorial":
                    // Determine which tutorial we are parsing.
                    if (tokens[1] == "Introduction")
                    {
                        // The four fixed tutorials are filled in place, so repeating a section
                        // appends to the same instance.
                        tutorial = this.configValues.introductionTutorial;
                    }
                    else if (tokens[1] == "Interaction")
                    {
                        tutorial = this.configValues.interactionTutorial;
                    }
                    else if (tokens[1] == "MidInteraction")
                    {
                        tutorial = this.configValues.midInteractionTutorial;
                    }
                    else if (tokens[1] == "PostInteraction")
                    {
                        tutorial = this.configValues.postInteractionTutorial;
                    }
                    else if (tokens[1] == "Story")
                    {
                        // Every Story section creates a new tutorial that plays always, unless a
                        // later TutorialPlayAlways line overrides it.
                        tutorial = new Tutorial();
                        tutorial.playAlways = true;
                        this.configValues.storyTutorials.Add(tutorial);
                    }
                    break;
                case "TutorialID":
                    tutorial.tutorialID = tokens[1];
                    break;
                case "TutorialPlayAlways":
                    tutorial.playAlways = bool.Parse(tokens[1]);
                    break;
                case "TutorialCondition":
                    // Any condition value other than the one listed is silently ignored.
                    if (tokens[1] == "OnlyIfMiniGameTutorialNeeded")
                    {
                        tutorial.tutorialConditions.Add(TutorialCondition.OnlyIfMiniGameTutorialNeeded);
                    }
                    break;
                case "TutorialText":
                    // Keys below apply to the most recent TutorialText until the next one begins.
                    text = new TutorialText();
                    text.tutorialText = tokens[1];
                    tutorial.tutorialTexts.Add(text);
                    break;
                case "TutorialShowTopLevel":
                    text.showTopLevel = bool.Parse(tokens[1]);
                    break;
                case "TutorialArrow":
                    text.arrowIndex = int.Parse(tokens[1]);
                    break;
                case "TutorialArrowX":
                    text.arrowPosition.x = float.Parse(tokens[1], CultureInfo.InvariantCulture);
                    break;
                case "TutorialArrowY":
                    text.arrowPosition.y = float.Parse(tokens[1], CultureInfo.InvariantCulture);
                    break;
                case "TutorialPauseIntroductions":
                    text.pauseIntroductionTutorials = bool.Parse(tokens[1]);
                    break;
                case "TutorialUnpauseIntroductions":
                    text.unpauseIntroductionTutorials = bool.Parse(tokens[1]);
                    break;
                case "TutorialShowObjectsA":
                    text.showObjectsA = bool.Parse(tokens[1]);
                    break;
                case "TutorialHideObjectsA":
                    text.hideObjectsA = bool.Parse(tokens[1]);
                    break;
                case "TutorialShowObjectsB":
                    text.showObjectsB = bool.Parse(tokens[1]);
                    break;
                case "TutorialHideObjectsB":
                    text.hideObjectsB = bool.Parse(tokens[1]);
                    break;
                case "TutorialPauseMoodManager":
                    text.pauseMoodManager = bool.Parse(tokens[1]);
                    break;
                case "TutorialUnpauseMoodManager":
                    text.unpauseMoodManager = bool.Parse(tokens[1]);
                    break;
                case "TutorialScrollX":
                    text.scrollPosition.x = float.Parse(tokens[1], CultureInfo.InvariantCulture);
                    break;
                case "TutorialScrollY":
                    text.scrollPosition.y = float.Parse(tokens[1], CultureInfo.InvariantCulture);
                    break;
                case "TutorialFinishStory":
                    text.finishStory = bool.Parse(tokens[1]);
                    break;
            }
        }
    }
    #endregion
}
