/*
 * Runs a candle self-care mini game as a small state machine. OnEnable sets the state to
 * Initialize and wires up the interaction menu, and Update acts on the state. Initialization loads
 * the saved glow and wax choices, then leaves the candle unlit. A tap lights the flame. While lit,
 * each frame advances two timers: one eases the glow colour over the chosen duration and then
 * restarts, the other applies self care once per completed loop, up to maxLoops. The flame
 * container tilts with the device accelerometer, and closing cancels an unlit candle or finishes a
 * lit one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CandleGame : MonoBehaviour {

    public enum State {
        Initialize,
        Unlit,
        Active,
        Success,
        Cancel,
        Wait,
    }

    [Header("Flame")]
    [SerializeField] private GameObject flameContainer;
    [SerializeField] private GameObject flame;

    [Header("Glow")]
    [SerializeField] private GameObject glowContainer;

    [Header("Wax")]
    [SerializeField] private GameObject wax;

    [Header("Loop")]
    [SerializeField] private float minTime = 10;
    [SerializeField] private float loopTime = 10;
    [SerializeField] private int maxLoops = 10;

    [Header("Debug")]
    [SerializeField] private int customizationGlowIndex;
    [SerializeField] private int customizationWaxIndex;
    [SerializeField] private float deltaColor = 0.125f;

    private readonly float ROTATE_TIME = 0.3f;			  // Amount of time it should take to rotate to the tilt direction.
    private readonly float ROTATE_DAMPEN_DEGREES = 3;  	 // Amount of tilt rotation & plate rotation that counts as 0.

	/// <summary>
	/// Decides what Update does; only Initialize, Unlit and Active have per-frame work. In Success,
	/// Cancel and Wait, both close and interact calls do nothing.
	/// </summary>
	private State state;
    /// <summary>
    /// Replaced by a new instance from the selected glow definition each time the candle is
    /// rebuilt.
    /// </summary>
    [SerializeField] private GameObject glow;
    [SerializeField] private Color glowStart;
    [SerializeField] private Color glowEnd;

    /// <summary>
    /// Restarts after each full duration to repeat the glow fade. loopTimer keeps running through
    /// the lit session and drives loopCount.
    /// </summary>
    private float timer;
    private float loopTimer;
    private int loopCount;

    private static float SUCCESS_TIME = 0;
    private float successTimer;

    public void OnCloseButton() {
        SelfCareMiniGame root = GetComponent<SelfCareMiniGame>();

        // State changes before the root is called, so a second close hits neither branch.
        if (state == State.Unlit) {
            state = State.Cancel;
            root.CancelMiniGame();
        }
        else if (state == State.Active) {
            state = State.Success;
            root.FinishMiniGame(false, false, 1.0f);
        }
    }

    public void OnCustomizationButton(int index) {
        // Indices match the slots registered with SetCustomization in OnEnable: 0 is glow, 1 is
        // wax, 2 is duration; any other index is ignored.
        switch (index) {
            case 0:
                GameFlowManager.Instance.StartInteractionCustomizationOptions(CustomizationItemType.CandleGlow, "Glow");
            break;
            case 1:
                GameFlowManager.Instance.StartInteractionCustomizationOptions(CustomizationItemType.CandleWax, "Wax");
            break;
            case 2:
                OnDurationOptions();
            break;
            default:
            break;
        }
    }

    public Dictionary<string, object> GetCustomizationSettings() {
        CandleGameDefinition candleGameDefinition = DefinitionManager.Instance.interactionDefinitions.candleGameDefinition;

        // Indices come from StartUnlit, which falls back to 0 for a missing choice, so these
        // lookups reflect the customization last loaded.
        CandleGameDefinition.GlowCustomizationDefinition glowCustomizationDefinition = candleGameDefinition.glows[customizationGlowIndex];
        CandleGameDefinition.WaxCustomizationDefinition waxCustomizationDefinition = candleGameDefinition.waxes[customizationWaxIndex];
        Dictionary<string, object> settings = new Dictionary<string, object>();
        settings.Add("candleGlow", glowCustomizationDefinition.customizationID);
        settings.Add("candleWax", waxCustomizationDefinition.customizationID);

        return settings;
    }

    public void OnDurationOptions() {
        List<string> options = new List<string>();
        // These labels must match the cases in CandleUtil.GetCurrentDuration; a label that matches
        // none counts as 60 seconds.
        options.Add("1 Minute");
        options.Add("2 Minutes");
        options.Add("5 Minutes");

        // Pre-selects the stored choice, or 1 Minute when none has been saved.
        string currentOption = "1 Minute";
        OptionsItemState optionsItemState = GameState.Instance.optionsState.options.Find(x => x.type == OptionsItemType.CandleDuration);

        if (optionsItemState != null) {
            currentOption = optionsItemState.option;
        }

        GameFlowManager.Instance.StartToggleOptions(OptionsItemType.CandleDuration, "Duration", options, currentOption);
    }

    void Start() {
        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        // Lets the root component pull the current glow and wax IDs through
        // GetCustomizationSettings.
        miniGame.GetCustomizationSettings += GetCustomizationSettings;

        // Builds the unlit, customized candle before the first Update runs.
        UpdateInitialize();
    }

    void Update() {
        // Initialize still runs while paused, so re-enabling always rebuilds the candle.
        if (gameObject.GetComponent<SelfCareMiniGame>()._pauseMiniGame && state != State.Initialize) {
            return;
        }

        switch (state) {
            case State.Initialize:
                UpdateInitialize();
            break;
            case State.Unlit:
                UpdateUnlit();
            break;
            case State.Active: 
                UpdateActive();
            break;
            default:
            break;
        }
    }

    void OnEnable() {
        // Keeps the screen awake during the game; OnDisable restores the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GetComponent<SelfCareMiniGame>()._tutorialNeeded = true;
        GameFlowManager.Instance.ClearCurrentInteraction();
        GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;
        InteractionMenu interactionMenu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren<InteractionMenu>();
        interactionMenu.Clear();
        interactionMenu.OnInteractionCustomization += OnCustomizationButton;
        interactionMenu.OnInteractionTutorial += gameObject.GetComponent<SelfCareMiniGame>().ShowTutorial;
        interactionMenu.SetCustomization(0, "Glow");
        interactionMenu.SetCustomization(1, "Wax");
        interactionMenu.SetCustomization(2, "Duration");

        // Makes the next Update reset the loop counters and rebuild the unlit candle.
        state = State.Initialize;
    }

    void OnDisable() {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    public void OnInteract() {
        // A tap on an unlit candle lights it; on a lit one it only replays the flicker animation.
        if (state == State.Unlit) {
            StartActive();
        }
        else if (state == State.Active) {
            flame.GetComponent<Animator>().Play("Candle_Flicker");
        }
    }

    private void UpdateInitialize() {
        loopCount = 0;
        loopTimer = 0;

        StartUnlit();
    }

    private void StartActive() {
        timer = 0;        
        flame.SetActive(true);

        state = State.Active;
    }

    private void StartUnlit() {
        SelfCareMiniGame root = GetComponent<SelfCareMiniGame>();
        string selfCareID = root.definitionID;

        CandleGameDefinition candleGameDefinition = DefinitionManager.Instance.interactionDefinitions.candleGameDefinition;

        // Saved state is looked up by the hash code of the definition ID string, the same key
        // UpdateActive uses when applying self care.
        SelfCareObjectState selfCareObjectState = GameState.Instance.FindSelfCareObjectState(selfCareID.GetHashCode());
        SelfCareObjectState.CurrentCustomization currCandleGlow = selfCareObjectState.customizations.Find(x => x.type == CustomizationItemType.CandleGlow);

        string customizationGlowID = currCandleGlow != null? currCandleGlow.customizationID : string.Empty;

        // No saved choice, or a saved ID with no matching definition, gives -1 and falls back to
        // the first entry.
        customizationGlowIndex = candleGameDefinition.glows.FindIndex(x => x.customizationID == customizationGlowID);

        if (customizationGlowIndex == -1) {
            customizationGlowIndex = 0;
        }

        SelfCareObjectState.CurrentCustomization currCandleWax = selfCareObjectState.customizations.Find(x => x.type == CustomizationItemType.CandleWax);

        string customizationWaxID = currCandleWax != null ? currCandleWax.customizationID: string.Empty;

        customizationWaxIndex = candleGameDefinition.waxes.FindIndex(x => x.customizationID == customizationWaxID);

        if (customizationWaxIndex == -1) {
            customizationWaxIndex = 0;
        }

        timer = 0;

        // The old glow is destroyed before a new one is made, so repeated rebuilds don't pile up
        // glow instances.
        if (glow != null) {
            Destroy(glow);
        }

        glow = Instantiate(candleGameDefinition.glows[customizationGlowIndex].glow, glowContainer.transform);
        glowStart = candleGameDefinition.glows[customizationGlowIndex].glowStart;
        glowEnd = candleGameDefinition.glows[customizationGlowIndex].glowEnd;

        // Starts the image at glowStart so the fade in UpdateActive begins from the start colour.
        glow.GetComponent<Image>().color = glowStart;

        wax.GetComponent<Image>().sprite = candleGameDefinition.waxes[customizationWaxIndex].wax;
        flame.SetActive(false);
        // The flame stays hidden, with its tint reset, until the player lights it.
        flame.GetComponent<Image>().color = Color.white;

        state = State.Unlit;
    }

    private void UpdateUnlit() {
    }

    private void UpdateActive() {
        timer += Time.deltaTime;
        loopTimer += Time.deltaTime;

        RotateFlame();

        // Only apply interactions at the end of loops
        if (loopCount < maxLoops) {
            // With loopTime 10, a loopTimer of 25.3 gives loopCount 2; if it was 1, self care is
            // applied once. Each frame where the count changes makes one call, even if the count
            // rose by more than one.
            int tempCount = loopCount;
            loopCount = (int)(loopTimer / loopTime);
            // Holding loopCount at maxLoops also makes the outer check fail from then on, ending
            // self care for the session.
            if (loopCount > maxLoops)
                loopCount = maxLoops;

            if (loopCount != tempCount) {
                SelfCareMiniGame root = GetComponent<SelfCareMiniGame>();
                string selfCareID = root.definitionID;
                SelfCareObjectState selfCareObjectState = GameState.Instance.FindSelfCareObjectState(selfCareID.GetHashCode());
                selfCareObjectState.ApplySelfCare(root.selfCareObject, root._firstRound, 1.0f);
            }
        }

        // Read every frame, so a duration changed in the options takes effect mid-session.
        float duration = CandleUtil.GetCurrentDuration();

        if (timer < duration) {
            // The target colour is the lerp at timer/duration; for example, 30 of 60 seconds gives
            // the midpoint of glowStart and glowEnd. It is passed with the current colour and a
            // step of deltaColor scaled by frame time.
            glow.GetComponent<Image>().color = SelfCareUtil.CalculateColor(Color.Lerp(glowStart, glowEnd, timer / duration), glow.GetComponent<Image>().color, deltaColor * Time.deltaTime);
        }
        else {
            // Flags the root once the glow has run its full duration.
            GetComponent<SelfCareMiniGame>()._midInteraction = true;
            // Resetting the timer restarts the glow; loops count on loopTimer, which runs on, so
            // the cap holds over the whole session.
            timer = 0;
        }
    }

    private void RotateFlame() {
        Vector3 input = Input.acceleration;

        // If the device tilt is too small, or the device is tilted upward, don't do it.
        if ((Mathf.Abs(input.x) < 0.05f && Mathf.Abs(input.y) < 0.1f) || input.y > 0) {
            // Stop rotating.
            return;
        }

        // Find which way the input is facing.
        float targetAngle = 0;
        // Only y at or below 0 gets here. For y below 0 the two steps reduce to 90 times x, so x =
        // 0.5 gives 45 degrees. The other branches handle y of exactly 0, giving -90 for negative
        // x and 90 otherwise.
        if (input.y < 0) {
            targetAngle = -90.0f * input.x + 90;
        }
        else if (input.x < 0) {
            targetAngle = 180;
        }
        else {
            targetAngle = 0;
        }
        targetAngle = 90 - targetAngle;

        // If device is at minimum level of degrees of movement, set angle to zero.
        if (Mathf.Abs(targetAngle) < ROTATE_DAMPEN_DEGREES) {
            targetAngle = 0.0f;
        }

        // Rotate flame plate toward the desired angle.
        float flameContainerAngle = flameContainer.transform.localRotation.eulerAngles.z;
        // Euler z comes back between 0 and 360; for example, 350 becomes -10, so it compares with
        // targetAngle on the same signed scale.
        if (flameContainerAngle > 180) {
            flameContainerAngle -= 360;
        }

        float controlDelta = (targetAngle - flameContainerAngle);
        // Within 3 degrees of a nonzero target the plate stops, but a zero target keeps being
        // corrected.
        if (Mathf.Abs(controlDelta) < ROTATE_DAMPEN_DEGREES && Mathf.Abs(targetAngle) > ROTATE_DAMPEN_DEGREES) {
            controlDelta = 0;
        }
        // Dividing by ROTATE_TIME gives a rate that would close the gap in 0.3 seconds; a 45
        // degree gap turns at 150 degrees per second, and the rate falls as the gap shrinks.
        controlDelta /= ROTATE_TIME;

        // Apply rotation.
        flameContainer.transform.Rotate(new Vector3(0, 0, controlDelta * Time.deltaTime));
    }
}
