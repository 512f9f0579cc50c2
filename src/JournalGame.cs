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

	public void OnCustomizationButton( int index ) {}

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
		state = State.Journal;
	}

	void UpdateJournal()
	{
	}

	void StartSuccess()
	{
		// SUCCESS_TIME is 0, so the finish happens on the first unpaused frame after closing.
		successTimer	= SUCCESS_TIME;
		state			= State.Success;
	}

	void UpdateSuccess()
	{
		successTimer -= Time.deltaTime;
		if ( successTimer < 0f )
		{
			// Moving to Wait first keeps FinishSelfCare from being called again on later frames.
			state = State.Wait;

			SelfCareMiniGame selfCareMini				= gameObject.GetComponent< SelfCareMiniGame >();
			string definitionID							= selfCareMini.definitionID;
			SelfCareObjectState selfCareObjectState		= GameState.Instance.FindSelfCareObjectState( definitionID.GetHashCode() );
			selfCareObjectState.FinishSelfCare( selfCareMini.selfCareObject, selfCareMini._firstRound );
		}
	}

	void UpdateWait()
	{
	}
}
