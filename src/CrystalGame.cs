/*
 * Runs a listen-and-repeat crystal game: a melody is played by lighting crystals in turn, then the
 * player taps the crystals in the same order. A frame-driven state machine in Update moves from
 * Initialize through WaitToStart, PlayMelody and Active, then to FailureGlow (which leads to a
 * replay) or SuccessGlow (which ends the game). PlayMelody and SuccessGlow each run their own
 * nested state machine. activeNoteIndex is shared by playback and player input, and both reset it
 * before use. Mood feedback runs every unpaused frame whatever the state.
 */
using UnityEngine;
using System.Collections.Generic;
using UI = UnityEngine.UI;
using System;

public class CrystalGame : MonoBehaviour
{
	/// <summary>
	/// Update has a case only for Initialize through SuccessGlow, so Success, Cancel and Wait are
	/// resting states in which nothing advances.
	/// </summary>
	public enum State
	{
		Initialize,
		WaitToStart,
		PlayMelody,
		Active,
		FailureGlow,
		SuccessGlow,
		Success,
		Cancel,
		Wait,
	}

	/// <summary>
	/// Alternates PlayNote and PlaySilence once per note of activeMelody until every note has
	/// played.
	/// </summary>
	public enum PlayMelodyState
	{
		Initialize,
		PlayNote,
		PlaySilence,
	}

	/// <summary>
	/// Steps run in declaration order after Initialize: let the last tapped note finish, a 0.5 s
	/// pause, the final glow, then a 0.25 s pause.
	/// </summary>
	public enum SuccessGlowState
	{
		Initialize,
		FinishNote,
		PreGlowSilence,
		Glow,
		PostGlowSilence,
	}

	[Header( "Mood Feedback" )]
	[SerializeField] private CanvasGroup moodFeedback = null;
	[SerializeField] private CanvasGroup boostMoodFeedback = null;
	[SerializeField] private CanvasGroup background = null;
	[SerializeField] private ParticleSystem particles = null;
	[SerializeField] private CanvasGroup crystalGroup = null;

	[Header( "Flocking" )]
	[SerializeField] private FlockingAlgorithm flocking_VeryGoodMood = null;
	[SerializeField] private FlockingAlgorithm flocking_GoodMood = null;
	[SerializeField] private FlockingAlgorithm flocking_NeutralMood = null;
	[SerializeField] private FlockingAlgorithm flocking_BadMood = null;
	[SerializeField] private FlockingAlgorithm flocking_VeryBadMood = null;

	[Header( "Crystals" )]
	[SerializeField] private List<GameObject> crystals = new List<GameObject>();

	[Header( "Audio" )]
	[SerializeField] private AudioClip finalSuccessClip = null;
	[SerializeField] private float finalSuccessVolume = 0f;

	[Header( "Melody" )]
	[SerializeField] private int maxMelodyNotes = 10;

	[Header( "Debug" )]
	[SerializeField] private State state = State.Wait;
	[SerializeField] private PlayMelodyState playMelodyState = default( PlayMelodyState );
	[SerializeField] private SuccessGlowState successGlowState = default( SuccessGlowState );
	[SerializeField] private MelodyDefinition.Melody activeMelody = default( MelodyDefinition.Melody );
	/// <summary>
	/// Position in activeMelody.notes, shared by playback and by the player's taps; -1 means no
	/// melody run has started.
	/// </summary>
	[SerializeField] private int activeNoteIndex = -1;

	private readonly float WAIT_TO_START_TIME = 2f;
	private readonly float FEEDBACK_BOOST = 100f;

	private float waitToStartTimer = 0f;
	private float melodyTimer = 0f;
	/// <summary>
	/// Shown while feedbackTimer is positive; otherwise DoMoodFeedback reads the live mood.
	/// </summary>
	private float currentMoodFeedback = 0f;
	private float feedbackTimer = 0f;
	private float failureGlowTimer = 0f;
	private float successGlowTimer = 0f;
	/// <summary>
	/// Time of entering Active or of the last tap; UpdateActive measures idleness from it.
	/// </summary>
	private DateTime becameActiveAt = DateTime.MinValue;

