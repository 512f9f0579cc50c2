/*
 * Runs the shared lifecycle of a self-care mini game: fading its canvases in when enabled, timing
 * play, and fading out before handing the result back to the object's SelfCareObjectState.
 * OnStartMiniGame resets per-session fields, and OnEnable collects the assigned canvas groups and
 * starts FadeIn. FinishMiniGame and CancelMiniGame both route through __FinishMiniGame to a
 * fade-out coroutine, which ends with FinishSelfCare or CancelSelfCare. The private fadeState is
 * shared by these coroutines, and each one checks it after a yield so that a fade overtaken by
 * another skips its closing steps. A restart keeps the canvases visible and fades only the panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for self care mini games.
/// If additional destroy logic is required, wrap SelfCareObjectState.FinishSelfCare call
/// in a respective coroutine/function to avoid destroying the mini game (and thus,
/// destroying the aforementioned coroutine/function call).
/// </summary>
public class SelfCareMiniGame : MonoBehaviour
{
    // Animation values. Declared here for (controlled) reference by SelfCareMiniGame-derived classes.
    public static readonly float FADE_IN_TIME = 0.5f;
    public static readonly float FADE_OUT_TIME = 0.5f;

    /// <summary>
    /// Moves Out → FadeIn → In on enable, and → FadeOut → Out on finish or cancel. Only In lets a
    /// menu start.
    /// </summary>
    private enum FadeState
    {
        FadeIn,
        In,
        FadeOut,
        Out
    }

    public SelfCareMiniGameId gameId;

    [Header("Interaction")]
    public CanvasGroup interactionCanvas;
    public CanvasGroup interactionPanel;

    [Header("Runtime")]
    public string definitionID = string.Empty;

    [SerializeField]
    private CanvasGroup backgroundCanvas;
    [SerializeField]
    private CanvasGroup backgroundPanel;
    [SerializeField]
    private CanvasGroup overlayCanvas;
    [SerializeField]
    private CanvasGroup overlayPanel;
    [SerializeField]
    public bool hideTopLevelUserInterface;

    private FadeState fadeState = FadeState.Out;
    /// <summary>
    /// Both lists are filled in OnEnable from whichever groups are assigned and cleared in
    /// OnDisable, so re-enabling does not add duplicates.
    /// </summary>
    private List<CanvasGroup> canvases = new List<CanvasGroup>();
    private List<CanvasGroup> panels = new List<CanvasGroup>();

    public SelfCareObjectEffectDefinition _effect;
    public bool _shouldRestart;
    public bool _shouldExit;
    public bool _pauseMiniGame;
    public bool _firstRound;
    public bool _tutorialNeeded;
    public bool _midInteraction;
    public GameObject selfCareObject;
    /// <summary>
    /// Optional provider of settings for the end-of-game analytics event. When it is unset, null is
    /// reported.
    /// </summary>
    public System.Func<Dictionary<string, object>> GetCustomizationSettings;

    /// <summary>
    /// Seconds of play since OnStartMiniGame, advanced in Update and reported when the game exits.
    /// </summary>
    private double playTimer;

    public bool CanStartMenu()
    {
        return fadeState == FadeState.In;
    }

    /// <summary>
    /// Points each assigned group's parent Canvas at the main camera.
    /// </summary>
    void Start()
    {
        if (this.interactionCanvas != null)
        {
            this.interactionCanvas.GetComponentInParent<Canvas>().worldCamera = Camera.main;
        }
        if (this.backgroundCanvas != null)
        {
            this.backgroundCanvas.GetComponentInParent<Canvas>().worldCamera = Camera.main;
        }
        if (this.overlayCanvas != null)
        {
            this.overlayCanvas.GetComponentInParent<Canvas>().worldCamera = Camera.main;
        }
    }

    void OnEnable()
    {
        if (this.gameId == SelfCareMiniGameId.Null)
        {
            Debug.LogError("ERROR: SelfCareMiniGame.gameId is not set on this GameObject!", this);
        }

        if (this.interactionCanvas != null)
        {
            this.canvases.Add(this.interactionCanvas);
        }
        if (this.interactionPanel != null)
        {
            this.panels.Add(this.interactionPanel);
        }
        // Background and overlay are activated at zero alpha so FadeIn can bring them up from
        // invisible. The interaction canvas keeps whatever alpha it already has.
        if (this.backgroundCanvas != null)
        {
            this.backgroundCanvas.gameObject.SetActive(true);
            this.backgroundCanvas.alpha = 0;
            this.canvases.Add(this.backgroundCanvas);
        }
        if (this.backgroundPanel != null)
        {
            this.panels.Add(this.backgroundPanel);
        }
        if (this.overlayCanvas != null)
        {
            this.overlayCanvas.gameObject.SetActive(true);
            this.overlayCanvas.alpha = 0;
            this.canvases.Add(this.overlayCanvas);
        }
        if (this.overlayPanel != null)
        {
            this.panels.Add(this.overlayPanel);
        }

        StartCoroutine(FadeIn());
    }

    /// <summary>
    /// Hides background and overlay. It resets fadeState to Out only if at least one of them is
    /// assigned.
    /// </summary>
    void OnDisable()
    {
        if (this.backgroundCanvas != null)
        {
            this.backgroundCanvas.gameObject.SetActive(false);
            this.fadeState = FadeState.Out;
        }
        if (this.overlayCanvas != null)
        {
            this.overlayCanvas.gameObject.SetActive(false);
            this.fadeState = FadeState.Out;
        }

        this.canvases.Clear();
        this.panels.Clear();
    }

    public void Update()
    {
        float deltaTime = Time.deltaTime;
        this.playTimer += deltaTime;
    }

    private IEnumerator FadeIn()
    {
        this.fadeState = FadeState.FadeIn;

        // _firstRound is set by OnStartMiniGame and cleared by OnRestartMiniGame. It chooses
        // between a full fade and a panel-only fade.
        if (_firstRound)
        {
            // First round - fade in everything
            if (this.interactionPanel != null)
            {
                this.interactionPanel.alpha = 1f;
            }
            if (this.backgroundPanel != null)
            {
                this.backgroundPanel.alpha = 1f;
            }
            if (this.overlayPanel != null)
            {
                this.overlayPanel.alpha = 1f;
            }

            if (this.canvases.Count > 0)
            {
                yield return StartCoroutine(SelfCareUtil.FadeCanvases(this.canvases, 0f, 1f, FADE_IN_TIME));
            }
            // A finish or cancel during the fade sets FadeOut, in which case the fade-in
            // notification and the In state are skipped.
            if (this.fadeState == FadeState.FadeIn)
            {
                GameFlowManager.Instance.OnInteractionFadeIn();
                this.fadeState = FadeState.In;
            }
        }
        else
        {
            // Restarting: immediately show the canvases and only fade in the panels
            // to cover up the transition between game instances
            if (this.interactionCanvas != null && this.fadeState == FadeState.FadeIn)
            {
                this.interactionCanvas.alpha = 1f;
                GameFlowManager.Instance.OnInteractionFadeIn();
            }

            if (this.panels.Count > 0)
            {
                yield return StartCoroutine(SelfCareUtil.FadeCanvases(this.panels, 0f, 1f, FADE_IN_TIME));
            }

            // Background and overlay jump to full alpha only after the panels finish fading, and
            // only if no fade-out started meanwhile.
            if (this.backgroundCanvas != null && this.fadeState == FadeState.FadeIn)
            {
                this.backgroundCanvas.alpha = 1f;
            }
            if (this.overlayCanvas != null && this.fadeState == FadeState.FadeIn)
            {
                this.overlayCanvas.alpha = 1f;
            }
            if (this.fadeState == FadeState.FadeIn)
            {
                this.fadeState = FadeState.In;
            }
        }
    }

    /// <summary>
    /// A cancel never restarts, and any call that does not restart counts as an exit. An exit
    /// notifies GameFlowManager and sends end-of-game analytics with the elapsed play time.
    /// Example: cancel=false with restart=true gives a restart with no analytics, while cancel=true
    /// with restart=true gives an exit.
    /// </summary>
    public void __FinishMiniGame(bool cancel, bool restart, bool firstRound, float factor)
    {
        this._shouldRestart = restart && !cancel;
        this._shouldExit = !this._shouldRestart;

        if (!this._shouldRestart)
        {
            GameFlowManager.Instance.OnInteractionFadeOut();
            var config = this.GetCustomizationSettings?.Invoke();
            SelfCareAnalytics.MiniGameEnd(this.gameId, this.playTimer, config);
        }

        if (!cancel)
        {
            StartCoroutine(FadeOutAndFinish(firstRound, factor));
        }
        else
        {
            StartCoroutine(FadeOutAndCancel());
        }
    }

    public void CancelMiniGame()
    {
        this.__FinishMiniGame(true, false, false, 0f);
    }

    public void FinishMiniGame(bool shouldRestart, bool firstRound, float factor = 1f)
    {
        this.__FinishMiniGame(false, shouldRestart, firstRound, factor);
    }

    public IEnumerator FadeOutAndCancel()
    {
        // If a restart is pending and FadeIn has not reached In yet, this sends the fade-in
        // notification that the overtaken FadeIn will skip.
        if (this.fadeState == FadeState.FadeIn && this._shouldRestart)
        {
            GameFlowManager.Instance.OnInteractionFadeIn();
        }
        this.fadeState = FadeState.FadeOut;

        if (this.canvases.Count > 0)
        {
            yield return StartCoroutine(SelfCareUtil.FadeCanvases(this.canvases, 1f, 0f, FADE_OUT_TIME));
        }

        // The object's state is found by the hash of definitionID, the same key
        // SelfCareObjectController uses.
        SelfCareObjectState scos = GameState.Instance.FindSelfCareObjectState(this.definitionID.GetHashCode());
        scos.CancelSelfCare();

        this.fadeState = FadeState.Out;
    }

    public IEnumerator FadeOutAndFinish(bool firstRound, float factor)
    {
        // Same pending-restart notification as in FadeOutAndCancel.
        if (this.fadeState == FadeState.FadeIn && this._shouldRestart)
        {
            GameFlowManager.Instance.OnInteractionFadeIn();
        }
        this.fadeState = FadeState.FadeOut;


        // An exit fades every canvas, while a restart fades only the panels.
        if (!this._shouldRestart)
        {
            // Not restarting; fade everything out
            if (this.canvases.Count > 0)
            {
                yield return StartCoroutine(SelfCareUtil.FadeCanvases(this.canvases, 1f, 0f, FADE_OUT_TIME));
            }
        }
        else
        {
            // When restarting only the panels fade out, to cover up the transition
            // between mini game instances that we don't want the user to see
            if (this.panels.Count > 0)
            {
                yield return StartCoroutine(SelfCareUtil.FadeCanvases(this.panels, 1f, 0f, FADE_OUT_TIME));
            }
        }

        SelfCareObjectState scos = GameState.Instance.FindSelfCareObjectState(this.definitionID.GetHashCode());
        // FinishSelfCare receives the round flag and factor unchanged from FinishMiniGame, where
        // factor defaults to 1.
        scos.FinishSelfCare(this.selfCareObject, firstRound, factor);

        // Moves to Out only if nothing changed fadeState during FinishSelfCare.
        if (this.fadeState == FadeState.FadeOut)
        {
            this.fadeState = FadeState.Out;
        }
    }

    /// <summary>
    /// Records which object and definition this game serves and resets the play timer and flags. It
    /// sets _firstRound so the following FadeIn fades everything.
    /// </summary>
    public void OnStartMiniGame(GameObject selfCareObject, string ID, SelfCareObjectEffectDefinition effect)
    {
        SelfCareAnalytics.MiniGameStart(this.gameId);
        this.selfCareObject = selfCareObject;
        this.definitionID = ID;
        this._effect = effect;
        this._shouldRestart = true;
        this._shouldExit = false;
        this._firstRound = true;
        this._midInteraction = false;
        this.playTimer = 0;
    }

    /// <summary>
    /// Clears _firstRound so the next FadeIn takes the restart branch.
    /// </summary>
    public void OnRestartMiniGame(SelfCareObjectEffectDefinition effect)
    {
        this._firstRound = false;
    }

    public void ShowTutorial()
    {
        // Looks up the definition by hashed ID and forces its interaction tutorial to play.
        SelfCareObjectDefinition selfCareObjectDefinition = DefinitionManager.Instance.FindSelfCareObjectDefinition(this.definitionID.GetHashCode());
        GameFlowManager.Instance.ForceStartInteractionTuturial(selfCareObjectDefinition.configValues.interactionTutorial);
    }
}
