/*
 * Runs the moon mini-game. On enable it works out the current phase and image and spawns clouds
 * based on the time since the last reveal. The player clears the clouds by holding or flinging
 * them. Once none remain, it stamps the reveal time, tries to award a moonstone, zooms the moon in
 * and shows it with a share button. In ShowMoon, tapping the phase queues tutorial texts for that
 * phase. The close button ends the game as a success after the reveal or as a cancel during
 * clearing. Clouds read the bounds and drag cloud from here each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class MoonGame : MonoBehaviour {

    [Header("Moon")]
    public              ParticleSystemRenderer stars;
    [Header("Moon")]
    [SerializeField] MoonController            moon;

    [Header("Clouds")]
    [SerializeField] GameObject cloudTemplate;
    [SerializeField] List<Sprite> cloudSprites = new List<Sprite>();

    [SerializeField] State state;
    [Header("Runtime")]
    [SerializeField] string phaseDefinitionID = string.Empty;
    [SerializeField] string imageDefinitionID = string.Empty;
    [SerializeField] List<CloudController> spawnedClouds = new List<CloudController>();

    /// <summary>
    /// Passed to FinishMiniGame on success; set in InitClouds from the cloud count.
    /// </summary>
    float       moodIncreaseFactor   = 1.0f;
    /// <summary>
    /// The cloud under the current held touch, or null. Each cloud compares itself against this
    /// through GetDragCloud to choose its movement.
    /// </summary>
    CloudController dragCloud;
    Vector2     cloudRemoveBounds = new Vector2(0,0);
    Vector2     cloudMoveBounds   = new Vector2(0,0);

    string      SHARE_TITLE       = "The moon";
    string      SHARE_DESCRIPTION = "We love the moon.";

    [Serializable] public enum State {
        Initialize,
        ClearClouds,
        ZoomMoon,
        ShowMoon,
        Success,
        Cancel,
        Wait
    }

    /// <summary>
    /// One cloud for each 1800 s since the last reveal, capped at MAX_CLOUDS. For example, 9000 s
    /// gives 5 clouds and 18000 s gives 10, capped to 8.
    /// </summary>
    readonly uint SECONDS_PER_CLOUD = 1800;
    readonly int  MAX_CLOUDS        = 8;

    public CloudController GetDragCloud() {
        return dragCloud;
    }

    public Vector2 GetCloudMoveBounds() {
        return cloudMoveBounds;
    }

    public Vector2 GetCloudRemoveBounds() {
        return cloudRemoveBounds;
    }

    /// <summary>
    /// Only active once the moon is shown. It builds a repeatable, shareable tutorial with two
    /// fading texts, one chosen from the phase's themes and one from its mood texts, and queues it
    /// on GameFlowManager.
    /// </summary>
    public void OnClickPhase(GameObject phase) {

        if (state != State.ShowMoon) {
            return;
        }

        // Phase definitions are looked up by the hash code of the ID string, the same key InitMoon
        // uses.
        MoonPhaseDefinition moonPhaseDefinition = MoonGameDefinitionUtil.FindPhaseDefinition(phaseDefinitionID.GetHashCode());

        Tutorial tutorial = new Tutorial();
        tutorial.tutorialID = "MoonReading";
        tutorial.playAlways = true;
        tutorial.shareable = true;
        tutorial.shareTitle = SHARE_TITLE;
        tutorial.shareDescription = SHARE_DESCRIPTION;
        tutorial.shareType = ImageShareController.ImageShare.Moon;

        TutorialText tutorialText = new TutorialText();
        tutorialText.showTopLevel = true;
        tutorialText.tutorialText = SelfCareUtil.ChooseText(moonPhaseDefinition.themes);
        tutorialText.displayType = TutorialText.TextDisplayType.Fade;
        tutorial.tutorialTexts.Add(tutorialText);

        TutorialText tutorialTextMood = new TutorialText();
        tutorialTextMood.showTopLevel = true;
        tutorialTextMood.tutorialText = SelfCareUtil.ChooseText(moonPhaseDefinition.phaseMoodText);
        tutorialTextMood.displayType = TutorialText.TextDisplayType.Fade;
        tutorial.tutorialTexts.Add(tutorialTextMood);

        GameFlowManager.Instance.interactionTutorialQueue.Add(tutorial);
    }

    /// <summary>
    /// During zoom or show the game ends as a success; during cloud clearing it is cancelled; in
    /// other states nothing changes. The share button is hidden either way.
    /// </summary>
    public void OnCloseButton() {
        if (state == State.ZoomMoon || 
            state == State.ShowMoon) {
            StartSuccess();
        }
        else if (state == State.ClearClouds) {
            StartCancel();
        }

        ImageShareController.Instance.HideButton();
    }

    /// <summary>
    /// Only index 0, the hemisphere entry registered in OnEnable, is handled.
    /// </summary>
    public void OnCustomizationButton(int index) {
        ImageShareController.Instance.HideButton();
        switch (index) {
            case 0:
                OnHemisphereOptions();
                break;
        }
    }

    /// <summary>
    /// Falls back to "Southern" when no hemisphere option is stored or the stored value is neither
    /// known choice.
    /// </summary>
    public static string GetHemisphereOption() {
        OptionsItemState option = GameState.Instance.optionsState.options.Find(x => x.type == OptionsItemType.MoonHemisphere);
        if (option == null) {
            return "Southern";
        }
        if (option.option != "Southern" && option.option != "Northern") {
            return "Southern";
        }
        return option.option;
    }

    /// <summary>
    /// An invalid stored value is overwritten with "Southern" before the toggle opens, so the menu
    /// and GetHemisphereOption agree.
    /// </summary>
    public void OnHemisphereOptions() {
        List<string> options = new List<string>();
        options.Add("Southern");
        options.Add("Northern");
        string initialOption = "Southern";
        OptionsItemState option = GameState.Instance.optionsState.options.Find(x => x.type == OptionsItemType.MoonHemisphere);
        if (option != null) {
            if (option.option == "Southern" || option.option == "Northern") {
                initialOption = option.option;
            }
            else {
                option.option = initialOption;
            }
        }

        GameFlowManager.Instance.StartToggleOptions(OptionsItemType.MoonHemisphere, "Hemisphere", options, initialOption);
    }

    public Dictionary<string, object> GetCustomizationSettings() {
        string hemisphere = GetHemisphereOption();

        Dictionary<string, object> customizationSettings = new Dictionary<string, object>();
        customizationSettings.Add("moonHemisphere", hemisphere);
        return customizationSettings;
    }

    /// <summary>
    /// Lets SelfCareMiniGame pull the hemisphere setting through its GetCustomizationSettings
    /// delegate.
    /// </summary>
    void Start() {
        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        miniGame.GetCustomizationSettings += GetCustomizationSettings;
    }

    void Update() {
        // Pausing freezes everything except Initialize, so setup can still finish while paused.
        if (gameObject.GetComponent<SelfCareMiniGame>()._pauseMiniGame && state != State.Initialize) {
            return;
        }

        // Stars fade with the interaction canvas, since particles do not inherit the canvas group
        // alpha.
        UpdateStars();

        // Success, Cancel and Wait have no per-frame work here.
        switch (state) {
            case State.Initialize:
                UpdateInitialize();
                break;

            case State.ClearClouds:
                UpdateClearClouds();
                break;
            
            case State.ZoomMoon:
                UpdateZoomMoon();
                break;
            
            case State.ShowMoon:
                UpdateShowMoon();
                break;
        }
    }

    /// <summary>
    /// Clears clouds left from an earlier session, hooks the close, customization and tutorial
    /// events, and initializes at once, so the first frame already shows the moon and clouds.
    /// </summary>
    void OnEnable() {
        stars.material.SetFloat("_CanvasAlpha", 0);

        for (int i = 0; i < spawnedClouds.Count; i++) {
            DestroyObject(spawnedClouds[i].gameObject);
        }
        spawnedClouds.Clear();

        GameFlowManager.Instance.ClearCurrentInteraction();

        GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;
        InteractionMenu menu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren<InteractionMenu>();
        menu.Clear();
        menu.OnInteractionCustomization += OnCustomizationButton;
        menu.OnInteractionTutorial += gameObject.GetComponent<SelfCareMiniGame>().ShowTutorial;
        menu.SetCustomization(0, "Hemisphere");

        state = State.Initialize;
        // UpdateInitialize always leaves Initialize, moving to ShowMoon or ClearClouds.
        UpdateInitialize();
    }

    void OnDisable() {
        for (int i = 0; i < spawnedClouds.Count; i++) {
            DestroyObject(spawnedClouds[i].gameObject);
        }
        spawnedClouds.Clear();
    }

    void UpdateStars() {
        SelfCareMiniGame miniGame = gameObject.GetComponent<SelfCareMiniGame>();
        float alpha = miniGame.interactionCanvas.alpha;

        var material = stars.material;
        material.SetFloat("_CanvasAlpha", alpha);
    }

    /// <summary>
    /// With no clouds the moon is shown directly, without the zoom. That path skips StartZoomMoon,
    /// so the reveal time is not updated and no moonstone is awarded.
    /// </summary>
    void UpdateInitialize() {
        MoonGameDefinition miniGameDefinition = DefinitionManager.Instance.interactionDefinitions.moonGameDefinition;

        InitMoon();
        int cloudCount = InitClouds();
        if (cloudCount == 0) {
            StartShowMoon();
        }
        else {
            StartClearClouds();
        }
    }

    /// <summary>
    /// Copies the computed phase and image IDs to the moon and sets the overlay sprite. fullScale
    /// comes from the hemisphere definition, with x negated when the image is flipped. The moon
    /// then starts at 35% of full scale, and the glow at full strength with moonT 0.
    /// </summary>
    void InitMoon() {
        phaseDefinitionID = MoonGameDefinitionUtil.CalculatePhase();
        MoonPhaseDefinition moonPhaseDefinition = MoonGameDefinitionUtil.FindPhaseDefinition(phaseDefinitionID.GetHashCode());

        imageDefinitionID = MoonGameDefinitionUtil.CalculateImage();
        MoonImageDefinition moonImageDefinition = MoonGameDefinitionUtil.FindImageDefinition(imageDefinitionID.GetHashCode());

        moon.phaseDefinitionID = phaseDefinitionID;
        moon.imageDefinitionID = imageDefinitionID;

        MoonGameDefinition miniGameDefinition = DefinitionManager.Instance.interactionDefinitions.moonGameDefinition;
        string hemisphereOption = GetHemisphereOption();
        MoonHemisphereDefinition hemisphereDefinition = miniGameDefinition.hemisphereDefinitions.Find(x => x.hemisphereDefinitionID == hemisphereOption);

        moon.overlay.sprite = moonImageDefinition.sprite;
        float flipX = moonImageDefinition.flipX ? -1.0f : 1.0f;
        moon.fullScale = new Vector3(hemisphereDefinition.xScale * flipX, hemisphereDefinition.yScale, 1);

        Vector3 scale = moon.fullScale * 0.35f;
        moon.moon.transform.localScale = scale;
        moon.overlay.transform.localScale = scale;

        UpdateMoonGlow(0.0f);

        moon.moonTimer = 0;
    }

    /// <summary>
    /// Clones the inactive template under its own parent, so clouds share the moon's canvas, then
    /// activates each clone.
    /// </summary>
    int InitClouds() {
        int cloudCount = CalculateCloudCount();

        for (uint i = 0; i < cloudCount; i++) {
            GameObject cloudObj = Instantiate(cloudTemplate, cloudTemplate.transform.parent) as GameObject;
            spawnedClouds.Add(cloudObj.GetComponent<CloudController>());
            cloudObj.SetActive(true);
        }

        // calculate mood increases
        moodIncreaseFactor = (float) cloudCount / cloudSprites.Count;
        if (cloudCount == 0) {
            moodIncreaseFactor = 0.1f;
        }

        // clouds
        RectTransform rt = (RectTransform) transform;
        Vector2 halfBounds = new Vector2(rt.rect.width * 0.5f, rt.rect.height * 0.5f);
        Vector2 halfBoundsPadding = halfBounds * 0.90f;
        cloudRemoveBounds = new Vector2(Mathf.Min(halfBoundsPadding.x, 290.0f), Mathf.Min(halfBoundsPadding.y, 135.0f));
        cloudMoveBounds = cloudRemoveBounds * 0.80f;

        for (int i = 0; i < spawnedClouds.Count; i++) {
            // The integer Random.Range excludes its maximum, so every sprite index is valid;
            // sprites can repeat.
            spawnedClouds[i].Initialize(i, cloudCount, cloudSprites[UnityEngine.Random.Range(0, cloudSprites.Count)]);
        }
        // Clearing the drag cloud stops a stale reference to a destroyed cloud from surviving a
        // restart.
        dragCloud = null;

        return cloudCount;
    }

    /// <summary>
    /// Measures UTC time since the last reveal. Zero or negative spans, such as a clock set
    /// backward, give no clouds. The cast truncates, so partial intervals do not count.
    /// </summary>
    int CalculateCloudCount() {

        MoonState state = GameState.Instance.state.moonState;

        DateTime lastRevealTime = SelfCareUtil.ToUtcDate(state.lastRevealTimeUtc);
        TimeSpan timeSpan = System.DateTime.UtcNow - lastRevealTime;
        double timeSpanSeconds = timeSpan.TotalSeconds;

        if (timeSpanSeconds <= 0) {
            return 0;
        }

        int count = (int)(timeSpanSeconds / SECONDS_PER_CLOUD);
        if (count > MAX_CLOUDS) {
            return MAX_CLOUDS;
        }
        return count;
    }

    void StartClearClouds() {
        state = State.ClearClouds;

        // Runs one frame immediately with a fresh touch object instead of live input.
        UpdateClearClouds(new SelfCareTouchInfo());
    }

    void UpdateClearClouds() {
        SelfCareTouchInfo touch = SelfCareUtil.GetTouchInfo();
        UpdateClearClouds(touch);
    }

    void UpdateClearClouds(SelfCareTouchInfo touchInfo) {
        UpdateTouch(touchInfo);
        UpdateClouds();

        UpdateMoonGlow(0.0f);
    }

    /// <summary>
    /// Removes and destroys cleared clouds. The index advances only when a cloud is kept, so
    /// removal does not skip the next one. An empty list starts the zoom.
    /// </summary>
    void UpdateClouds() {
        float dt = Time.deltaTime;

        // check for finished
        for (int i = 0; i < spawnedClouds.Count; ) {
            CloudController cloud = spawnedClouds[i];
            if (cloud.IsCleared()) {
                spawnedClouds.RemoveAt(i);
                DestroyObject(cloud.gameObject);
            }
            else {
                i++;
            }
        }

        if (spawnedClouds.Count == 0) {
            StartZoomMoon();
        }
    }

    /// <summary>
    /// Stamping the reveal time restarts the cloud count for the next session, before the award
    /// runs.
    /// </summary>
    void StartZoomMoon() {
        MoonState moonState = GameState.Instance.state.moonState;
        moonState.lastRevealTimeUtc = SelfCareUtil.UtcTimeNow();
        TryAwardMoonStone();

        state = State.ZoomMoon;
    }

    /// <summary>
    /// moonT is zoom progress clamped to 1. It is eased with a 1.25 power and two SmoothSteps
    /// before scaling from 35% to 100%. At 2.25 s: moonT 0.5, power gives 0.42, the smoothsteps
    /// give 0.38 then 0.33, and the scale factor is about 0.56.
    /// </summary>
    void UpdateZoomMoon() {
        float moonT = 1.0f;
        if (moon.moonTimer < moon.ZOOM_TIME) {
            moonT = moon.moonTimer * moon.ZOOM_TIME_RECIPROCAL;
        }
        float t = Mathf.Pow(moonT, 1.25f);
        t = Mathf.SmoothStep(0, 1, t);
        t = Mathf.SmoothStep(0, 1, t);
        Vector3 scale = moon.fullScale * Mathf.Lerp(0.35f, 1, t);

        moon.moon.transform.localScale = scale;
        // The moon becomes tappable once progress passes 0.2, i.e. after 0.9 s of zoom.
        bool moonBehaviour = moonT > 0.2f;
        moon.moon.GetComponent<Image>().raycastTarget = moonBehaviour;
        moon.moon.interactable = moonBehaviour;
        moon.overlay.transform.localScale = scale;

        UpdateMoonGlow(moonT);

        moon.moonTimer += Time.deltaTime;
        if (moon.moonTimer >= moon.ZOOM_TIME) {
            // StartShowMoon snaps to the exact full scale, removing any overshoot from the last
            // frame.
            StartShowMoon();
        }
    }

    /// <summary>
    /// Also the entry point when there were no clouds, so it sets the final scale and interactivity
    /// itself rather than relying on the zoom.
    /// </summary>
    void StartShowMoon() {
        // Share flow
        ImageShareController.Instance.ShowButton(SHARE_TITLE, SHARE_DESCRIPTION, ImageShareController.ImageShare.Moon);

        //Moon
        moon.moon.transform.localScale = moon.fullScale;
        moon.moon.GetComponent<Image>().raycastTarget = true;
        moon.moon.interactable = true;
        moon.overlay.transform.localScale = moon.fullScale;

        // With moonT 1, showGlow is 0, so the glow and bloom are hidden while the moon is shown.
        UpdateMoonGlow(1.0f);

        state = State.ShowMoon;
    }

    void UpdateShowMoon() {
    }

    /// <summary>
    /// Animates the glow's rotation, pulse and alpha from three looping timers. showGlow = max(0, 1
    /// − moonT/0.6): moonT 0.3 gives 0.5 and anything ≥ 0.6 gives 0. Glow and bloom track the
    /// moon's current scale, so they follow the zoom.
    /// </summary>
    void UpdateMoonGlow(float moonT) {

        float dt = Time.deltaTime;

        // rotation
        float rotationT = moon.glowRotationTimer.GetT();
        float rotation = rotationT * 360;

        // size
        float sizeT = moon.glowSizeTimer.GetT();
        // sin × 0.5 + 0.5 maps the wave from −1..1 to 0..1 before it is used as a lerp factor.
        float sizeSt = (Mathf.Sin((sizeT + 0.37f) * Mathf.PI * 2) * 0.5f) + 0.5f;
        float sizeScale = Mathf.Lerp(1.0f, 1.8f, sizeSt);

        // alpha
        float showGlow = Mathf.Max(0.0f, 1.0f - (moonT * moon.GLOW_FADE_OUT_POINT_RECIPROCAL));

        float alphaT = moon.glowAlphaTimer.GetT();
        float alphaSt = (Mathf.Sin((alphaT + 0.71f) * Mathf.PI * 2) * 0.5f) + 0.5f;
        float alpha = Mathf.Lerp(0.2f, 0.6f, alphaSt);
        alpha *= showGlow;

        // transform
        moon.glow.transform.localScale = moon.moon.transform.localScale * sizeScale;
        moon.glow.transform.localRotation = Quaternion.Euler(0,0,rotation);
        moon.glow.color = new Color(1,1,1,alpha);

        // bloom
        moon.bloom.transform.localScale = moon.moon.transform.localScale;
        Color color = moon.bloom.color;
        color.a = showGlow;
        moon.bloom.color = color;

        // update timers
        moon.glowRotationTimer.Step(20.0f, 24.0f, dt);
        moon.glowSizeTimer.Step(3.5f, 5.0f, dt);
        moon.glowAlphaTimer.Step(5.0f, 7.0f, dt);
    }

    /// <summary>
    /// Releasing drops the drag cloud. A held touch may pick a new cloud on its press frame,
    /// otherwise it keeps the current one, and that cloud then receives the touch.
    /// </summary>
    void UpdateTouch(SelfCareTouchInfo touch) {

        if (!touch.held) {
            dragCloud = null;
            return;
        }

        UpdateDragCloud(touch);
        if (dragCloud == null) {
            return;
        }

        dragCloud.ReceiveTouch(touch);
    }
    
    /// <summary>
    /// Runs only on the press frame. Among clouds that are not fading and contain the point, it
    /// keeps the highest sibling index, the one drawn on top. dragCloud is only overwritten when a
    /// hit is found.
    /// </summary>
    void UpdateDragCloud(SelfCareTouchInfo touch) {

        if (!touch.pressed) {
            return;
        }

        // pick the topmost cloud under the touch
        int index = -1;
        for (int i = 0; i < spawnedClouds.Count; i++) {
            CloudController nextCloud = spawnedClouds[i];
            if (nextCloud.IsFadingOrCleared()) {
                continue;
            }

            RectTransform rectTrans = (RectTransform) nextCloud.transform;
            if (!RectTransformUtility.RectangleContainsScreenPoint(rectTrans, touch.pos, Camera.main)) {
                continue;
            }

            int siblingIndex = nextCloud.transform.GetSiblingIndex();
            if (siblingIndex <= index) {
                continue;
            }
            index = siblingIndex;
            dragCloud = nextCloud;
        }
    }

    /// <summary>
    /// Maps each known phase ID to its moonstone item; any other ID awards nothing.
    /// </summary>
    void TryAwardMoonStone() {
        switch (phaseDefinitionID) {
            case "Moon_New":
                GameFlowManager.Instance.StartFoundSpecificThing(gameObject, "Altar_Moonstone_New", false, true, false);
                break;
            case "Moon_WaxingCrescent":
                GameFlowManager.Instance.StartFoundSpecificThing(gameObject, "Altar_Moonstone_WaxingCrescent", false, true, false);
                break;
            case "Moon_WaningCrescent":
                GameFlowManager.Instance.StartFoundSpecificThing(gameObject, "Altar_Moonstone_WaningCrescent", false, true, false);
                break;
            case "Moon_FirstQuarter":
                GameFlowManager.Instance.StartFoundSpecificThing(gameObject, "Altar_Moonstone_FirstQuarter", false, true, false);
                break;
            case "Moon_LastQuarter":
                GameFlowManager.Instance.StartFoundSpecificThing(gameObject, "Altar_Moonstone_LastQuarter", false, true, false);
                break;
            case "Moon_WaxingGibbous":
                GameFlowManager.Instance.StartFoundSpecificThing(gameObject, "Altar_Moonstone_WaxingGibbous", false, true, false);
                break;
            case "Moon_WaningGibbous":
                GameFlowManager.Instance.StartFoundSpecificThing(gameObject, "Altar_Moonstone_WaningGibbous", false, true, false);
                break;
            case "Moon_Full":
                GameFlowManager.Instance.StartFoundSpecificThing(gameObject, "Altar_Moonstone_Full", false, true, false);
                break;
        }
    }

    /// <summary>
    /// Cancels the self-care object's state and parks the game in Wait.
    /// </summary>
    void UpdateCancel() {
        string definitionID = gameObject.GetComponent<SelfCareMiniGame>().definitionID;
        SelfCareObjectState selfCareObjectState = GameState.Instance.FindSelfCareObjectState(definitionID.GetHashCode());
        selfCareObjectState.CancelSelfCare();

        state = State.Wait;
    }

    /// <summary>
    /// Hands the cloud-based mood factor to SelfCareMiniGame, which finishes the game.
    /// </summary>
    void StartSuccess() {
        state = State.Success;
        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        miniGame.FinishMiniGame(false, false, moodIncreaseFactor);
    }

    void StartCancel() {
        state = State.Cancel;
        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        miniGame.CancelMiniGame();
    }

    /// <summary>
    /// Closes the interaction only while the flow is in the base interaction state.
    /// </summary>
    void UpdateWait() {
        if (GameFlowManager.Instance.state == GameFlowManager.GameFlowState.Interaction &&
            GameFlowManager.Instance.interactionState == GameFlowManager.InteractionState.Base) {
            GameFlowManager.Instance.CloseInteraction();
        }
    }
}