	// idle before repeating the sequence
	[SerializeField] private float idleBeforeRepeat = 8f;

	/// <summary>
	/// Index into the definition's customization list; chosen in UpdateInitialize and read by
	/// GetCustomizationSettings.
	/// </summary>
	private int customizationIndex = 0;

	public List<GameObject> GetCrystals()
	{
		return this.crystals;
	}

	/// <summary>
	/// Returns early only when the state is neither WaitToStart nor Active and a melody index is
	/// already set. Otherwise it restarts playback from the first note.
	/// </summary>
	public void StartPlayMelody()
	{
		if ( ( state != State.WaitToStart ) && ( state != State.Active ) && ( activeNoteIndex != -1 ) )
			return;

		activeNoteIndex					= -1;
		feedbackTimer					= 0f;

		state				= State.PlayMelody;
		playMelodyState		= PlayMelodyState.Initialize;
	}

	public void PlayCrystal( GameObject crystal )
	{
		// A tap during the pre-melody wait skips the rest of the wait.
		if ( state == State.WaitToStart )
		{
			StartPlayMelody();
		}
		else if ( state == State.Active )
		{
			// Each tap restarts the idle countdown, so the melody only repeats after
			// idleBeforeRepeat seconds with no taps.
			becameActiveAt = DateTime.UtcNow;

			int melodyNote	= MelodyUtil.CalculateNoteInMelody( activeMelody , activeNoteIndex );
			// special case: there is a note 7, but there is no crystal attached to this note in the audio system.
			if ( melodyNote == 0 )
				melodyNote = 7;
			// Folds any note into 1..7 to pick one of seven crystals. For example, note 9 gives (8
			// % 7) + 1 = 2, which is crystals[1], and note 0 becomes 7, which is crystals[6]. The
			// crystals list therefore needs at least seven entries.
			melodyNote		= (melodyNote - 1) % 7 + 1;

			float crystalPitch	= AudioUtil.CalculatePitchFromNote( melodyNote , 0 );

			CrystalController crystalController = crystal.GetComponent<CrystalController>();

			int index		= melodyNote - 1;
			if ( crystal != this.crystals[index] )
			{
				// The failed crystal is shown with the expected crystal's glow colour, and the
				// length it returns sets how long FailureGlow lasts.
				float timer	= crystalController.StartPlayFail( crystalPitch, this.crystals[index].GetComponent<CrystalController>().GetGlowColor());
				StartFailureGlow( timer );
			}
			else
			{
				melodyTimer	= crystalController.StartPlaySuccess( crystalPitch );
				activeNoteIndex++;

				CrystalBackgroundController backgroundController = background.GetComponent<CrystalBackgroundController>();
                backgroundController.StartGlow(melodyTimer, crystalController.GetGlowColor(), 0.67f, 0f);

				// After the final correct tap, the success sequence waits for the note plus the
				// background fade-out before its pause.
				if ( activeNoteIndex >= activeMelody.notes.Count )
					StartSuccessGlow( melodyTimer + CrystalBackgroundController.FADE_OUT_TIME );
			}
		}
	}

	public void OnCloseButton()
	{
		// Cancelling is allowed only while a round is in progress. Cancel has no case in Update,
		// so the state machine stops advancing.
		if ( state != State.WaitToStart && state != State.PlayMelody && state != State.Active && state != State.FailureGlow && state != State.SuccessGlow )
			return;
		state = State.Cancel;

		SelfCareMiniGame selfCareMini = GetComponent<SelfCareMiniGame>();
		selfCareMini.CancelMiniGame();
	}

	public void OnCustomizationButton( int index )
	{
		// Only index 0 is handled, matching the single customization slot set up in OnEnable.
		switch ( index )
		{
		case 0:
			GameFlowManager.Instance.StartInteractionCustomizationOptions( CustomizationItemType.CrystalsPack, "Crystals" );
			break;
		}
	}

