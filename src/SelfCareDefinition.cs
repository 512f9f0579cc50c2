/*
 * Parses two text configs into self-care data that Unity serializes. The main config fills the
 * affirmation mood text and a tutorial, and the variables config fills a list of named variables
 * with their possible values. Both use Key=Value lines and keep state: a TutorialText line opens a
 * new tutorial step that later tutorial keys modify, and a VariableKey line opens a variable that
 * later VariableValue lines extend. Initialize runs main before variables and appends to whatever
 * the lists already hold.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class SelfCareDefinition
{
    [Header("Config")]
    public TextAsset mainConfig;
    public TextAsset variablesConfig;

    [Header("Text")]
    public MoodText affirmationText = new MoodText();

    [Header("Variables")]
    public List<VariableDefinition> variables = new List<VariableDefinition>();

    [Header("Tutorial")]
    public Tutorial tutorial = new Tutorial();

    // Reference to arrows needed for the tutorial
    public List<GameObject> arrows;

    /// <summary>
    /// Keys must match exactly and values are trimmed; lines without '=' or with unknown keys are
    /// skipped. Booleans go through bool.Parse, so values must read true or false in any letter
    /// case. A malformed value throws and stops the remaining lines from being read.
    /// </summary>
    private void ParseMainConfig()
    {
        if (mainConfig == null) return;

        string[] newlines = new string[] { "\r\n", "\r", "\n" };
        char[] delimieters = new char[] { '=' };

        string[] config = mainConfig.text.Split(newlines, System.StringSplitOptions.None);

        // Most recent tutorial step. Step keys must follow a TutorialText line so there is a step
        // to write to.
        TutorialText currentText = null;

        for (int index = 0; index < config.Length; index++)
        {
            string s = config[index];

            string[] parameter = s.Split(delimieters, System.StringSplitOptions.None);

            if (parameter.Length < 2) continue;

            switch (parameter[0])
            {
                case "AffirmationVeryGoodMoodText":
                    affirmationText.veryGoodMoodText.Add(parameter[1].Trim());
                    break;
                case "AffirmationGoodMoodText":
                    affirmationText.goodMoodText.Add(parameter[1].Trim());
                    break;
                case "AffirmationNeutralMoodText":
                    affirmationText.neutralMoodText.Add(parameter[1].Trim());
                    break;
                case "AffirmationBadMoodText":
                    affirmationText.badMoodText.Add(parameter[1].Trim());
                    break;
                case "AffirmationVeryBadMoodText":
                    affirmationText.veryBadMoodText.Add(parameter[1].Trim());
                    break;

                case "TutorialID":
                    // A null tutorial is replaced only on TutorialID and TutorialText lines; the
                    // other tutorial-level keys expect the tutorial to exist already.
                    if (tutorial == null) tutorial = new Tutorial();
                    tutorial.tutorialID = parameter[1].Trim();
                    break;
                case "TutorialPlayAlways":
                    tutorial.playAlways = bool.Parse(parameter[1].Trim());
                    break;
                case "TutorialCondition":
                    // Only this value is recognized. Any other value adds no condition, and
                    // repeated lines add the condition again.
                    if (parameter[1].Trim() == "OnlyIfMiniGameTutorialNeeded")
                    {
                        tutorial.tutorialConditions.Add(TutorialCondition.OnlyIfMiniGameTutorialNeeded);
                    }
                    break;
                // Each TutorialText line starts a new step in file order. For example, two
                // TutorialText lines followed by TutorialArrow=1 set the arrow index on the second
                // step only.
                case "TutorialText":
                    if (tutorial == null) tutorial = new Tutorial();
                    currentText = new TutorialText();
                    currentText.tutorialText = parameter[1].Trim();
                    tutorial.tutorialTexts.Add(currentText);
                    break;
                case "TutorialShowTopLevel":
                    currentText.showTopLevel = bool.Parse(parameter[1].Trim());
                    break;
                case "TutorialArrow":
                    // Stores the parsed integer as given; it is not checked against the arrows
                    // list here.
                    currentText.arrowIndex = int.Parse(parameter[1].Trim());
                    break;
                case "TutorialArrowX":
                    // Coordinates are parsed with the invariant culture, so "0.5" reads the same
                    // on devices whose locale uses a comma as the decimal separator.
                    currentText.arrowPosition.x = float.Parse(parameter[1].Trim(), CultureInfo.InvariantCulture);
                    break;
                case "TutorialArrowY":
                    currentText.arrowPosition.y = float.Parse(parameter[1].Trim(), CultureInfo.InvariantCulture);
                    break;
                case "TutorialPauseIntroductions":
                    currentText.pauseIntroductionTutorials = bool.Parse(parameter[1].Trim());
                    break;
                case "TutorialUnpauseIntroductions":
                    currentText.unpauseIntroductionTutorials = bool.Parse(parameter[1].Trim());
                    break;
                case "TutorialShowObjectsA":
                    currentText.showObjectsA = bool.Parse(parameter[1].Trim());
                    break;
                case "TutorialHideObjectsA":
                    currentText.hideObjectsA = bool.Parse(parameter[1].Trim());
                    break;
                case "TutorialShowObjectsB":
                    currentText.showObjectsB = bool.Parse(parameter[1].Trim());
                    break;
                case "TutorialHideObjectsB":
                    currentText.hideObjectsB = bool.Parse(parameter[1].Trim());
                    break;
                case "TutorialPauseMoodManager":
                    currentText.pauseMoodManager = bool.Parse(parameter[1].Trim());
                    break;
                case "TutorialUnpauseMoodManager":
                    currentText.unpauseMoodManager = bool.Parse(parameter[1].Trim());
                    break;
                case "TutorialScrollX":
                    currentText.scrollPosition.x = float.Parse(parameter[1].Trim(), CultureInfo.InvariantCulture);
                    break;
                case "TutorialScrollY":
                    currentText.scrollPosition.y = float.Parse(parameter[1].Trim(), CultureInfo.InvariantCulture);
                    break;
                case "TutorialFinishStory":
                    currentText.finishStory = bool.Parse(parameter[1].Trim());
                    break;
            }
        }
    }

    private void ParseVariablesConfig()
    {
        if (variablesConfig == null) return;

        string[] newlines = new string[] { "\r\n", "\r", "\n" };
        char[] delimieters = new char[] { '=' };

        string[] config = variablesConfig.text.Split(newlines, System.StringSplitOptions.None);

        // Variable currently receiving values. VariableValue lines must come after a VariableKey
        // line.
        VariableDefinition currentVariable = null;

        for (int index = 0; index < config.Length; index++)
        {
            string s = config[index];

            string[] parameter = s.Split(delimieters, System.StringSplitOptions.None);

            if (parameter.Length < 2) continue;

            switch (parameter[0])
            {
                // Each key opens a separate variable in file order, so a duplicate key creates a
                // second entry rather than extending the first.
                case "VariableKey":
                    currentVariable = new VariableDefinition();
                    variables.Add(currentVariable);
                    currentVariable.name = parameter[1].Trim();
                    break;
                case "VariableValue":
                    // Example: VariableKey=color, VariableValue=red and VariableValue=blue give
                    // one variable named color with the values red and blue.
                    currentVariable.possibleValues.Add(parameter[1].Trim());
                    break;
            }
        }
    }

    /// <summary>
    /// The main config is parsed before the variables. Neither step clears existing lists, so
    /// repeating the call duplicates entries.
    /// </summary>
    public void Initialize()
    {
        ParseMainConfig();
        ParseVariablesConfig();
    }
}
