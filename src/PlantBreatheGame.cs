/*
 * Runs a paced breathing exercise as a per-frame state machine on a Unity object that also carries
 * a SelfCareMiniGame component. Setup loads the saved customization's sprites, background and
 * material, hides the prompt texts, and then starts the cycle: breathe in, hold only when the
 * pattern's hold time is above zero, breathe out, and breathe in again. Each phase records start
 * and end colours and scales when it begins, and Update lerps toward them as the phase time grows.
 * Phase lengths come from the pattern named by the saved pace option, looked up again every frame.
 * Each completed exhale counts a breath, applies self-care and can raise the mid-interaction flag,
 * while a countdown timer controls whether the screen may sleep.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlantBreatheGame : MonoBehaviour
{
    /// <summary>
    /// Success and Wait have no branch in Update's switch, so in those states no phase advances and
    /// only the screen-sleep timing runs.
    /// </summary>
    public enum State
    {
        Initialize,
        BreatheIn,
        HoldBreath,
        BreatheOut,
        Success,
        Wait
    }

    static float SUCCESS_TIME = 0;

    [SerializeField]
    private GameObject breatheInText;
    [SerializeField]
    private GameObject holdBreathText;
    [SerializeField]
    private GameObject breatheOutText;

    [SerializeField]
    private GameObject breathingImage;

    [SerializeField]
    private GameObject backgroundImage;
    [SerializeField]
    private GameObject boostImage;

    /// <summary>
    /// Breaths needed before the close button can end the game.
    /// </summary>
    [SerializeField]
    private int minBreathCount = 1;
    /// <summary>
    /// Caps breathCount and is the divisor in the background scale and boost alpha formulas, so it
    /// must be above zero.
    /// </summary>
    [SerializeField]
    private int maxBreathCount = 8;
    /// <summary>
    /// Taps before this many counted breaths are ignored.
    /// </summary>
    [SerializeField]
    private int tapMidInteractionBreathCount = 3;

    /// <summary>
    /// The mid-interaction flag is set only once breathCount is strictly greater than this; with 3
    /// it happens after the fourth counted breath.
    /// </summary>
    [SerializeField]
    private int midInteractionBreathCount = 3;
    
    
    /// <summary>
    /// On the first inhale the breathe-out text starts at alpha 0 instead of fading out from 1,
    /// because no exhale came before it.
    /// </summary>
    private bool firstBreathIn = true;

    /// <summary>
    /// Fade durations divide the phase time to form the lerp fraction; Color.Lerp clamps that
    /// fraction to 1, so a text holds its end colour once the fade time has passed.
    /// </summary>
    [SerializeField]
    private float textFadeInTime;
    [SerializeField]
    private float textFadeOutTime;
    [SerializeField]
    private float breathRate = 1;

    /// <summary>
    /// Overwritten by the HeartManager heartbeat event.
    /// </summary>
    [SerializeField]
    private float heartRate = 80;

    [SerializeField]
    private float boostFadeInTime;
    [SerializeField]
    private float boostFadeOutTime;

    /// <summary>
    /// Each start colour is read from the text's current colour when a phase begins, so a fade
    /// continues from whatever alpha the previous phase left.
    /// </summary>
    Color breatheInTextStartColor;
    Color breatheInTextEndColor;
    Color holdBreathTextStartColor;
    Color holdBreathTextEndColor;
    Color breatheOutTextStartColor;
    Color breatheOutTextEndColor;

    /// <summary>
    /// Index into the definition's customization list, resolved in UpdateInitialize with a fallback
    /// to 0.
    /// </summary>
    int customizationIndex;

    // Image
    int lastSpriteIndex;

    // Background
    [SerializeField]
    private float backgroundImageScaleMin;
    [SerializeField]
    private float backgroundImageScaleMax;

    /// <summary>
    /// Scale range for the current phase, lerped by phase time over the pattern's phase length.
    /// </summary>
    float backgroundImageStartScale;
    float backgroundImageEndScale;

    // Boost
    Color boostImageStartColor;
    Color boostImageEndColor;

    // Stats
    int breathCount;

    // State vars
    float time;
    bool needsVibrate;
    /// <summary>
    /// A screenTimer above this value marks that the screen was released to the system setting, and
    /// the next unpaused frame restarts the keep-awake countdown.
    /// </summary>
    float SCREEN_TIME = 600;
    float screenTimer;
    float successTimer;
    State state;
    /// <summary>
    /// True only during the first second of each inhale, so a pause request takes effect only then.
    /// </summary>
    bool pauseableState;

    // Public methods
    public void OnTap()
    {
        // Do nothing if not enough cycles
        if (breathCount < tapMidInteractionBreathCount)
            return;

        // The flag is read by the SelfCareMiniGame component on the same object.
        gameObject.GetComponent<SelfCareMiniGame>()._midInteraction = true;
    }

    /// <summary>
    /// Also subscribed to GameFlowManager's close event in OnEnable; it ends the game only
    /// mid-breath and after at least minBreathCount breaths.
    /// </summary>
    public void OnCloseButton()
    {
        // Do nothing if not enough cycles
        if (breathCount < minBreathCount)
            return;

        // Do nothing if in state that can't interrupt
        if (state != State.BreatheIn && state != State.HoldBreath && state != State.BreatheOut)
            return;

        StartSuccess();
    }

    public void OnCustomizationButton(int index)
    {
        // Button indices match the SetCustomization calls in OnEnable: 1 is Pace and 0 is Shapes.
        switch (index)
        {
            case 1:
                OnRhythmOptions();
                break;
            case 0:
                GameFlowManager.Instance.StartInteractionCustomizationOptions(CustomizationItemType.BreatheAnimation, "Shapes");
                break;
            default:
                break;
        }
    }

    public void OnRhythmOptions()
    {
        // These names are stored as the pace option and are later matched against pattern names in
        // the definition, so each one needs a pattern of the same name.
        var options = new List<string>();
        options.Add("Calm");
        options.Add("Focus");
        options.Add("Sleep");
        
        string currentState = LookupPatternOption();
        GameFlowManager.Instance.StartToggleOptions(OptionsItemType.BreathePattern, "Pace", options, currentState);
    }
    
    /// <summary>
    /// Registered as the mini game's GetCustomizationSettings delegate in Start and reports the
    /// current pace name and breathing animation ID.
    /// </summary>
    public Dictionary<string, System.Object> GetCustomizationSettings()
    {
        string pattern = LookupPatternOption();
        PlantBreatheGameDefinition definition = DefinitionManager.Instance.interactionDefinitions.plantBreatheGameDefinition;
        PlantBreatheGameDefinition.CustomizationDefinition customization = definition.customization[customizationIndex];

        return new Dictionary<string, System.Object>()
        {
            { "breathePattern", pattern },
            { "breatheAnimation", customization.customizationID }
        };
    }

    // Unity Methods
    void Start()
    {
        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        
        miniGame.GetCustomizationSettings += GetCustomizationSettings;

        HeartManager.Instance.OnHeartBeat += OnHeartBeat;

        // UpdateInitialize already ends by entering BreatheIn, so setting Initialize afterwards
        // makes the first Update run the setup once more before breathing begins.
        UpdateInitialize();
        state = State.Initialize;
    }

    void Update()
    {
        // While paused during the pauseable window, the screen may sleep and the timer is set to
        // the sentinel; the return also stops phase time from advancing.
        if (gameObject.GetComponent<SelfCareMiniGame>()._pauseMiniGame && pauseableState)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            screenTimer = SCREEN_TIME + 1;
            return;
        }
        else if (screenTimer > SCREEN_TIME)
        {
            // Resuming after a pause or on enable keeps the screen awake for a fresh SCREEN_TIME
            // countdown.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            screenTimer = SCREEN_TIME;
        }

        // Once the countdown reaches zero the screen may sleep again; SCREEN_TIME is in
        // seconds since it is reduced by Time.deltaTime.
        screenTimer -= Time.deltaTime;

        // After a full countdown with no pause, sleep is handed back to the system; the timer
        // keeps falling, so this runs every frame until the sentinel is set again.
        if (screenTimer <= 0)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        switch (state)
        {
            case State.Initialize:
                UpdateInitialize();
                break;

            case State.BreatheIn:
                UpdateBreatheIn();
                break;

            case State.HoldBreath:
                UpdateHoldBreath();
                break;

            case State.BreatheOut:
                UpdateBreatheOut();
                break;
        }
    }

    private void OnEnable()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        // Sets the sentinel so the first unpaused Update starts the keep-awake countdown.
        screenTimer = SCREEN_TIME + 1;

        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        string definitionID = miniGame.definitionID;
        SelfCareObjectState objectState = GameState.Instance.FindSelfCareObjectState(definitionID.GetHashCode());

        // Marks that the tutorial is needed each time the game is enabled.
        miniGame._tutorialNeeded = true;

        pauseableState = false;

        GameFlowManager.Instance.ClearCurrentInteraction();

        // Lets the shared close action end the game through the same checks as the close button.
        GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;

        InteractionMenu interactionMenu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren<InteractionMenu>();

        interactionMenu.Clear();
        
        interactionMenu.OnInteractionCustomization += OnCustomizationButton;
        interactionMenu.OnInteractionTutorial += gameObject.GetComponent<SelfCareMiniGame>().ShowTutorial; 

        // The menu slot indices must agree with the switch in OnCustomizationButton.
        interactionMenu.SetCustomization(1, "Pace");
        interactionMenu.SetCustomization(0, "Shapes");

        state = State.Initialize;
    }

    private void OnDisable()
    {
        // Hands sleep back to the system so leaving the game never leaves the screen forced awake.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    private void OnDestroy()
    {
        // The heart manager may already be gone when the scene is torn down.
        if (HeartManager.Instance != null)
        {
            HeartManager.Instance.OnHeartBeat -= OnHeartBeat;
        }
    }

    void OnHeartBeat(float heartRate, BreathState breathState)
    {
        // Only the rate is kept; the breath state passed with each beat is not stored.
        this.heartRate = heartRate;
    }

    void UpdateInitialize()
    {
        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        string definitionID = miniGame.definitionID;
        PlantBreatheGameDefinition definition = DefinitionManager.Instance.interactionDefinitions.plantBreatheGameDefinition;
        SelfCareObjectState objectState = GameState.Instance.FindSelfCareObjectState(definitionID.GetHashCode());
        // Looks up the saved breathing-animation choice for this object, where the state is keyed
        // by the hash of the definition ID.
        SelfCareObjectState.CurrentCustomization customization = objectState.customizations.Find(x => x.type == CustomizationItemType.BreatheAnimation);

        // If something goes wrong just use the first one
        string customizationID = (customization != null) ? (customization.customizationID) : (String.Empty);
        // If no customization ID matches, FindIndex returns -1 and the first customization is
        // used.
        customizationIndex = definition.customization.FindIndex(x => x.customizationID == customizationID);

        if (customizationIndex == -1)
        {
            customizationIndex = 0;
        }

        // Restarting the setup also restarts the breath count, so mid-interaction and self-care
        // thresholds are counted again from zero.
        breathCount = 0;

        // Rate / timing vars
        breathRate = 0.8f;

        breathingImage.SetActive(true);

        // Setup initial texts
        breatheInTextStartColor = breatheInText.GetComponent<Text>().color;
        breatheInTextStartColor.a = 0;

        breatheInText.GetComponent<Text>().color = breatheInTextStartColor;

        holdBreathTextStartColor = holdBreathText.GetComponent<Text>().color;
        holdBreathTextStartColor.a = 0;

        holdBreathText.GetComponent<Text>().color = holdBreathTextStartColor;

        breatheOutTextStartColor = breatheOutText.GetComponent<Text>().color;
        breatheOutTextStartColor.a = 0;

        breatheOutText.GetComponent<Text>().color = breatheOutTextStartColor;

        // Setup initial image
        breathingImage.GetComponent<Image>().sprite = definition.customization[customizationIndex].sprites[0];
       
        // The breathing image uses the customization's uniform scale in x and y, with z left at 1.
        breathingImage.GetComponent<RectTransform>().localScale = new Vector3(
            definition.customization[customizationIndex].scale, 
            definition.customization[customizationIndex].scale, 
            1f);

        lastSpriteIndex = 0;

        // Setup background
        backgroundImage.GetComponent<Image>().sprite = definition.customization[customizationIndex].background;
        boostImage.GetComponent<Image>().sprite = definition.customization[customizationIndex].boost;

        // Animated backgrounds start at the minimum scale and grow with each breath, while others
        // stay fixed at 1.
        if (definition.customization[customizationIndex].animateBackground)
        {
            backgroundImage.transform.localScale = new Vector3(backgroundImageScaleMin, backgroundImageScaleMin, backgroundImage.transform.localScale.z);
            backgroundImageStartScale = backgroundImageScaleMin;
        }
        else
        {
            backgroundImage.transform.localScale = new Vector3(1f, 1f, backgroundImage.transform.localScale.z);
        }

        // Setup image material
        breathingImage.GetComponent<Image>().material = definition.customization[customizationIndex].material;

        // Setup Boost
        boostImageStartColor = boostImage.GetComponent<Image>().color;
        boostImageStartColor.a = 0;

        // The boost overlay starts fully transparent and becomes visible only during exhales.
        boostImage.GetComponent<Image>().color = boostImageStartColor;

        firstBreathIn = true;

        // Go to BreatheIn state
        StartBreatheIn();
    }

    // Breathe In State Methods
    void StartBreatheIn()
    {
        // Setup text
        breatheInTextStartColor = breatheInText.GetComponent<Text>().color;
        breatheInTextStartColor.a = 0;
        breatheInTextEndColor = breatheInTextStartColor;
        breatheInTextEndColor.a = 1;

        holdBreathTextStartColor = holdBreathText.GetComponent<Text>().color;
        holdBreathTextStartColor.a = 0;
        holdBreathTextEndColor = holdBreathTextStartColor;

        breatheOutTextStartColor = breatheOutText.GetComponent<Text>().color;
        // After the first cycle the exhale text starts fully visible and fades out over
        // textFadeOutTime while the inhale text fades in.
        breatheOutTextStartColor.a = firstBreathIn ? 0 : 1;
        breatheOutTextEndColor = breatheOutTextStartColor;
        breatheOutTextEndColor.a = 0;

        // Setup Image
        PlantBreatheGameDefinition definition = DefinitionManager.Instance.interactionDefinitions.plantBreatheGameDefinition;

        List<Sprite> sprites = definition.customization[customizationIndex].sprites;
        // Each inhale restarts the sprite sequence from its first frame.
        breathingImage.GetComponent<Image>().sprite = sprites[0];
        lastSpriteIndex = 0;


        // Setup background
        if (definition.customization[customizationIndex].animateBackground)
        {
            backgroundImageStartScale = backgroundImage.transform.localScale.x;
            // The inhale target is 1.5 times the exhale target's growth. With min 1, max 2,
            // maxBreathCount 8 and breathCount 0, it is 1 + (1*1/8)*1.5 = 1.1875, and the
            // following exhale aims at 1 + 1/8 = 1.125, so the background swells, eases back and
            // grows overall each cycle.
            backgroundImageEndScale = backgroundImageScaleMin + (((float)(1 + this.breathCount) * (backgroundImageScaleMax - backgroundImageScaleMin)) / (float)maxBreathCount) * 1.5f;
        }
        else
        {
            backgroundImageStartScale = 1.0f;
            backgroundImageEndScale = 1.0f;
        }

        // Setup timing
        time = 0;

        // Setup State
        state = State.BreatheIn;
    }

    void UpdateBreatheIn()
    {
        // Increment time
        time += Time.deltaTime;

        // Update the text
        breatheInText.GetComponent<Text>().color = Color.Lerp(breatheInTextStartColor, breatheInTextEndColor, time / textFadeInTime);
        breatheOutText.GetComponent<Text>().color = Color.Lerp(breatheOutTextStartColor, breatheOutTextEndColor, time / textFadeOutTime);

        // Update the image
        string definitionName = LookupPatternOption();
        PlantBreatheGameDefinition definition = DefinitionManager.Instance.interactionDefinitions.plantBreatheGameDefinition;
        // The pattern is looked up by matching name hashes every frame, so a pace change takes
        // effect in the middle of a phase.
        PlantBreatheGameDefinition.PatternDefinition patternDefinition = 
            definition.patterns.Find(x => x.name.GetHashCode() == definitionName.GetHashCode());

        float totalTime = patternDefinition.breatheInTime;

        List<Sprite> sprites = definition.customization[customizationIndex].sprites;
        // Frames advance with the fraction of the inhale elapsed. With 10 sprites and a 4 s
        // inhale, time 1.0 gives 0.25*10 = frame 2, and time 4.0 gives 10, which is clamped to the
        // last frame, 9.
        int spriteNumber = (int)((time / totalTime) * (float)(sprites.Count));
        spriteNumber = Mathf.Clamp(spriteNumber, 0, (sprites.Count - 1));

        if (spriteNumber != lastSpriteIndex)
        {
            lastSpriteIndex = spriteNumber;
            breathingImage.GetComponent<Image>().sprite = sprites[spriteNumber];

        }

        // Update the background
        float scale = Mathf.Lerp(backgroundImageStartScale, backgroundImageEndScale, time / totalTime);
        backgroundImage.transform.localScale = new Vector3(scale, scale, backgroundImage.transform.localScale.z);

        // Set state that allows screen sleep
        if (time < 1.0f)
        {
            pauseableState = true;
        }
        else
        {
            pauseableState = false;
        }

        // Check end of state
        if (time >= totalTime)
        {
            firstBreathIn = false;

            // Go to hold breath state
            if (patternDefinition.holdBreathTime > 0)
            {
                StartHoldBreath();
            }
            // Go to breathe out state
            else
            {
                StartBreatheOut();
            }
        }
    }


    // Hold Breath States
    void StartHoldBreath()
    {
        // Setup text
        breatheInTextStartColor = breatheInText.GetComponent<Text>().color;
        // The hold phase fades the inhale text out from its current alpha and the hold text in
        // from 0; sprite and background stay as the inhale left them.
        breatheInTextEndColor = breatheInTextStartColor;
        breatheInTextEndColor.a = 0;

        holdBreathTextStartColor = holdBreathText.GetComponent<Text>().color; 
        holdBreathTextStartColor.a = 0;
        holdBreathTextEndColor = holdBreathTextStartColor;
        holdBreathTextEndColor.a = 1;

        time = 0;
        state = State.HoldBreath;
    }

    void UpdateHoldBreath()
    {
        // Increment time
        time += Time.deltaTime;

        // Update the text
        breatheInText.GetComponent<Text>().color = Color.Lerp(breatheInTextStartColor, breatheInTextEndColor, time / textFadeOutTime);
        holdBreathText.GetComponent<Text>().color = Color.Lerp(holdBreathTextStartColor, holdBreathTextEndColor, time / textFadeInTime);

        // Get timing values
        string definitionName = LookupPatternOption();
        PlantBreatheGameDefinition definition = DefinitionManager.Instance.interactionDefinitions.plantBreatheGameDefinition;
        PlantBreatheGameDefinition.PatternDefinition patternDefinition =
            definition.patterns.Find(x => x.name.GetHashCode() == definitionName.GetHashCode());

        // The hold length comes from the same pattern, so a pace change during the hold also
        // changes when it ends.
        float totalTime = patternDefinition.holdBreathTime;

        // Check end of state
        if (time >= totalTime)
        {
            // Go to Breathe Out state
            StartBreatheOut();

        }

    }

    // Breath Out States
    void StartBreatheOut()
    {
        // Setup text
        breatheInTextStartColor = breatheInText.GetComponent<Text>().color;
        breatheInTextEndColor = breatheInTextStartColor;
        breatheInTextEndColor.a = 0;

        holdBreathTextStartColor = holdBreathText.GetComponent<Text>().color; 
        holdBreathTextEndColor = holdBreathTextStartColor;
        holdBreathTextEndColor.a = 0;
        
        breatheOutTextStartColor = breatheOutText.GetComponent<Text>().color;
        breatheOutTextStartColor.a = 0;
        breatheOutTextEndColor = breatheOutTextStartColor;
        breatheOutTextEndColor.a = 1;

        // Setup Image
        PlantBreatheGameDefinition definition = DefinitionManager.Instance.interactionDefinitions.plantBreatheGameDefinition;

        List<Sprite> sprites = definition.customization[customizationIndex].sprites;
        // Jumping to the last frame guarantees the exhale sequence starts fully expanded, even if
        // the inhale ended between frames.
        breathingImage.GetComponent<Image>().sprite = sprites[sprites.Count - 1];
        lastSpriteIndex = (sprites.Count - 1);

        if (definition.customization[customizationIndex].animateBackground)
        {
            // Setup background
            backgroundImageStartScale = backgroundImage.transform.localScale.x;
            // Aims between the last inhale's start and its peak: with min 1, max 2, maxBreathCount
            // 8 and breathCount 2, the exhale target is 1 + 3/8 = 1.375.
            backgroundImageEndScale = backgroundImageScaleMin + (((float)this.breathCount + 1) * (backgroundImageScaleMax - backgroundImageScaleMin))/(float)maxBreathCount;

            // Setup boost
            boostImageStartColor = boostImage.GetComponent<Image>().color;
            boostImageStartColor.a = 0;
            boostImageEndColor = boostImageStartColor;
            
            float moodValue = GameState.Instance.state.GetMood();
            SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
            float boostMultiplier = DefinitionManager.Instance.moodDefinition.boostAlphaMultiplier.GetValue(moodLevel);
            // Boost strength grows with breaths taken. With a mood multiplier of 0.5, breathCount
            // 4 and maxBreathCount 8 the peak alpha is 0.5*4/8 = 0.25, and on the very first
            // exhale it is 0.
            boostImageEndColor.a = boostMultiplier * (1f * (float)this.breathCount / (float)this.maxBreathCount);
        }
        else
        {
            backgroundImageStartScale = 1.0f;
            backgroundImageEndScale = 1.0f;

            // Without an animated background only the alpha of the stored boost colours is
            // cleared, so the overlay stays invisible throughout the exhale.
            boostImageStartColor.a = 0;
            boostImageEndColor.a = 0;
        }
        
        // Setup timing
        time = 0;

        // Setup State
        state = State.BreatheOut;
    }

    void UpdateBreatheOut()
    {
        // Increment time
        time += Time.deltaTime;

        // Update the text
        breatheInText.GetComponent<Text>().color = Color.Lerp(breatheInTextStartColor, breatheInTextEndColor, time / textFadeOutTime);
        holdBreathText.GetComponent<Text>().color = Color.Lerp(holdBreathTextStartColor, holdBreathTextEndColor, time / textFadeOutTime);
        breatheOutText.GetComponent<Text>().color = Color.Lerp(breatheOutTextStartColor, breatheOutTextEndColor, time / textFadeInTime);

        // Update the image
        string definitionName = LookupPatternOption();
        PlantBreatheGameDefinition definition = DefinitionManager.Instance.interactionDefinitions.plantBreatheGameDefinition;
        PlantBreatheGameDefinition.PatternDefinition patternDefinition =
            definition.patterns.Find(x => x.name.GetHashCode() == definitionName.GetHashCode());
        
        float totalTime = patternDefinition.breatheOutTime;

        List<Sprite> sprites = definition.customization[customizationIndex].sprites;
        // Frames play in reverse. With 10 sprites and a 4 s exhale, time 1.0 gives 10*0.75 = frame
        // 7, and early frames above 9 are clamped to the last frame.
        int spriteNumber = (int)(sprites.Count * (1 - (time / totalTime)));
        spriteNumber = Mathf.Clamp(spriteNumber, 0, (sprites.Count - 1));

        if (spriteNumber != lastSpriteIndex)
        {
            lastSpriteIndex = spriteNumber;
            breathingImage.GetComponent<Image>().sprite = sprites[spriteNumber];
        }

        // Update the background
        float scale = Mathf.Lerp(backgroundImageStartScale, backgroundImageEndScale, time / totalTime);
        backgroundImage.transform.localScale = new Vector3(scale, scale, backgroundImage.transform.localScale.z);

        // Update the boost
        if (time < boostFadeInTime)
        {
            boostImage.GetComponent<Image>().color = Color.Lerp(boostImageStartColor, boostImageEndColor, time / boostFadeInTime);
        }
        else
        {
            boostImage.GetComponent<Image>().color = Color.Lerp(boostImageEndColor, boostImageStartColor, ((time - boostFadeInTime) / boostFadeOutTime));
        }

        if (time >= totalTime)
        {
            // Counting stops at maxBreathCount, so later cycles keep running but apply no further
            // self-care.
            if (breathCount < maxBreathCount)
            {
                ++breathCount;

                // Deduct SelfCare in the middle of the Breath Game so we respond to mid game quit events.
                SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
                string definitionID = miniGame.definitionID;
                SelfCareObjectState objectState = GameState.Instance.FindSelfCareObjectState(definitionID.GetHashCode());
                // Self-care is applied once for each counted breath.
                objectState.ApplySelfCare(miniGame.selfCareObject, miniGame._firstRound, 1.0f);
            }

            // Checked after every exhale, so the flag is set again on each cycle once the
            // threshold has passed.
            if (breathCount > midInteractionBreathCount)
            {
                GetComponent<SelfCareMiniGame>()._midInteraction = true;
            }

            // Start another breathe in round
            StartBreatheIn();
        }
    }
    
    // Success State
    void StartSuccess()
    {
        // Leaving the breathing states stops Update from advancing any phase and makes
        // OnCloseButton ignore further calls.
        state = State.Success;
       
        var miniGame = GetComponent<SelfCareMiniGame>();
        miniGame.FinishMiniGame(false, false, 1.0f);
    }

    // Helpers

    string LookupPatternOption()
    {
        // Used when no breathe-pattern option has been saved, and must match a pattern name in the
        // definition.
        string toReturn = "Focus";

        OptionsItemState state = GameState.Instance.optionsState.options.Find(x => x.type == OptionsItemType.BreathePattern);

        if (state != null)
        {
            toReturn = state.option;
        }

        return toReturn;
    }
}