	public Dictionary<string,object> GetCustomizationSettings()
	{
		CrystalsGameDefinition gameDefinition = DefinitionManager.Instance.interactionDefinitions.crystalsGameDefinition;
		// customizationIndex comes from UpdateInitialize, which falls back to 0, so this lookup
		// assumes initialization has run.
		CrystalsGameDefinition.CustomizationDefinition customization = gameDefinition.customization[ customizationIndex ];

		Dictionary<string,object> customizationSettings = new Dictionary<string,object>();
		customizationSettings.Add( "crystalsPack", customization.customizationID );

		return customizationSettings;
	}

	void Start()
	{
		SelfCareMiniGame selfCareMini = GetComponent<SelfCareMiniGame>();
		selfCareMini.GetCustomizationSettings += GetCustomizationSettings;

		// Calling Update directly runs setup in this same frame; Update skips its pause check for
		// Initialize, so setup happens even while paused.
		state = State.Initialize;
		Update();
	}

	void OnEnable()
	{
		// clear interaction menu
		GameFlowManager.Instance.ClearCurrentInteraction();
		GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;

		// configure interaction menu
		InteractionMenu interactionMenu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren< InteractionMenu >();
		interactionMenu.Clear();
		interactionMenu.OnInteractionTutorial += this.gameObject.GetComponent< SelfCareMiniGame >().ShowTutorial;
		interactionMenu.OnInteractionCustomization += OnCustomizationButton;
		interactionMenu.SetCustomization( 0, "Crystals" );

		// state
		state = State.Initialize;
	}

	void Update()
	{
		// Initialize is exempt from the pause so crystals, particles and melody are prepared
		// before the first unpaused frame.
		if ( gameObject.GetComponent< SelfCareMiniGame >()._pauseMiniGame && state != State.Initialize )
			return;

		DoMoodFeedback();

		switch ( state )
		{
		case State.Initialize:		UpdateInitialize();		break;
		case State.WaitToStart:		UpdateWaitToStart();	break;
		case State.PlayMelody:		UpdatePlayMelody();		break;
		case State.Active:			UpdateActive();			break;
		case State.FailureGlow:		UpdateFailureGlow();	break;
		case State.SuccessGlow:		UpdateSuccessGlow();	break;
		}

		// Flocking only runs once setup has happened.
		if ( state != State.Initialize )
			UpdateFlocking();
	}

	void DoMoodFeedback()
	{
		feedbackTimer		-= Time.deltaTime;
		// The chosen mood is halved before it is passed to SelfCareUtil.DoMoodFeedback, alongside
		// a boost multiplier looked up for the current mood level.
		float moodFeedback	= ( feedbackTimer > 0f ? currentMoodFeedback : GameState.Instance.state.GetMood() );

		// additional alpha boost (based on mood)
		SelfCareState.MoodLevel moodLevel	= GameState.Instance.state.CalculateCurrentMoodLevel();
		float boostFeedback					= DefinitionManager.Instance.moodDefinition.boostAlphaMultiplier.GetValue( moodLevel );

		SelfCareUtil.DoMoodFeedback( this.moodFeedback, this.boostMoodFeedback, moodFeedback/2f, boostFeedback, 1f, 0.25f, false );
	}

