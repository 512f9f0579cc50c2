/*
 * Runs a Unity cat-petting mini-game as a per-frame state machine, with Update sending each frame
 * to the handler for the current state and then always running breathing, mood colour and
 * head-motion feedback. Initialization resets the touch, purr and particle state and applies saved
 * customizations before moving to Active. While Active, the screen touch is mirrored onto a
 * toucher object whose trigger contacts set isTouchingCat. Held touch time feeds both periodic
 * self-care mood application and a purr bar that drives purring and a feedback boost. Reactor
 * callbacks (OnReact and OnReleaseReact) animate eyes, whiskers, paws and tongue and start or
 * release parting fur, which UpdateActive then tracks each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CatGame : MonoBehaviour
{
    /// <summary>
    /// Lifecycle states. Update only has handlers for WaitToInitialize, Initialize, Active and
    /// ActiveWait, so in Success, Cancel and Wait only the breathing and feedback run.
    /// </summary>
    public enum State
    {
        WaitToInitialize,
        Initialize,
        Active,
        ActiveWait,
        Success,
        Cancel,
        Wait,
    }
    State state = State.Wait;

    [Header("Player interaction")]
    [SerializeField]
    double touchToApplyMood = 5.0;

    bool didTouchInPrevFrame = false;
    double touchTime = 0;

    [SerializeField]
    ParticleSystem particles;
    /// <summary>
    /// Derived from particlesPerSecond in UpdateInitialize; 3 per second gives about 0.333 seconds
    /// between emitted particles.
    /// </summary>
    float secondsPerParticle;
    [SerializeField]
    float particlesPerSecond = 3;
    DateTime lastParticle;

    [Header("Customization")]
    [SerializeField]
    Image collar;
    [SerializeField]
    Image trinket;
    int eyesIndex;
    int collarIndex;
    int trinketIndex;

    [Header("Fur interaction")]

    [SerializeField]
    GameObject catToucher;
    /// <summary>
    /// Set and cleared by the 2D trigger callbacks on this object, and also cleared in UpdateActive
    /// whenever no touch is detected.
    /// </summary>
    bool isTouchingCat = false;

    [SerializeField]
    CatPartingFurController[] partingFurs;

    [SerializeField]
    GameObject furParticleHolder;

    CatPartingFurController currentPartingFur;
    bool isPartingFur;
    /// <summary>
    /// Raised by OnReleaseReact for parting fur; UpdateActive reads it on the next frame to decide
    /// between hiding and releasing the current fur.
    /// </summary>
    bool releasedPartingFur;

    [SerializeField]
    Animator eyeLeft;
    [SerializeField]
    Animator eyeRight;
    [SerializeField]
    Animator tongue;

    [Header("Whiskers")]
    [SerializeField]
    Animator[] whiskersLeft;
    [SerializeField]
    Animator[] whiskersRight;

    [Header("Kneading paws")]
    [SerializeField]
    HeartBeatSyncController[] paws;
    [SerializeField]
    MoodValue heartbeatFactorPerMood;
    /// <summary>
    /// While true, mood changes do not overwrite the paw speed, so the faster touch-driven kneading
    /// set in StartKneadDueToTouch keeps running.
    /// </summary>
    bool isKneadingDueToTouch;

    [Header("Audio")]
    [SerializeField]
    AudioClip furSound;
    [SerializeField]
    AudioClip purrSound;
    [SerializeField]
    MoodValue purrVolume;
    [SerializeField]
    MoodValue purrDecay;
    /// <summary>
    /// Seconds of held touch, capped at maxTimeToPurr and decayed while not touching; it gates
    /// purring and is added directly to the mood feedback.
    /// </summary>
    float purrBar;
    bool isPurring;

    /// <summary>
    /// Game mood plus the purr boost, refreshed only in UpdateActive.
    /// </summary>
    public float currentMoodFeedback;
    float activeWaitTimer;
    float successTimer;

    float breathRate;
    float breathTime;
    float breathbasedBoost;

    [Header("Mood Feedback")]
    [SerializeField]
    Image moodFeedback;
    [SerializeField]
    Image boostMoodFeedback;
    float lastColorUpdateMood;

    [Header("Cat Reaction")]
    [SerializeField]
    RectTransform catHead;
    Vector3 catHeadDefaultScale;
    Vector2 catHeadOriginPosition;
    [SerializeField]
    RectTransform catCollar;
    Vector2 catCollarOriginPosition;
    public RectTransform catWhiskersParent;
    /// <summary>
    /// Not read by the code here.
    /// </summary>
    float portraitTouchZoneVerticalCenter;

    /// <summary>
    /// Sum of currentMoodFeedback and purrBar, recomputed each frame; PositionCatHead divides it by
    /// 100 to scale head motion.
    /// </summary>
    float catMood;

    /// <summary>
    /// OnEnable runs before Start on first activation, so Start's switch to Initialize overrides
    /// the WaitToInitialize set there. The head's default scale is captured here so the breathing
    /// scale in DoCatFeedback is always an offset from it.
    /// </summary>
    void Start()
    {
        var selfCare = GetComponent<SelfCareMiniGame>();
        selfCare.GetCustomizationSettings += GetCustomizationSettings;
        Canvas.ForceUpdateCanvases();

        state = State.Initialize;

        InitializeCatHeadSizing();

        catHeadDefaultScale = catHead.localScale;
        catCollarOriginPosition = catCollar.anchoredPosition;

        // Only the heart rate is kept from each beat; it sets the length of the next breath cycle.
        HeartManager.Instance.OnHeartBeat += OnHeartBeat;
    }

    /// <summary>
    /// Clears the shared interaction menu and registers this game's close, customization and
    /// tutorial handlers along with its three customization sections. Setting WaitToInitialize
    /// makes each enable pass through UpdateInitialize again.
    /// </summary>
    void OnEnable()
    {
        GameFlowManager.Instance.ClearCurrentInteraction();
        GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;
        var menu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren<InteractionMenu>();
        menu.Clear();
        menu.OnInteractionCustomization += OnCustomizationButton;
        menu.OnInteractionTutorial += gameObject.GetComponent<SelfCareMiniGame>().ShowTutorial;

        menu.SetCustomization((int)CatGameDefinition.CustomizeSections.Trinket, "Trinket");
        menu.SetCustomization((int)CatGameDefinition.CustomizeSections.Collar, "Collar");
        menu.SetCustomization((int)CatGameDefinition.CustomizeSections.Eyes, "Eyes");

        state = State.WaitToInitialize;
    }

    void Update()
    {
        var selfCare = gameObject.GetComponent<SelfCareMiniGame>();
        // While paused, only the two initialization states still run, so breathing and head
        // feedback freeze along with gameplay.
        if (selfCare._pauseMiniGame && state != State.WaitToInitialize && state != State.Initialize)
            return;
        switch (state)
        {
            case State.WaitToInitialize:
                UpdateWaitToInitialize();
                break;
            case State.Initialize:
                UpdateInitialize();
                break;
            case State.Active:
                UpdateActive();
                break;
            case State.ActiveWait:
                UpdateActiveWait();
                break;
        }

        UpdateBreath();
        DoMoodFeedback();

        DoCatFeedback();
    }


    void DoMoodFeedback()
    {
        // The colour pulse fires only when mood has risen by at least colorFrequencyMood since the
        // last pulse. With the default 3 and a last pulse at 0, mood 2.9 does nothing, mood 3.2
        // pulses and raises the next threshold to 6.2. A drop in mood never triggers a pulse.
        float moodValue = GameState.Instance.state.GetMood();

        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        float alphaMultiplier = DefinitionManager.Instance.moodDefinition.boostAlphaMultiplier.GetValue(moodLevel);

        if (moodValue >= lastColorUpdateMood + colorFrequencyMood)
        {
            UpdateColor();
            lastColorUpdateMood = moodValue;
        }

        SelfCareUtil.DoMoodFeedback(moodFeedback, boostMoodFeedback, moodValue, alphaMultiplier);
    }

    /// <summary>
    /// The state check makes repeat presses, or presses before initialization finishes, do nothing;
    /// success is reported as false.
    /// </summary>
    public void OnCloseButton()
    {
        if (state != State.Active && state != State.ActiveWait)
            return;
        state = State.Success;
        FadeOut();

        AudioManager.Instance.FadeInteractionSoundsA(0.5f);

        var selfCare = GetComponent<SelfCareMiniGame>();
        selfCare.FinishMiniGame(false, false);
    }

    /// <summary>
    /// Maps a menu section index to a customization item type; indices that match no section are
    /// ignored.
    /// </summary>
    public void OnCustomizationButton(int index)
    {
        switch (index)
        {
            case (int)CatGameDefinition.CustomizeSections.Eyes:
                GameFlowManager.Instance.StartInteractionCustomizationOptions(CustomizationItemType.CatEyes, "Eyes");
                break;
            case (int)CatGameDefinition.CustomizeSections.Collar:
                GameFlowManager.Instance.StartInteractionCustomizationOptions(CustomizationItemType.CatCollar, "Collar");
                break;
            case (int)CatGameDefinition.CustomizeSections.Trinket:
                GameFlowManager.Instance.StartInteractionCustomizationOptions(CustomizationItemType.CatTrinket, "Trinkets");
                break;
        }
    }

    /// <summary>
    /// Reads saved cat customizations using the hash of the definition ID as the key, the same key
    /// ApplyTouchEffect uses. Any ID not found in a definition list falls back to index 0, so each
    /// of the eyes, collars and trinkets lists needs at least one entry.
    /// </summary>
    void UpdateCustomization()
    {
        var def = DefinitionManager.Instance.interactionDefinitions.catGameDefinition;

        var selfCare = gameObject.GetComponent<SelfCareMiniGame>();
        var key = selfCare.definitionID.GetHashCode();
        var selfCareState = GameState.Instance.FindSelfCareObjectState(key);

        var eyeCustomization = selfCareState.customizations.Find(x => x.type == CustomizationItemType.CatEyes);
        var eyesID = eyeCustomization != null ? eyeCustomization.customizationID : String.Empty;
        eyesIndex = def.eyes.FindIndex(x => x.customizationID == eyesID);
        if (eyesIndex == -1)
            eyesIndex = 0;

        var collarCustomization = selfCareState.customizations.Find(x => x.type == CustomizationItemType.CatCollar);
        var collarID = collarCustomization != null ? collarCustomization.customizationID : String.Empty;
        collarIndex = def.collars.FindIndex(x => x.customizationID == collarID);
        if (collarIndex == -1)
            collarIndex = 0;

        var trinketCustomization = selfCareState.customizations.Find(x => x.type == CustomizationItemType.CatTrinket);
        var trinketID = trinketCustomization != null ? trinketCustomization.customizationID : String.Empty;
        trinketIndex = def.trinkets.FindIndex(x => x.customizationID == trinketID);
        if (trinketIndex == -1)
            trinketIndex = 0;

        collar.color = def.collars[collarIndex].color;

        trinket.sprite = def.trinkets[trinketIndex].trinket;
        trinket.color = def.trinkets[trinketIndex].color;

        var eyeColor = def.eyes[eyesIndex].color;
        eyeLeft.GetComponent<Image>().color = eyeColor;
        eyeRight.GetComponent<Image>().color = eyeColor;
    }

    /// <summary>
    /// Called through the SelfCareMiniGame delegate hooked up in Start. It reports the IDs at the
    /// indices chosen by the last UpdateCustomization; before that runs, all three indices are 0.
    /// </summary>
    public Dictionary<string, object> GetCustomizationSettings()
    {
        var def = DefinitionManager.Instance.interactionDefinitions.catGameDefinition;
        var eye = def.eyes[eyesIndex];
        var collar = def.collars[collarIndex];
        var trinket = def.trinkets[trinketIndex];

        var dict = new Dictionary<string, object>();
        dict.Add("catEyes", eye.customizationID);
        dict.Add("catCollar", collar.customizationID);
        dict.Add("catTrinket", trinket.customizationID);

        return dict;
    }

    [Header("Blinking eyes")]
    [SerializeField]
    float minBlinkTime = 15;
    [SerializeField]
    float maxBlinkTime = 25;
    DateTime nextBlinkTime = DateTime.MinValue;
    [SerializeField]
    float heartbeatAnimationMultiplier = 1.0F / 60;
    [SerializeField]
    float furVolume = 1;
    /// <summary>
    /// Minimum finger travel, in touch coordinates, before another fur squish sound plays while the
    /// finger is held down.
    /// </summary>
    float minDistanceToFurSound = 45;
    Vector2 lastFurSoundLocations = Vector2.zero;
    /// <summary>
    /// Turned off while fur is being parted, so the parting fur's own sound is not doubled by
    /// movement-based squishes.
    /// </summary>
    bool doPlayAutoFurSound = true;

    [SerializeField]
    float minTimeToPurr = 5;
    [SerializeField]
    float maxTimeToPurr = 15;
    /// <summary>
    /// Replaced by the purr clip's length in UpdateInitialize; PlayPurrSound waits this long before
    /// starting the clip again.
    /// </summary>
    float purrDuration = 1;
    DateTime lastPurr = DateTime.MinValue;

    /// <summary>
    /// Inhale and exhale each take half of the breath rate returned by SelfCareUtil.CalcBreathRate.
    /// </summary>
    float BREATH_IN_SHARE_OF_BREATHRATE = 0.5f;
    float BREATH_OUT_SHARE_OF_BREATHRATE = 0.5f;

    BreathState breathState = BreathState.None;

    float BREATH_MOOD_FACTOR = 10f;
    /// <summary>
    /// Scale change per unit of breath boost; a boost range of -1 to +1 changes the scale by at
    /// most 0.005.
    /// </summary>
    float BREATH_SCALE_FACTOR = 0.005f;
    float BREATH_ROTATION_FACTOR = 0.1f;
    static readonly float FEEDBACK_BOOST = 1;

    [SerializeField]
    float colorFrequencyMood = 3f;

    float heartRate = 60;

    [SerializeField]
    float maxHeadFollowSpeed = 40;
    [SerializeField]
    float maxXShift = 35;
    [SerializeField]
    float maxYShift = 20;
    /// <summary>
    /// Touch ranges that get remapped to head shift. InitializeCatHeadSizing replaces the X limits
    /// from the screen size, while the Y limits keep these values.
    /// </summary>
    float minXInput = -290;
    float maxXInput = 290;
    float minYInput = -140;
    float maxYInput = 270;

    [SerializeField]
    float maxZRotation = 15;

    void UpdateWaitToInitialize()
    {
        state = State.Initialize;
    }

    /// <summary>
    /// Resets every per-session touch, purr, particle and parting-fur flag before play starts. It
    /// then applies the current mood and customizations once, so the eyes, tongue and collar are
    /// correct on the first Active frame.
    /// </summary>
    void UpdateInitialize()
    {
        didTouchInPrevFrame = false;
        isPartingFur = false;
        releasedPartingFur = false;
        touchTime = 0;

        purrBar = 0;
        purrDuration = purrSound.length;

        lastParticle = DateTime.MinValue;
        secondsPerParticle = 1f / particlesPerSecond;

        // Backdates lastPurr by one clip length so that PlayPurrSound's elapsed-time check already
        // passes once the purr bar first crosses its threshold.
        lastPurr = DateTime.UtcNow.AddSeconds(-1 * purrDuration);

        tongue.gameObject.SetActive(false);

        moodFeedback.GetComponent<ImagePulse>().SetBaseColor(Color.white);
        moodFeedback.GetComponent<Image>().color = Color.clear;

        lastColorUpdateMood = 0;

        UpdateMood();
        UpdateCustomization();

        state = State.Active;
    }

    /// <summary>
    /// Counts activeWaitTimer down by frame time and ends the round as a success once it goes below
    /// zero.
    /// </summary>
    void UpdateActiveWait()
    {
        if (gameObject.GetComponent<SelfCareMiniGame>()._pauseMiniGame)
            return;

        activeWaitTimer -= Time.deltaTime;
        if (activeWaitTimer < 0f)
        {
            StartSuccess();
        }
    }

    void UpdateActive()
    {
        if (gameObject.GetComponent<SelfCareMiniGame>()._pauseMiniGame)
            return;

        var hitCoord = Vector2.zero;

        if (SelfCareUtil.IsTouching())
        {
            // The touch position, relative to this object, is scaled into canvas units so that the
            // toucher object lands under the finger. Its collider then produces the trigger events
            // that set isTouchingCat.
            hitCoord = SelfCareUtil.CalcTouchPositionForObject(gameObject);
            hitCoord *= GetComponentInParent<Canvas>().referencePixelsPerUnit;

            if (!catToucher.gameObject.activeSelf)
                catToucher.gameObject.SetActive(true);
            catToucher.transform.localPosition = new Vector3(hitCoord.x, hitCoord.y, 0);
        }
        else
        {
            if (catToucher.gameObject.activeSelf)
                catToucher.gameObject.SetActive(false);
            isTouchingCat = false;
            isPartingFur = false;
        }

        if (isTouchingCat)
        {
            if (ShouldPlayFurSquishSound(hitCoord))
                PlayFurSquishSound();

            // The first frame of a touch only marks the touch, so that frame's deltaTime is not
            // counted. The first frame after the touch ends adds one last frame of time before the
            // flag clears.
            if (!didTouchInPrevFrame)
                didTouchInPrevFrame = true;
            else
                AddTouchTime();

            // Emits at most one particle per secondsPerParticle while the cat is being touched.
            if (lastParticle.AddSeconds(secondsPerParticle) < DateTime.UtcNow)
                SpawnParticle(hitCoord);

            if (isPartingFur)
            {
                DisplayPartingFur(hitCoord);
            }
        }
        else
        {
            if (didTouchInPrevFrame)
                AddTouchTime();
            didTouchInPrevFrame = false;

            DecayPurr();
        }

        if (isPartingFur && releasedPartingFur)
        {
            // cat interactions can be interrupted by UI, so consider it a mouse up event
            HidePartingFur();
        }
        else if (releasedPartingFur)
        {
            // Reached after the finger left the screen, which had already cleared isPartingFur.
            // The fur is released in place rather than hidden.
            ReleasePartingFurByLettingGo();
        }

        // With FEEDBACK_BOOST at 1, each second of purr bar adds one point to the displayed mood.
        currentMoodFeedback = GameState.Instance.state.GetMood() + CalculateFeedbackBoost();

        TryPurr();
        TryBlink();
    }

    /// <summary>
    /// The first frame of a touch always plays and records the position. After that, a sound plays
    /// only once the finger is at least minDistanceToFurSound from the last sound position. For
    /// example, from (0,0), a move to (30,30) is about 42.4 and stays silent, while (40,30) is 50
    /// and plays.
    /// </summary>
    bool ShouldPlayFurSquishSound(Vector2 hitCoord)
    {
        if (!doPlayAutoFurSound)
            return false;
        if (!didTouchInPrevFrame)
        {
            lastFurSoundLocations = hitCoord;
            return true;
        }
        else if (Vector2.Distance(lastFurSoundLocations, hitCoord) < minDistanceToFurSound)
            return false;
        lastFurSoundLocations = hitCoord;
        return true;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        isTouchingCat = true;
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        isTouchingCat = false;
    }

    void SpawnParticle(Vector2 hitCoord)
    {
        lastParticle = DateTime.UtcNow;

        var emitParams = new ParticleSystem.EmitParams();
        emitParams.applyShapeToPosition = true;
        emitParams.position = new Vector3(hitCoord.x, hitCoord.y, -100f);
        emitParams.startColor = moodFeedback.GetComponent<Image>().color;
        particles.Emit(emitParams, 1);
    }

    /// <summary>
    /// Fills the purr bar by frame time, capped at maxTimeToPurr (15 by default), and adds the same
    /// time toward the next mood application.
    /// </summary>
    void AddTouchTime()
    {
        purrBar = Math.Min(maxTimeToPurr, purrBar + Time.deltaTime);
        DebugDisplay();

        touchTime += Time.deltaTime;
        if (touchTime > touchToApplyMood)
        {
            ApplyTouchEffect();
        }
    }

    void ApplyTouchEffect()
    {
        // Subtracting instead of zeroing keeps the overshoot. With the default of 5, a touchTime
        // of 5.02 applies mood once and leaves 0.02, and at most one application happens per
        // frame.
        touchTime -= touchToApplyMood;

        var selfCare = GetComponent<SelfCareMiniGame>();

        var key = selfCare.definitionID.GetHashCode();
        SelfCareObjectState moodState = GameState.Instance.FindSelfCareObjectState(key);

        moodState.ApplySelfCare(selfCare.selfCareObject, selfCare._firstRound);

        UpdateMood();
    }

    /// <summary>
    /// Pushes the current mood level to the paws, tongue and eyes. It runs once at initialization
    /// and after each touch-driven mood application.
    /// </summary>
    void UpdateMood()
    {
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();

        if (!isKneadingDueToTouch)
        {
            foreach (var paw in paws)
            {
                paw.animationMultiplier = heartbeatAnimationMultiplier * heartbeatFactorPerMood.GetValue(moodLevel);
            }
        }

        // Eye animators get 4 for very good mood down to 0 for very bad mood.
        var sendLevel = 0;
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                // Very good mood shows the tongue: it re-extends the tongue if already active,
                // otherwise activates it. Every other level retracts an active tongue.
                if (tongue.gameObject.activeSelf)
                    tongue.SetBool("retract", false);
                else
                    tongue.gameObject.SetActive(true);
                sendLevel = 4;
                break;
            case SelfCareState.MoodLevel.GoodMood:
                if (tongue.gameObject.activeSelf)
                    tongue.SetBool("retract", true);
                sendLevel = 3;
                break;
            case SelfCareState.MoodLevel.NeutralMood:
                if (tongue.gameObject.activeSelf)
                    tongue.SetBool("retract", true);
                sendLevel = 2;
                break;
            case SelfCareState.MoodLevel.BadMood:
                if (tongue.gameObject.activeSelf)
                    tongue.SetBool("retract", true);
                if (!isKneadingDueToTouch)
                    StartCoroutine(KneadForTime(0.1f));
                sendLevel = 1;
                break;
            case SelfCareState.MoodLevel.VeryBadMood:
                if (tongue.gameObject.activeSelf)
                    tongue.SetBool("retract", true);
                if (!isKneadingDueToTouch)
                    StartCoroutine(KneadForTime(0.1f));
                sendLevel = 0;
                break;
        }

        eyeLeft.SetInteger("moodLevel", sendLevel);
        eyeRight.SetInteger("moodLevel", sendLevel);
    }

    /// <summary>
    /// Ends the round as a success, passing along the first-round flag.
    /// </summary>
    void StartSuccess()
    {
        state = State.Success;
        FadeOut();

        var selfCare = GetComponent<SelfCareMiniGame>();
        selfCare.FinishMiniGame(true, selfCare._firstRound);
    }

    void FadeOut()
    {
        // Passing false skips StopBlink, so the doBlink parameter stays set as the game fades out.
        DoBlink(false);

        DebugUI.Instance.HideBar();
        DebugUI.Instance.ClearAndPrint(String.Empty);
    }

    /// <summary>
    /// Purring runs while the purr bar is above minTimeToPurr (5 by default) and stops as soon as
    /// it drops to or below it.
    /// </summary>
    void TryPurr()
    {
        if (purrBar > minTimeToPurr)
            PlayPurrSound();
        else
            StopPurrSound();
    }

    void DecayPurr()
    {
        // The decay rate depends on mood level. For example, a rate of 2 per second over a 0.5
        // second frame lowers the bar by 1, and the bar never goes below 0.
        purrBar = Mathf.Max(0, purrBar - (Time.deltaTime * purrDecay.GetValue(GameState.Instance.state.CalculateCurrentMoodLevel())));
        DebugDisplay();
    }

    void PlayPurrSound()
    {
        // Starts the clip only when at least one clip length has passed since the last start, so a
        // held purr repeats the clip instead of restarting it every frame.
        if (lastPurr < DateTime.UtcNow.AddSeconds(-1 * purrDuration))
        {
            isPurring = true;
            lastPurr = DateTime.UtcNow;
            AudioManager.Instance.PlayInteractionSoundsA(purrSound, purrVolume.GetValue(GameState.Instance.state.CalculateCurrentMoodLevel()));
        }
    }

    void StopPurrSound()
    {
        // Fades only if a purr was playing. Resetting lastPurr to MinValue lets the next purr
        // start immediately.
        if (isPurring)
            AudioManager.Instance.FadeInteractionSoundsA(0.3f);
        isPurring = false;
        lastPurr = DateTime.MinValue;
    }

    float CalculateFeedbackBoost()
    {
        return purrBar * FEEDBACK_BOOST;
    }

    void PlayFurSquishSound()
    {
        AudioManager.Instance.PlayInteractionSoundsB(furSound, furVolume);
    }

    /// <summary>
    /// nextBlinkTime starts at MinValue, so the first Active frame blinks; after that, blinks come
    /// every 15 to 25 seconds by default.
    /// </summary>
    void TryBlink()
    {
        if (DateTime.UtcNow > nextBlinkTime)
        {
            DoBlink();
        }
    }

    void DoBlink(bool autoStopBlink = true)
    {
        nextBlinkTime = DateTime.UtcNow.AddSeconds(UnityEngine.Random.Range(minBlinkTime, maxBlinkTime));
        eyeLeft.SetBool("doBlink", true);
        eyeRight.SetBool("doBlink", true);
        if (autoStopBlink)
            StartCoroutine(StopBlink());
    }

    /// <summary>
    /// Waits one frame so the animators can see doBlink set before it is cleared.
    /// </summary>
    IEnumerator StopBlink()
    {
        yield return 0;
        eyeLeft.SetBool("doBlink", false);
        eyeRight.SetBool("doBlink", false);
    }

    /// <summary>
    /// Pressing an eye marks it as main and the other as secondary, and pressing the middle marks
    /// both as secondary. reactorId indexes the whisker arrays, so it has to be in range for those
    /// reactors.
    /// </summary>
    public void OnReact(CatReactor reactor, int reactorId)
    {
        switch (reactor)
        {
            case CatReactor.EyeLeft:
                eyeLeft.SetBool("reactMainEye", true);
                eyeRight.SetBool("reactSecondaryEye", true);
                break;
            case CatReactor.EyeRight:
                eyeRight.SetBool("reactMainEye", true);
                eyeLeft.SetBool("reactSecondaryEye", true);
                break;
            case CatReactor.EyeMid:
                eyeLeft.SetBool("reactSecondaryEye", true);
                eyeRight.SetBool("reactSecondaryEye", true);
                break;
            case CatReactor.WhiskerLeft:
                whiskersLeft[reactorId].SetBool("react", true);
                break;
            case CatReactor.WhiskerRight:
                whiskersRight[reactorId].SetBool("react", true);
                break;
            // Paws respond only in bad or very bad mood: the touched paw pauses, the other is told
            // its partner paused, and kneading speeds up.
            case CatReactor.PawLeft:
                if (GameState.Instance.state.CalculateCurrentMoodLevel() == SelfCareState.MoodLevel.VeryBadMood || GameState.Instance.state.CalculateCurrentMoodLevel() == SelfCareState.MoodLevel.BadMood)
                {
                    paws[0].GetComponent<Animator>().SetBool("pauseThisPaw", true);
                    paws[1].GetComponent<Animator>().SetBool("pauseOtherPaw", true);
                    StartKneadDueToTouch();
                }
                break;
            case CatReactor.PawRight:
                if (GameState.Instance.state.CalculateCurrentMoodLevel() == SelfCareState.MoodLevel.VeryBadMood || GameState.Instance.state.CalculateCurrentMoodLevel() == SelfCareState.MoodLevel.BadMood)
                {
                    paws[1].GetComponent<Animator>().SetBool("pauseThisPaw", true);
                    paws[0].GetComponent<Animator>().SetBool("pauseOtherPaw", true);
                    StartKneadDueToTouch();
                }
                break;
            case CatReactor.Tongue:
                if (tongue.gameObject.activeSelf)
                    tongue.SetBool("react", true);
                break;
            case CatReactor.PartingFur:
                // Only raises the flag; UpdateActive spawns the fur on the next touching frame.
                isPartingFur = true;
                doPlayAutoFurSound = false;
                break;
            case CatReactor.None:
            default:
                Debug.LogWarning("Cat Reaction: Invalid state. Please configure which type of reactor this is.");
                break;
        }
    }

    /// <summary>
    /// Undoes OnReact for the released reactor. For parting fur it only raises releasedPartingFur
    /// and re-enables auto fur sounds, leaving the fur for UpdateActive to handle.
    /// </summary>
    public void OnReleaseReact(CatReactor reactor, int reactorId)
    {
        switch (reactor)
        {
            case CatReactor.EyeLeft:
                eyeLeft.SetBool("reactMainEye", false);
                // The other eye's secondary flag is cleared only if this eye is not itself flagged
                // secondary, meaning the middle or the other eye is not still pressed.
                if (!eyeLeft.GetBool("reactSecondaryEye"))
                {
                    eyeRight.SetBool("reactSecondaryEye", false);
                }
                break;
            case CatReactor.EyeRight:
                eyeRight.SetBool("reactMainEye", false);
                if (!eyeRight.GetBool("reactSecondaryEye"))
                {
                    eyeLeft.SetBool("reactSecondaryEye", false);
                }
                break;
            case CatReactor.EyeMid:
                if (!eyeRight.GetBool("reactMainEye"))
                {
                    eyeLeft.SetBool("reactSecondaryEye", false);
                }
                if (!eyeLeft.GetBool("reactMainEye"))
                {
                    eyeRight.SetBool("reactSecondaryEye", false);
                }
                break;
            case CatReactor.WhiskerLeft:
                whiskersLeft[reactorId].SetBool("react", false);
                break;
            case CatReactor.WhiskerRight:
                whiskersRight[reactorId].SetBool("react", false);
                break;
            case CatReactor.PawLeft:
                paws[0].GetComponent<Animator>().SetBool("pauseThisPaw", false);
                paws[1].GetComponent<Animator>().SetBool("pauseOtherPaw", false);
                isKneadingDueToTouch = false;
                ResetKneadSpeed();
                break;
            case CatReactor.PawRight:
                paws[0].GetComponent<Animator>().SetBool("pauseOtherPaw", false);
                paws[1].GetComponent<Animator>().SetBool("pauseThisPaw", false);
                isKneadingDueToTouch = false;
                ResetKneadSpeed();
                break;
            case CatReactor.Tongue:
                if (tongue.gameObject.activeSelf)
                    tongue.SetBool("react", false);
                break;
            case CatReactor.PartingFur:
                releasedPartingFur = true;
                doPlayAutoFurSound = true;
                break;
            case CatReactor.None:
            default:
                Debug.LogWarning("Cat Reaction: Invalid state. Please configure which type of reactor this is.");
                break;
        }
    }

    /// <summary>
    /// Rechecks the mood so that touch kneading can only start in bad or very bad mood. It sets all
    /// paws to 1.5 times the base speed.
    /// </summary>
    void StartKneadDueToTouch()
    {
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        if (moodLevel == SelfCareState.MoodLevel.VeryBadMood || moodLevel == SelfCareState.MoodLevel.BadMood)
        {
            isKneadingDueToTouch = true;
            foreach (var paw in paws)
            {
                paw.animationMultiplier = heartbeatAnimationMultiplier * 1.5f; //magic number
            }
        }
    }

    /// <summary>
    /// While touch kneading is still active, the fast speed is reapplied instead. Otherwise it
    /// restores the mood-based speed and forces a beat so the paws pick up the new speed right
    /// away.
    /// </summary>
    void ResetKneadSpeed()
    {
        if (isKneadingDueToTouch)
        {
            StartKneadDueToTouch();
            return;
        }
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        foreach (var paw in paws)
        {
            paw.animationMultiplier = heartbeatAnimationMultiplier * heartbeatFactorPerMood.GetValue(moodLevel);
            paw.ForceHeartBeat();
        }
    }

    /// <summary>
    /// Waits one frame, runs the paws at half the base speed for the given seconds, then hands back
    /// to ResetKneadSpeed.
    /// </summary>
    IEnumerator KneadForTime(float duration)
    {
        yield return null;
        foreach (var paw in paws)
        {
            paw.animationMultiplier = heartbeatAnimationMultiplier * 0.5f; //magic number
            paw.ForceHeartBeat();
        }
        yield return new WaitForSeconds(duration);
        ResetKneadSpeed();
    }

    /// <summary>
    /// With no fur prefabs, nothing happens. The first call spawns a random prefab copy under the
    /// holder and later calls forward the finger position to it. The copy's local scale is set
    /// again after parenting to match the prefab's.
    /// </summary>
    void DisplayPartingFur(Vector2 hitcoord)
    {
        if (partingFurs.Length == 0)
        {
            return;
        }

        if (currentPartingFur != null)
        {
            currentPartingFur.OnFingerMovement(hitcoord);
        }
        else
        {
            var fur = partingFurs[new System.Random().Next(partingFurs.Length)];
            currentPartingFur = Instantiate(fur);
            currentPartingFur.transform.SetParent(furParticleHolder.transform);
            currentPartingFur.transform.localScale = fur.transform.localScale;
            currentPartingFur.Show(hitcoord);
            // Lets the fur controller end its own tracking, which clears currentPartingFur so the
            // next touch spawns a new fur.
            currentPartingFur.OnReleasePartingFur += ReleasePartingFurByMovement;

            PlayFurSquishSound();
        }
    }

    /// <summary>
    /// Used when the finger lifts: the fur is released rather than hidden, and all parting state is
    /// cleared.
    /// </summary>
    void ReleasePartingFurByLettingGo()
    {
        if (currentPartingFur != null)
        {
            currentPartingFur.Release(false);
        }

        isPartingFur = false;
        ReleasePartingFurByMovement();
    }

    void ReleasePartingFurByMovement()
    {
        currentPartingFur = null;
        releasedPartingFur = false;
    }

    /// <summary>
    /// Used when a release arrives while touch is still active; it removes the fur and resets every
    /// parting flag.
    /// </summary>
    void HidePartingFur()
    {
        if (currentPartingFur != null)
        {
            currentPartingFur.Hide();
        }

        currentPartingFur = null;

        isPartingFur = false;
        releasedPartingFur = false;
    }

    void UpdateColor()
    {
        MoodParameterSet moodParams = MoodStateUtil.GetCurrentMoodParameterSet();
        // Pulses toward the colour for the current mood level; both duration arguments are 2.5.
        moodFeedback.GetComponent<ImagePulse>().PulseColor(moodParams.mood.GetColor(GameState.Instance.state.CalculateCurrentMoodLevel()), 2.5f, 2.5f);
    }

    void OnHeartBeat(float heartRate, BreathState breathState)
    {
        this.heartRate = heartRate;
    }

    /// <summary>
    /// Any state other than inhale or exhale, including the initial None, starts a new inhale. This
    /// is how the breath cycle begins on the first frame.
    /// </summary>
    void UpdateBreath()
    {
        switch (breathState)
        {
            case BreathState.BreathIn:
                UpdateBreatheIn();
                break;
            case BreathState.BreathOut:
                UpdateBreatheOut();
                break;
            default:
                StartBreatheIn();
                break;
        }
    }

    void StartBreatheIn()
    {
        // The breath rate is taken from the heart rate once per cycle, and the exhale reuses it.
        // For example, a rate of 4 gives 2 seconds in and 2 seconds out.
        breathRate = SelfCareUtil.CalcBreathRate(heartRate);
        breathTime = 0;
        breathbasedBoost = -1;
        breathState = BreathState.BreathIn;
    }

    void UpdateBreatheIn()
    {
        breathTime += Time.deltaTime;

        float inDuration = BREATH_IN_SHARE_OF_BREATHRATE * breathRate;
        float progress = Mathf.Min(1.0f, breathTime / inDuration);
        float smoothProgress = SelfCareUtil.Smooth0to1(progress, SmoothType.easeOut);
        // The eased progress maps to a boost from -1 to +1 during the inhale, and the exhale maps
        // it back from +1 to -1.
        breathbasedBoost = SelfCareUtil.Remap(smoothProgress, 0, 1, -1, +1);

        if (breathTime >= inDuration)
        {
            StartBreatheOut();
        }
    }

    void StartBreatheOut()
    {
        breathTime = 0;
        breathbasedBoost = 1;
        breathState = BreathState.BreathOut;
    }

    void UpdateBreatheOut()
    {
        breathTime += Time.deltaTime;

        float OutDuration = BREATH_OUT_SHARE_OF_BREATHRATE * breathRate;
        float progress = Mathf.Min(1.0f, breathTime / OutDuration);
        float smoothProgress = SelfCareUtil.Smooth0to1(progress, SmoothType.easeOut);
        breathbasedBoost = SelfCareUtil.Remap(smoothProgress, 0, 1, +1, -1);

        if (breathTime >= OutDuration)
        {
            StartBreatheIn();
        }
    }

    void DebugDisplay()
    {
        // The debug bar runs from 0 to maxTimeToPurr and turns green once the bar passes the purr
        // threshold.
        DebugUI.Instance.ShowBar(0, maxTimeToPurr, purrBar, purrBar > minTimeToPurr ? Color.green : Color.red);
    }

    /// <summary>
    /// Breathing scales the head, whiskers and collar by the same amount around the stored default.
    /// With a default of 1, the scale moves between 0.995 and 1.005, and z is held at 1.
    /// </summary>
    void DoCatFeedback()
    {
        UpdateCatMood();
        PositionCatHead();
        var catHeadScale = catHeadDefaultScale;
        catHeadScale.x = catHeadDefaultScale.x + (BREATH_SCALE_FACTOR * breathbasedBoost);
        catHeadScale.y = catHeadDefaultScale.y + (BREATH_SCALE_FACTOR * breathbasedBoost);
        catHeadScale.z = 1;

        var collar = catCollar;
        catHead.localScale = catHeadScale;
        catHeadScale.x = catHeadScale.x;
        catHeadScale.y = catHeadScale.y;
        catWhiskersParent.localScale = catHeadScale;
        collar.localScale = catHeadScale;
    }

    void UpdateCatMood()
    {
        // currentMoodFeedback already includes purrBar, so the purr bar counts twice in catMood.
        catMood = currentMoodFeedback + purrBar;
    }

    void PositionCatHead()
    {
        // catMood is clamped to a 0 to 1 factor and then squared for movement speed. For example,
        // catMood 50 gives 0.25, so with a speed of 40 and a 0.02 second frame, the head moves at
        // most 0.2 units.
        float headMovementPercentage = Mathf.Clamp(catMood / 100, 0, 1);
        var suggestedFollowSpeed = maxHeadFollowSpeed;

        var currentHitCoords = Vector2.zero;
        if (isTouchingCat)
        {
            // While touching, the finger position is clamped to the input ranges. Otherwise the
            // target comes from remapping the head's origin position, and the follow speed drops
            // to 1/3.5.
            var spinLimitHitCoords = catToucher.transform.localPosition;
            spinLimitHitCoords.x = Mathf.Clamp(spinLimitHitCoords.x, minXInput, maxXInput);
            spinLimitHitCoords.y = Mathf.Clamp(spinLimitHitCoords.y, minYInput, maxYInput);
            currentHitCoords = spinLimitHitCoords;
        }
        else
        {
            currentHitCoords.x = catHeadOriginPosition.x;
            currentHitCoords.y = catHeadOriginPosition.y;
            suggestedFollowSpeed = maxHeadFollowSpeed / 3.5f;
        }

        // Input ranges map linearly to head shift. With a range of ±290 and a maxXShift of 35,
        // x=145 gives a shift of 17.5.
        float xShift = SelfCareUtil.Remap(currentHitCoords.x, minXInput, maxXInput, -maxXShift, +maxXShift);
        float yShift = SelfCareUtil.Remap(currentHitCoords.y, minYInput, maxYInput, -maxYShift, +maxYShift);

        var suggestedHeadPosition = new Vector2(xShift, yShift + catHeadOriginPosition.y);
        var moveTowardThreshold = suggestedFollowSpeed * Time.deltaTime * headMovementPercentage * headMovementPercentage;
        Vector2 headOffsetPosition = Vector2.MoveTowards(catHead.anchoredPosition, suggestedHeadPosition, moveTowardThreshold);
        catHead.anchoredPosition = headOffsetPosition;

        // The collar follows the same target at one fifth of the X shift and one third of the Y
        // shift. Its speed is a fifth of the head's and does not depend on mood.
        float xShiftCollarScale = 5.0f;
        float yShiftCollarScale = 3.0f;
        float xCollarShift = SelfCareUtil.Remap(currentHitCoords.x, minXInput, maxXInput, -maxXShift / xShiftCollarScale, maxXShift / xShiftCollarScale);
        float yCollarShift = SelfCareUtil.Remap(currentHitCoords.y, minYInput, maxYInput, -maxYShift / yShiftCollarScale, maxYShift / yShiftCollarScale);
        var suggestedCollarPosition = new Vector2(xCollarShift, yCollarShift + catCollarOriginPosition.y);
        float followSpeedCollarScale = 5.0f;
        float collarMoveTowardThreshold = suggestedFollowSpeed / followSpeedCollarScale * Time.deltaTime;
        Vector2 collarOffsetPosition = Vector2.MoveTowards(catCollar.anchoredPosition, suggestedCollarPosition, collarMoveTowardThreshold);
        catCollar.anchoredPosition = collarOffsetPosition;

        // The rotation step is in degrees per frame and is not scaled by frame time. It is 0.8
        // times the squared mood factor, cut to 15% when not touching.
        float headRotationThreshold = 0.8f * headMovementPercentage * headMovementPercentage;
        if (!isTouchingCat)
        {
            headRotationThreshold *= 0.15f;
        }
        // Rotation is the inverse of horizontal shift. With a maxZRotation of 15, an xShift of
        // 17.5 out of 35 gives a target of -7.5 degrees.
        float suggestedHeadRotation = SelfCareUtil.Remap(xShift, -maxXShift, +maxXShift, +maxZRotation, -maxZRotation);
        float headRotation = Mathf.MoveTowardsAngle(catHead.eulerAngles.z, suggestedHeadRotation, headRotationThreshold);
        // eulerAngles reports 0 to 360, so angles above 180 are shifted into the -180 to 180 range
        // before being stored.
        if (headRotation > 180)
            headRotation = -360 + headRotation;
        catHead.eulerAngles = new Vector3(0, 0, headRotation);
        var collar = catCollar;
        float collarRotationScale = 7.0f;
        // The collar turns one seventh as far as the head.
        float collarRotation = headRotation / collarRotationScale;
        collar.eulerAngles = new Vector3(0, 0, collarRotation);

        // The whiskers copy the head's final position and rotation so they stay attached to it.
        catWhiskersParent.anchoredPosition = catHead.anchoredPosition;
        catWhiskersParent.eulerAngles = catHead.eulerAngles;
    }

    /// <summary>
    /// Records the head and collar rest positions and widens the X input range to fit the screen's
    /// short side.
    /// </summary>
    void InitializeCatHeadSizing()
    {
        catHeadOriginPosition = catHead.anchoredPosition;
        catCollarOriginPosition = catCollar.anchoredPosition;

        float shortSide;
        float longSide;
        if (Screen.height > Screen.width)
        {
            shortSide = Screen.width;
            longSide = Screen.height;
        }
        else
        {
            shortSide = Screen.height;
            longSide = Screen.width;
        }

        // The margin is 0.046875 of the short side. For a 1080 pixel short side, that gives a
        // margin of 50.625 and an X input range of ±514.6875.
        float marginValue = shortSide * 0.046875f;
        var xFlexibility = shortSide - marginValue;

        minXInput = -(xFlexibility / 2);
        maxXInput = +(xFlexibility / 2);
    }
}
