/*
 * Runs the altar mini-game screen. On enable it destroys things spawned earlier, wires the
 * interaction menu and share button, restores the saved backdrop, and clones the template once for
 * each saved thing marked onAltar. Player edits come back through two callbacks:
 * AltarThingDetailView.OnExit lands in OnCloseDetailView and AltarThingGrid.OnExit lands in
 * OnThingGridClose, and these remove things from the altar or add them to it. Positions live in
 * each controller's transform. SaveState copies them into the shared GameState altar state before
 * the detail view opens, on application pause and when the game finishes. Update drives the mood
 * feedback and dispatches on State.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AltarGame : MonoBehaviour
{

    [Header("Mood Feedback")]
    [SerializeField]
    private Image moodFeedback;
    [SerializeField]
    private Image boostMoodFeedback;
    [Header("Shelves")]
    [SerializeField]
    private List <GameObject> shelves = new List<GameObject>();

    [Header("Things")]
    [SerializeField]
    private GameObject thingTemplate;
    [SerializeField]
    private Image background;

    [Header("Detail Window")]
    [SerializeField]
    private AltarThingDetailView detailView;
    [SerializeField]
    private AltarThingGrid thingGrid;

    public enum State
    {
        Initialize,
        Active,
        Success,
        Cancel,
        Wait,
    }
    /// <summary>
    /// Wait matches no case in Update's switch, so nothing but mood feedback runs until OnEnable
    /// sets Initialize.
    /// </summary>
    private State state = State.Wait;
    /// <summary>
    /// Controllers now on screen, searched by thingID in FindSpawnedThing, so a removed thing has
    /// to leave this list before it is destroyed.
    /// </summary>
    private List<AltarThingController> spawnedThings = new List<AltarThingController>();
    private GameObject activeThing = null;
    /// <summary>
    /// Index into the definition's customization list, set by UpdateInitialize; falls back to 0
    /// when the saved backdrop ID is not found.
    /// </summary>
    private int customizationIndex;
    private float currentMoodFeedback;
    /// <summary>
    /// While this is positive, DoMoodFeedback shows currentMoodFeedback instead of the live mood;
    /// it counts down by frame time.
    /// </summary>
    private float feedbackTimer;
    /// <summary>
    /// Limits the moved analytics event to once per enable, because OnEnable resets it.
    /// </summary>
    private bool anyThingMoved = false;

    private readonly float FEEDBACK_BOOST = 100f;

    /// <summary>
    /// Read by AltarThingController: maxSpeed times frame time caps a moving thing's speed, and
    /// maxAcceleration is added to that speed each frame.
    /// </summary>
    public float maxSpeed = 5000;
    public float maxAcceleration = 100;

    public List<GameObject> GetShelves()
    {
        return shelves;
    }

    public GameObject GetActiveThing()
    {
        return activeThing;
    }
    public void SetActiveThing(GameObject thing)
    {
        activeThing = thing;
    }
    public void ClearActiveThing()
    {
        activeThing = null;
    }

    #region buttons

    public void OnCloseButton()
    {
        // Every state other than Active is ignored, so a second close after StartSuccess has set
        // Success does nothing.
        if ( state != State.Active )
        {
            return;
        }

        ImageShareController.Instance.HideButton();

        StartSuccess();
    }

    public void OnCustomizationButton( int index)
    {
        ImageShareController.Instance.HideButton();

        // Only index 0, the backdrop, opens a customization picker; any other index just hides the
        // share button.
        switch ( index )
        {
            case 0: // Backdrop
                GameFlowManager.Instance.StartInteractionCustomizationOptions(
                    CustomizationItemType.AltarBackground,
                    "Backdrop" );
                break;
        }
    }

    public void PlayMenuClick()
    {
        AudioManager.Instance.PlayMenuClick();
    }

    #endregion

    public void OnThingMoved()
    {
        if ( anyThingMoved == false )
        {
            anyThingMoved = true;
            SelfCareAnalytics.AltarThingMoved();
        }
    }

    public Dictionary<string, object> GetCustomizationSettings()
    {
        AltarGameDefinition interactionDefinition = DefinitionManager.Instance.interactionDefinitions.altarGameDefinition;
        // UpdateInitialize keeps customizationIndex valid by falling back to 0; the result maps
        // the key altarBackdrop to the chosen customization ID.
        var customization = interactionDefinition.customization[ customizationIndex ];

        var variable = new Dictionary<string, object>();
        variable.Add( "altarBackdrop", customization.customizationID );

        return variable;
    }

    void Start()
    {
        var miniGameWrapper = GetComponent<SelfCareMiniGame>();
        miniGameWrapper.GetCustomizationSettings += GetCustomizationSettings;

        // Hide runs before OnExit is subscribed, so hiding a view that starts open cannot call
        // OnCloseDetailView with no thing.
        detailView.Hide();
        detailView.OnExit += OnCloseDetailView;
        thingGrid.Hide();
        thingGrid.OnExit += OnThingGridClose;
    }

    void Update()
    {
        // While the mini-game is paused everything stops except a pending Initialize, so restoring
        // the altar is not held back by the pause.
        if ( gameObject.GetComponent<SelfCareMiniGame>()._pauseMiniGame &&
            state != State.Initialize )
            return;

        DoMoodFeedback();

        switch ( state )
        {
            case State.Initialize:
                UpdateInitialize();
                break;
            case State.Active:
                UpdateActive();
                break;
        }
    }

    private void OnApplicationPause( bool pause )
    {
        if ( pause == true )
        {
            // Positions are written into GameState when the app is paused; nothing happens on
            // resume.
            SaveState();
        }
    }

    private void OnEnable()
    {
        // Removes controllers left from a previous session so the altar is rebuilt from saved
        // state without duplicates.
        for ( int i = 0; i < spawnedThings.Count; ++i )
        {
            DestroyObject( spawnedThings[ i ].gameObject );
        }
        spawnedThings.Clear();

        anyThingMoved = false;

        GameFlowManager.Instance.ClearCurrentInteraction();
        GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;
        ImageShareController.Instance.ShowButton( "My altar", 
            "I love this shelf.", 
            ImageShareController.ImageShare.Altar);

        InteractionMenu interactionMenu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren<InteractionMenu>();
        interactionMenu.Clear();
        interactionMenu.OnInteractionCustomization += OnCustomizationButton;
        interactionMenu.OnInteractionTutorial += gameObject.GetComponent<SelfCareMiniGame>().ShowTutorial;
        // One customization slot is offered, index 0, which is the single case
        // OnCustomizationButton handles.
        interactionMenu.SetCustomization( 0, "Backdrop" );

        state = State.Initialize;
        // Initialization runs at once instead of waiting for Update, so the altar is filled in the
        // same frame it is enabled.
        UpdateInitialize();
    }

    private void UpdateInitialize()
    {
        var miniGame = GetComponent<SelfCareMiniGame>();
        var id = miniGame.definitionID;
        var definition = DefinitionManager.Instance.interactionDefinitions.altarGameDefinition;

        // Get current background customization
        var save = GameState.Instance.FindSelfCareObjectState( id.GetHashCode() );
        var customInfo = save.customizations.Find( x => x.type == CustomizationItemType.AltarBackground );
        // With no saved AltarBackground entry the ID is empty, FindIndex then gives -1 for it, and
        // index 0 is used below.
        var customID = customInfo != null ? customInfo.customizationID : string.Empty;
        customizationIndex = definition.customization.FindIndex( (x) => { return x.customizationID == customID; } );

        if ( customizationIndex == -1 )
        {
            customizationIndex = 0;
        }

        background.sprite = definition.customization[ customizationIndex ].background;

        // Get the altar thing state
        AltarState altarState = GameState.Instance.state.altarState;
        SpawnThingsFromAltarState( altarState );

        state = State.Active;
    }

    private void SpawnThingsFromAltarState( AltarState altarState )
    {
        for ( int i = 0; i < altarState.altarThings.Count; ++i )
        {
            AltarState.AltarThing thingState = altarState.altarThings[ i ];
            // Definitions are found by the hash of the saved definition ID; saved entries with no
            // matching definition are skipped but stay in the state.
            AltarThingDefinition thingDef = AltarGameDefinitionUtil.FindThingDefinition( thingState.definitionID.GetHashCode() );
            if ( thingDef == null )
            {
                continue;
            }

            if ( thingState.onAltar == true )
            {
                SpawnThingFromThingState( thingState, thingDef );
            }
        }
    }

    private void SpawnThingFromThingState( AltarState.AltarThing thingState, AltarThingDefinition thingDef )
    {
        // The clone shares the template's parent, so the saved x and y that Init applies as
        // localPosition are read in that parent's space.
        GameObject thingGo = GameObject.Instantiate( thingTemplate, thingTemplate.transform.parent );
        AltarThingController thingController = thingGo.GetComponent<AltarThingController>();
        thingController.Init( thingDef, thingState );
        spawnedThings.Add( thingController );

        // Activated only after Init, so if the template is inactive the clone's first Update
        // already has its definition and state.
        thingGo.SetActive( true );
    }

    private void DoMoodFeedback()
    {
        feedbackTimer -= Time.deltaTime;

        float moodValue;
        // A positive timer holds the cached value; otherwise the live mood from GameState is
        // shown.
        if ( feedbackTimer > 0 )
        {
            moodValue = currentMoodFeedback;
        }
        else
        {
            moodValue = GameState.Instance.state.GetMood();
        }

        var moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        float boostAlphaMultiplier = DefinitionManager.Instance.moodDefinition.boostAlphaMultiplier.GetValue( moodLevel ); // Gets the alpha level that's suitible for the boost's alpha when mood is decreasing
        SelfCareUtil.DoMoodFeedback( moodFeedback, boostMoodFeedback, moodValue, boostAlphaMultiplier, maxFeedbackSingleBoost: 1, feedbackBoostAlpha: 0.25f, false );
    }

    private void UpdateActive()
    {
    }

    private float CalculateFeedbackBoost( )
    {
        return FEEDBACK_BOOST;
    }

    private void StartSuccess()
    {
        // Saving first means the finished game's state already holds every on-screen position.
        SaveState();

        state = State.Success;

        var miniGame = GetComponent<SelfCareMiniGame>();

        // Finish
        miniGame.FinishMiniGame(shouldRestart: false, firstRound: false, factor: 1f);
    }

    //  Immediately saves state
    private void SaveState()
    {
        AltarState altarState = GameState.Instance.state.altarState;

        for ( int i = 0; i < altarState.altarThings.Count; ++i )
        {
            // Walks the saved list, not spawnedThings; for things off the altar FindSpawnedThing
            // returns null and SaveThingState skips them.
            SaveThingState( FindSpawnedThing( altarState.altarThings[ i ].thingID ) );
        }
    }

    private void SaveThingState( AltarThingController thing )
    {
        if ( thing == null )
        {
            return;
        }

        // Only the position is copied here; flip, prompt and notes reach the same state object
        // through the controller's property setters.
        thing.ThingState.x = thing.transform.localPosition.x;
        thing.ThingState.y = thing.transform.localPosition.y;
    }

    private AltarThingController FindSpawnedThing( int thingStateID )
    {
        for ( int i = 0; i < spawnedThings.Count; ++i )
        {
            if ( spawnedThings[ i ].ThingState.thingID == thingStateID )
            {
                 return spawnedThings[ i ];
            }
        }

        return null;
    }

    public void OnClickThing( GameObject card )
    {
        AltarThingController thing = card.GetComponent<AltarThingController>();

        AltarState.AltarThing thingState = thing.ThingState;
        AltarThingDefinition thingDef = thing.ThingDefinition;

        // Positions are stored before the detail view opens.
        SaveState();

        detailView.ShowThing( thing );
    }

    private void OnCloseDetailView( AltarThingController editedItem )
    {
        // Applies any flip chosen in the detail view to the object on the altar, because the
        // IsFlipped setter only changes fields.
        editedItem.AdjustForFlipState();

        if ( editedItem.ShouldRemoveFromAltar == true )
        {
            if ( activeThing == editedItem.gameObject )
            {
                activeThing = null;
            }

            // The controller first leaves spawnedThings, then its last position is saved, then
            // RemoveFromAltar clears onAltar and destroys it; activeThing was cleared above so it
            // does not point at the destroyed object.
            spawnedThings.Remove( editedItem );
            SaveThingState( editedItem );
            editedItem.RemoveFromAltar();
        }
    }

    public void OnShelfButtonClick( int shelfId )
    {
        ImageShareController.Instance.HideButton();
        // The grid receives every saved thing, whether it is on the altar or not.
        thingGrid.Show( GameState.Instance.state.altarState.altarThings );
    }

    private void OnThingGridClose( AltarState.AltarThing selectedThing )
    {
        if ( selectedThing != null )
        {
            // A thing picked in the grid is marked onAltar and spawned at its saved x and y.
            selectedThing.onAltar = true;
            SpawnThingFromThingState( selectedThing, AltarGameDefinitionUtil.FindThingDefinition( selectedThing.definitionID.GetHashCode() ) );
        }

        // The share button comes back whether or not a thing was chosen.
        ImageShareController.Instance.ShowButton();
    }
}