	void UpdateInitialize()
	{
		// get customization values
		string definitionID					= gameObject.GetComponent< SelfCareMiniGame >().definitionID;
		// This local shadows the state field; it holds the per-object save data, whose use count
		// drives melody length.
		SelfCareObjectState state			= GameState.Instance.FindSelfCareObjectState( definitionID.GetHashCode() );
		int uses							= state.uses.Count;

		CrystalsGameDefinition gameDefinition	= DefinitionManager.Instance.interactionDefinitions.crystalsGameDefinition;

		SelfCareObjectState.CurrentCustomization currCustomization	= state.customizations.Find( x => x.type == CustomizationItemType.CrystalsPack );
		string customizationID										= ( currCustomization != null ? currCustomization.customizationID : string.Empty );
		// No saved pack yields an empty ID. An empty or unknown ID gives -1 from FindIndex, which
		// is replaced by the first customization.
		this.customizationIndex										= gameDefinition.customization.FindIndex( x => x.customizationID == customizationID );
		if ( this.customizationIndex == -1 )
		{
			this.customizationIndex = 0;
		}

		// read settings from the definition
		for ( int i = 0; i < this.crystals.Count; i++ )
		{
			CrystalController crystalController					= this.crystals[i].GetComponent<CrystalController>();

			crystalController.background.GetComponent<UI.Image>().sprite	= gameDefinition.customization[ customizationIndex ].crystal;
			crystalController.glow.GetComponent<UI.Image>().sprite			= gameDefinition.customization[ customizationIndex ].glow;

			crystalController.background.transform.localScale				= gameDefinition.customization[ customizationIndex ].crystalScale;
			crystalController.glow.transform.localScale						= gameDefinition.customization[ customizationIndex ].glowScale;

			if ( gameDefinition.customization[ customizationIndex ].counterRotate )
			{
				// Applying the inverse of the crystal's own local rotation cancels it, so the
				// sprites keep the parent's orientation however the crystal is turned.
				crystalController.background.transform.localRotation		= Quaternion.Inverse( crystalController.transform.localRotation );
				crystalController.glow.transform.localRotation				= Quaternion.Inverse( crystalController.transform.localRotation );
			}
			else
			{
				crystalController.background.transform.localRotation		= Quaternion.identity;
				crystalController.glow.transform.localRotation				= Quaternion.identity;
			}
		}

		// particles
		ParticleSystem.EmissionModule particleEmission	= particles.emission;
		particleEmission.rateOverTime					= ChooseParticlesRate();

		// melody
		int melodyLength	= CalculateMelodyLength( uses );
		// The melody is chosen once per Initialize, so replays after a failure or idle repeat use
		// the same melody.
		activeMelody		= MelodyUtil.ChooseMelody( melodyLength );

		StartWaitToStart();
	}

	void StartWaitToStart( bool avoidWaiting = false )
	{
		// True gives a zero timer, so UpdateWaitToStart starts the melody on the next frame; false
		// waits WAIT_TO_START_TIME (2 s).
		if ( avoidWaiting )
			waitToStartTimer = 0f;
		else
			waitToStartTimer = WAIT_TO_START_TIME;

		state = State.WaitToStart;
	}

	void UpdateWaitToStart()
	{
		waitToStartTimer -= Time.deltaTime;
		if ( waitToStartTimer <= 0f )
		{
			StartPlayMelody();
		}
	}

	void UpdatePlayMelody()
	{
		switch ( playMelodyState )
		{
		case PlayMelodyState.Initialize:		UpdatePlayMelody_Initialize();		break;
		case PlayMelodyState.PlayNote:			UpdatePlayMelody_PlayNote();		break;
		case PlayMelodyState.PlaySilence:		UpdatePlayMelody_PlaySilence();		break;
		}
	}

	void UpdatePlayMelody_Initialize()
	{
		// Playback always starts at the first note, whatever index a tap left behind.
		activeNoteIndex		= 0;
		StartPlayMelody_PlayNote();
	}

	void StartPlayMelody_PlayNote()
	{
		int melodyNote	= MelodyUtil.CalculateNoteInMelody( activeMelody , activeNoteIndex );
		// special case: there is a note 7, but there is no crystal attached to this note in the audio system.
		if ( melodyNote == 0 )
			melodyNote = 7;
		melodyNote		= (melodyNote - 1) % 7 + 1;

		float crystalPitch	= AudioUtil.CalculatePitchFromNote( melodyNote , 0 );

		int index			= melodyNote - 1;
		CrystalController crystalController = this.crystals[ index ].GetComponent<CrystalController>();
		// The returned value is the note's playing time, which UpdatePlayMelody_PlayNote counts
		// down.
		this.melodyTimer	= crystalController.StartPlaySuccess( crystalPitch);

		CrystalBackgroundController backgroundController = background.GetComponent<CrystalBackgroundController>();

        // do not allow the glow on and off between the notes
		backgroundController.StartGlow( this.melodyTimer, crystalController.GetGlowColor(), 1f, ( activeNoteIndex == ( activeMelody.notes.Count - 1 ) ? 0f : 0.5f ) );

		playMelodyState		= PlayMelodyState.PlayNote;
	}

	void UpdatePlayMelody_PlayNote()
	{
		melodyTimer -= Time.deltaTime;
		if ( melodyTimer < 0f )
		{
			StartPlayMelody_PlaySilence();
		}
	}

