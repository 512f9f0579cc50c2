/*
 * Turns the player's current mood into affirmation lines and applies self-care effects to that
 * mood. Each text path asks GameState for the current mood level and picks the matching
 * affirmation list from DefinitionManager's self-care definition. It then hands that list to
 * ChooseText, which refreshes the state's variables before SelfCareUtil selects a line.
 * DoMoodUpdate and DoSelfUpdate send the chosen line to GameFlowManager.StartVoice, while
 * DoWelcomeMessage wraps it in a one-off tutorial. DoSelfCare is the only method here that writes
 * state: it moves the stored mood along a sine curve and clamps it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelfCareManager : MonoBehaviour
{
    private static SelfCareManager instance = null;
    /// <summary>
    /// Finds the scene's SelfCareManager on first access and caches it. If none exists, the getter
    /// returns null and searches again on the next access.
    /// </summary>
    public static SelfCareManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType(typeof(SelfCareManager)) as SelfCareManager;
            }

            return instance;
        }
    }

    public void DoMoodUpdate()
    {
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        SelfCareDefinition selfCareDefinition = DefinitionManager.Instance.selfCareDefinition;
        string text = string.Empty;
        // Each of the five mood levels maps to its own affirmation list. A level outside these
        // cases leaves text empty, and the empty string is still passed to StartVoice.
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.veryGoodMoodText);
                break;
            case SelfCareState.MoodLevel.GoodMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.goodMoodText);
                break;
            case SelfCareState.MoodLevel.NeutralMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.neutralMoodText);
                break;
            case SelfCareState.MoodLevel.BadMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.badMoodText);
                break;
            case SelfCareState.MoodLevel.VeryBadMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.veryBadMoodText);
                break;
        }
        GameFlowManager.Instance.StartVoice(text);
    }

    /// <summary>
    /// Picks and voices a line exactly as DoMoodUpdate does.
    /// </summary>
    public void DoSelfUpdate()
    {
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        SelfCareDefinition selfCareDefinition = DefinitionManager.Instance.selfCareDefinition;
        string text = string.Empty;
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.veryGoodMoodText);
                break;
            case SelfCareState.MoodLevel.GoodMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.goodMoodText);
                break;
            case SelfCareState.MoodLevel.NeutralMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.neutralMoodText);
                break;
            case SelfCareState.MoodLevel.BadMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.badMoodText);
                break;
            case SelfCareState.MoodLevel.VeryBadMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.veryBadMoodText);
                break;
        }
        GameFlowManager.Instance.StartVoice(text);
    }

    public void DoSelfCare(float effect)
    {
        float PI = 3.1415927f;
        float motherFactor = GameState.Instance.state.GetMood();
        float effectAbs = Mathf.Abs(effect);
        // Scales the effect by a sine of the current mood. The argument runs from -3π/2 at mood 0
        // to about -3.12 at MAX_MOOD, so the sine falls from 1 to about -0.02. Adding min(effect,
        // 0) lowers the result for negative effects. With effect -10: mood 0 gives 10 × 1 − 10 =
        // 0, and half of MAX_MOOD gives 10 × 0.70 − 10 = −3. A positive 10 at half mood adds about
        // 7.
        float step1Coefficient = 5f / (DefinitionManager.MAX_MOOD * PI);
        float step1Constant = (-3f * PI) / 2f;
        float effectMin = Mathf.Min(effect, 0f);
        float rawEffect = (effectAbs * Mathf.Sin(step1Coefficient * motherFactor + step1Constant)) + effectMin;
        // The sum is clamped to 0..MAX_MOOD, so a large effect cannot push mood out of range.
        float finalMoodValue = Mathf.Clamp(GameState.Instance.state.GetMood() + rawEffect, 0, DefinitionManager.MAX_MOOD);
        GameState.Instance.state.SetMood(finalMoodValue);
    }

    public void DoWelcomeMessage(bool quick)
    {
        GameFlowManager gameFlowManager = GameFlowManager.Instance;
        // No welcome is shown while a room or interaction tutorial is running.
        if ((gameFlowManager.state == GameFlowManager.GameFlowState.Room && gameFlowManager.roomState == GameFlowManager.RoomState.Tutorial) ||
            (gameFlowManager.state == GameFlowManager.GameFlowState.Interaction && gameFlowManager.interactionState == GameFlowManager.InteractionState.Tutorial))
        { return; }

        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        SelfCareDefinition selfCareDefinition = DefinitionManager.Instance.selfCareDefinition;

        // Until the self-care tutorial has been completed, it is queued in place of the welcome
        // line.
        if (!TutorialUtil.ContainsMatchingTutorial(GameState.Instance.tutorialState.tutorialsDone, selfCareDefinition.tutorial))
        {
            gameFlowManager.TryQueueTutorial(selfCareDefinition.tutorial);
            return;
        }

        string text = string.Empty;
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.veryGoodMoodText);
                break;
            case SelfCareState.MoodLevel.GoodMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.goodMoodText);
                break;
            case SelfCareState.MoodLevel.NeutralMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.neutralMoodText);
                break;
            case SelfCareState.MoodLevel.BadMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.badMoodText);
                break;
            case SelfCareState.MoodLevel.VeryBadMood:
                text = this.ChooseText(selfCareDefinition.affirmationText.veryBadMoodText);
                break;
        }

        // A new tutorial is built on each call and marked playAlways. It goes through the same
        // queue as real tutorials. Passing quick makes the text fade in instead of being typed
        // out.
        Tutorial tutorial = new Tutorial();
        tutorial.tutorialID = "Welcome";
        tutorial.playAlways = true;

        var tutorialText = new TutorialText();
        tutorialText.showTopLevel = true;
        tutorialText.tutorialText = text;
        tutorialText.displayType = quick ? TutorialText.TextDisplayType.Fade : TutorialText.TextDisplayType.Type;
        tutorial.tutorialTexts.Add(tutorialText);
        gameFlowManager.TryQueueTutorial(tutorial);
    }

    private string ChooseText(List<string> textList)
    {
        // Updates the state's variables from the definition first, so the selection sees current
        // values.
        SelfCareState state = GameState.Instance.state;
        state.UpdateVariables(DefinitionManager.Instance.selfCareDefinition);

        return SelfCareUtil.ChooseText(textList, state.currentVariables);
    }
}
