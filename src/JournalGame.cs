using UnityEngine;
using UI = UnityEngine.UI;

/// <summary>
/// Journaling prompt mini game; closing it counts as finishing the self care.
/// </summary>
public class JournalGame : MonoBehaviour
{
	public enum State
	{
		Initialize,
		Journal,
		Success,
		Wait,
	}

	public GameObject closeButton;
	public UI.Dropdown questions;
	public UI.InputField answer;

	float successTimer;
	State state;

	static float SUCCESS_TIME = 0;

	public void OnCloseButton()
	{
		// Only the first close during Journal starts success; later closes are ignored.
		if ( state != State.Journal )
			return;
		StartSuccess();
	}

	/// <summary>
	/// "Prompts": back to the journal, unpaused, to pick a prompt from questions.
	/// </summary>
	public void OnCustomizationButton( int index )
	{
		GameFlowManager.Instance.PreCloseInteractionMenu( true );
	}

	/// <summary>
	/// Initialize runs on Start so the state is Journal from the first frame.
	/// </summary>
	void Start()
	{
		UpdateInitialize();
	}

	void Update()
	{
		if ( gameObject.GetComponent< SelfCareMiniGame >()._pauseMiniGame )
			return;

		switch ( state )
		{
		case State.Initialize:			UpdateInitialize();		break;
		case State.Journal:				UpdateJournal();		break;
		case State.Success:				UpdateSuccess();		break;
		case State.Wait:				UpdateWait();			break;
		}
	}

	void OnEnable()
	{
		// clear interaction menu
		GameFlowManager.Instance.ClearCurrentInteraction();
		GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;

		// configure interaction menu
		InteractionMenu interactionMenu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren< InteractionMenu >();
		interactionMenu.Clear();
		interactionMenu.OnInteractionCustomization += OnCustomizationButton;
		interactionMenu.OnInteractionTutorial += this.gameObject.GetComponent< SelfCareMiniGame >().ShowTutorial;
		interactionMenu.SetCustomization( 0, "Prompts" );

		// state
		state = State.Initialize;
	}

	void UpdateInitialize()
	{
		// go to journal state
		StartJournal();
	}

	void StartJournal()
	{
		answer.text = string.Empty;
		state = State.Journal;
	}

	void UpdateJournal()
	{
	}

	void StartSuccess()
	{
		// An answer written is kept as an entry, with the time of closing.
		if ( answer.text != string.Empty )
			GameState.Instance.state.journalState.journalEntries.Add( new JournalState.JournalEntry { timeUtc = SelfCareUtil.UtcTimeNow(), message = answer.text } );

		// SUCCESS_TIME is 0, so the finish happens on the first unpaused frame after closing.
		successTimer	= SUCCESS_TIME;
		state			= State.Success;
	}

	void UpdateSuccess()
	{
		successTimer -= Time.deltaTime;
		if ( successTimer < 0f )
		{
			// Moving to Wait first keeps FinishMiniGame from being called again on later frames.
			state = State.Wait;

			SelfCareMiniGame selfCareMini				= gameObject.GetComponent< SelfCareMiniGame >();
			selfCareMini.FinishMiniGame( false, selfCareMini._firstRound );
		}
	}

	void UpdateWait()
	{
	}
}