	void StartPlayMelody_PlaySilence()
	{
		// Each note carries its own gap, read from the note just played.
		melodyTimer			= activeMelody.notes[ activeNoteIndex ].silence;
		playMelodyState		= PlayMelodyState.PlaySilence;
	}

	void UpdatePlayMelody_PlaySilence()
	{
		melodyTimer -= Time.deltaTime;
		if ( melodyTimer < 0f )
		{
			// Past the last note, control passes to the player.
			activeNoteIndex++;
			if ( activeNoteIndex < activeMelody.notes.Count )
			{
				StartPlayMelody_PlayNote();
			}
			else
			{
				StartActive();
			}
		}
	}

	void StartActive()
	{
		becameActiveAt = DateTime.UtcNow;

		string definitionID					= gameObject.GetComponent< SelfCareMiniGame >().definitionID;
		SelfCareObjectState state			= GameState.Instance.FindSelfCareObjectState( definitionID.GetHashCode() );

		// Resetting to 0 makes PlayCrystal expect the melody's first note again.
		activeNoteIndex		= 0;
		feedbackTimer		= 0f;
		this.state			= State.Active;
	}

	void UpdateActive()
	{
		// With the default idleBeforeRepeat of 8, the melody replays 8 s after the last tap or
		// after playback ended, with no 2 s wait.
		if ( becameActiveAt.AddSeconds( idleBeforeRepeat ) < DateTime.UtcNow )
		{
			StartWaitToStart( true );
		}
	}

	void StartFailureGlow( float timer )
	{
		failureGlowTimer	= timer;
		this.state			= State.FailureGlow;
	}

	void UpdateFailureGlow()
	{
		failureGlowTimer -= Time.deltaTime;
		if ( failureGlowTimer <= 0f )
		{
			// After a miss the melody is replayed with the normal 2 s wait, so the player hears it
			// again before retrying.
			StartWaitToStart();
		}
	}

	void StartSuccessGlow( float timer )
	{
		successGlowTimer		= timer;
		this.state				= State.SuccessGlow;
		// Initialize is skipped; the first step waits out the timer passed in by PlayCrystal.
		successGlowState		= SuccessGlowState.FinishNote;
	}

	void UpdateSuccessGlow()
	{
		switch ( successGlowState )
		{
		case SuccessGlowState.FinishNote:											UpdateSuccessGlow_FinishNote();				break;
		case SuccessGlowState.PreGlowSilence:										UpdateSuccessGlow_PreGlowSilence();			break;
		case SuccessGlowState.Glow:													UpdateSuccessGlow_Glow();					break;
		case SuccessGlowState.PostGlowSilence:										UpdateSuccessGlow_PostGlowSilence();		break;
		}
	}

	void UpdateSuccessGlow_FinishNote()
	{
		successGlowTimer -= Time.deltaTime;
		if ( successGlowTimer < 0f )
		{
			StartSuccessGlow_PreGlowSilence();
		}
	}

	void StartSuccessGlow_PreGlowSilence()
	{
		successGlowTimer	= 0.5f;
		successGlowState	= SuccessGlowState.PreGlowSilence;
	}

	void UpdateSuccessGlow_PreGlowSilence()
	{
		successGlowTimer -= Time.deltaTime;
		if ( successGlowTimer < 0f )
		{
			StartSuccessGlow_Glow();
		}
	}

	void StartSuccessGlow_Glow()
	{
		int note				= MelodyUtil.ChooseMelodySuccessNote();
		float crystalPitch		= AudioUtil.CalculatePitchFromNote( note , 0 );

		AudioManager.Instance.PlayInteractionSoundsB( this.finalSuccessClip, this.finalSuccessVolume, crystalPitch );
		// All glows and the Glow step last exactly as long as the final clip.
		this.successGlowTimer	= this.finalSuccessClip.length;

		// crystals glow
		for ( int i = 0; i < this.crystals.Count; i++ )
		{
			CrystalController crystalController = this.crystals[i].GetComponent<CrystalController>();
			crystalController.StartGlow( this.successGlowTimer );
		}

		// background glow
		CrystalBackgroundController backgroundController = background.GetComponent<CrystalBackgroundController>();
		backgroundController.StartGlow( successGlowTimer, Color.white, 1f, 0.5f );

		// apply self care for the win
		SelfCareMiniGame selfCareMini				= GetComponent<SelfCareMiniGame>();
		string definitionID							= selfCareMini.definitionID;
		SelfCareObjectState state					= GameState.Instance.FindSelfCareObjectState( definitionID.GetHashCode() );
		// Self care is applied here, once, when the Glow step is entered, before the mini game is
		// finished.
		state.ApplySelfCare( selfCareMini.selfCareObject, selfCareMini._firstRound );

		successGlowState	= SuccessGlowState.Glow;
	}

	void UpdateSuccessGlow_Glow()
	{
		successGlowTimer -= Time.deltaTime;
		if ( successGlowTimer <= 0f )
		{
			StartSuccessGlow_PostGlowSilence();
		}
	}

	void StartSuccessGlow_PostGlowSilence()
	{
		successGlowTimer	= 0.25f;
		successGlowState	= SuccessGlowState.PostGlowSilence;
	}

	void UpdateSuccessGlow_PostGlowSilence()
	{
		successGlowTimer -= Time.deltaTime;
		if ( successGlowTimer < 0f )
		{
			SelfCareMiniGame selfCareMini = GetComponent<SelfCareMiniGame>();
			// Success has no case in Update, so FinishMiniGame is not reached again on later
			// frames.
			selfCareMini.FinishMiniGame( true, selfCareMini._firstRound );

			state = State.Success;
		}
	}

	int CalculateMelodyLength( int level )
	{
		if ( level < 6 )
			return 2;

		// Integer division sets the growth steps. Levels 0–5 give 2 notes. Levels 6–11 use
		// (level-3)/3+2, so 6→3 and 9→4. Levels 12 and up use (level-12)/6+5, so 12→5 and 18→6.
		// With the default cap of 10, the cap is reached at level 42.
		return Mathf.Min( ( ( level < 12 ) ? ( level - 3 ) / 3 + 2 : ( level - 12 ) / 6 + 5 ) , this.maxMelodyNotes);
	}

	float CalculateFeedbackBoost()
	{
		return FEEDBACK_BOOST;
	}

	float ChooseParticlesRate()
	{
		SelfCareState.MoodLevel moodLevel	= GameState.Instance.state.CalculateCurrentMoodLevel();
		switch ( moodLevel )
		{
		// Particle rates roughly halve with each step down in mood, for example 96–120 for a very
		// good mood against 6–7 for a very bad one.
		case SelfCareState.MoodLevel.VeryGoodMood:			return UnityEngine.Random.Range( 96f , 120f );
		case SelfCareState.MoodLevel.GoodMood:				return UnityEngine.Random.Range( 48f , 60f );
		case SelfCareState.MoodLevel.NeutralMood:			return UnityEngine.Random.Range( 24f , 30f );
		case SelfCareState.MoodLevel.BadMood:				return UnityEngine.Random.Range( 12f , 15f );
		case SelfCareState.MoodLevel.VeryBadMood:			return UnityEngine.Random.Range( 6f , 7f );
		}

		// Any mood level not listed gets the BadMood range.
		return UnityEngine.Random.Range( 12f , 15f );
	}

	FlockingAlgorithm ChooseFlockingAlgorithm()
	{
		SelfCareState.MoodLevel moodLevel	= GameState.Instance.state.CalculateCurrentMoodLevel();
		switch ( moodLevel )
		{
		case SelfCareState.MoodLevel.VeryGoodMood:			return flocking_VeryGoodMood;
		case SelfCareState.MoodLevel.GoodMood:				return flocking_GoodMood;
		case SelfCareState.MoodLevel.NeutralMood:			return flocking_NeutralMood;
		case SelfCareState.MoodLevel.BadMood:				return flocking_BadMood;
		case SelfCareState.MoodLevel.VeryBadMood:			return flocking_VeryBadMood;
		}

		// Any mood level not listed falls back to the very-bad-mood flock.
		return flocking_VeryBadMood;
	}

	void UpdateFlocking()
	{
	}
}
