/*
 * Runs the game's screen flow as a nested state machine: a top-level GameFlowState plus one
 * sub-state enum per level, which only make sense while the level above holds the matching value.
 * Methods switch canvases on and off, toggle the menu button and mood bar input, pause or resume
 * the current mini-game, and then record the new state. Each frame, Update drains queued
 * progression feedback, tutorials and voice lines, but only while the privacy dialog is closed and
 * the room or interaction is in its Base sub-state. Pages follow a Start, PostStart, PreClose,
 * Close sequence: Start shows the canvas, PostStart closes the screen it came from and records the
 * page, PreClose restores shared UI, and Close hides the canvas and returns to a Base state. Most
 * methods first assert the expected state through DebugUI and return unchanged when the assertion
 * fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PartaGames.Social;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;


public class GameFlowManager : MonoBehaviour {

	/// <summary>
	/// Handlers added to OnCloseInteraction run from CloseCurrentInteraction;
	/// ClearCurrentInteraction drops every subscriber at once by nulling the event.
	/// </summary>
	public delegate void CloseInteractionEvent();
	public event CloseInteractionEvent OnCloseInteraction;

	/// <summary>
	/// The top-level mode. Leaving a mode usually resets that mode's sub-state to Undefined, so a
	/// sub-state is only meaningful while this field holds its mode.
	/// </summary>
	public enum GameFlowState {
		Room,
		Interaction,
		Menu,
		Transition
	}

	/// <summary>
	/// Sub-state while in Room. Only Base lets Update start queued tutorials or voice lines and
	/// lets the back key open the main menu.
	/// </summary>
	public enum RoomState {
		Undefined,
		Base,
		FoundThing,
		Voice,
		Tutorial
	}

	/// <summary>
	/// Sub-state while in Interaction. Menu also covers the toggle and customization option pages,
	/// which are told apart by interactionMenuState.
	/// </summary>
	public enum InteractionState {
		Undefined,
		Base,
		Menu,
		FoundThing,
		Voice,
		Tutorial,
		Options,
		Nested
	}

	/// <summary>
	/// Records which main menu page is open. The page PreClose and Close methods assert that it
	/// matches the page being closed.
	/// </summary>
	public enum MenuState {
		Undefined,
		Base,
		SkinOptions,
		RoomOptions,
		RoomCustomizationOptions,
		OtherOptions,
		PrivacyOptions,
		Credits
	}

	/// <summary>
	/// Info and Message are overlays on the room customization page. StartPurchaseMessage moves it
	/// to Message only from Base.
	/// </summary>
	public enum RoomCustomizationOptionsState {
		Undefined,
		Base,
		Info,
		Message
	}

	public enum InteractionMenuState {
		Undefined,
		Base,
		Submenu,
		CustomizationOptions,
		ToggleOptions
	}

	/// <summary>
	/// Mirrors RoomCustomizationOptionsState for the interaction menu's customization page; the
	/// purchase message methods check and update both enums.
	/// </summary>
	public enum InteractionMenuCustomizationOptionsState {
		Undefined,
		Base,
		Info,
		Message
	}

	/// <summary>
	/// Cache behind Instance, filled on first access.
	/// </summary>
	static GameFlowManager instance = null;

	[Header("Canvases")]
	public GameObject mainCanvas;
	public GameObject menuBackgroundCanvas;
	public GameObject mainMenuCanvas;
	public GameObject interactionMenuCanvas;
	public GameObject foundThingCanvas;
	public GameObject voiceCanvas;
	public GameObject tutorialCanvas;
	public GameObject skinOptionsCanvas;
	public GameObject roomOptionsBackgroundCanvas;
	public GameObject roomOptionsCanvas;
	public GameObject roomCustomizationOptionsCanvas;
	public GameObject roomCustomizationInfoCanvas;
	public GameObject otherOptionsCanvas;
	/// <summary>
	/// Not set in the inspector; Awake fills it from the menu it builds out of
	/// privacyOptionsPrefab, so StartPrivacyOptions depends on Awake having run.
	/// </summary>
	GameObject privacyOptionsCanvas;
	public GameObject creditsCanvas;
	public GameObject toggleOptionsCanvas;
	public GameObject interactionCustomizationOptionsCanvas;
	public GameObject interactionCustomizationOptionsInfoCanvas;
	public GameObject purchaseMessageCanvas;

	// Interactive state
	public List<ProgressionState.ProgressionItemState> progressionFeedbackQueue = new List<ProgressionState.ProgressionItemState>();
	/// <summary>
	/// Every queue here is consumed from index 0, so items run first in, first out.
	/// TryStartRoomTutorials takes at most one item per call, from the first non-empty list in the
	/// order tutorialQueue, postInteractionTutorialQueue, introductionTutorialQueue, voiceQueue.
	/// </summary>
	public List<string> voiceQueue = new List<string>();
	public List<Tutorial> tutorialQueue = new List<Tutorial>();
	/// <summary>
	/// Filled by UpdateRoomProgressionFeedback with each object's introduction tutorial; its items
	/// are held back while pauseIntroductionTutorials is true.
	/// </summary>
	public List<Tutorial> introductionTutorialQueue = new List<Tutorial>();
	/// <summary>
	/// StartInteraction clears and refills this queue and the next two, so each holds at most one
	/// tutorial when an interaction begins.
	/// </summary>
	public List<Tutorial> interactionTutorialQueue = new List<Tutorial>();
	public List<Tutorial> midInteractionTutorialQueue = new List<Tutorial>();
	/// <summary>
	/// Filled at interaction start but drained only by TryStartRoomTutorials, so its tutorial plays
	/// back in the room once the interaction has closed.
	/// </summary>
	public List<Tutorial> postInteractionTutorialQueue = new List<Tutorial>();

	public GameObject privacyOptionsPrefab;
	public GameObject privacyDialogPrefab;
	/// <summary>
	/// Update calls IsOpen on this every frame, so Awake must set it before the first Update.
	/// </summary>
	PrivacyDialog privacyDialog;

	[Header("Menu")]
	public CanvasGroup menuButton;
	public GameObject topLevelUserInterfaceCanvas;
	public Image moodBarButton;

	/// <summary>
	/// Searches the scene with FindObjectOfType only while the cache is null, so it returns null,
	/// and searches again on the next access, when no GameFlowManager exists.
	/// </summary>
	public static GameFlowManager Instance {
		get {
			if(instance == null) {
				instance = (GameFlowManager) FindObjectOfType(typeof(GameFlowManager));
			}
			return instance;
		}
	}

	public Color GetWallColor() {
		return walls.color;
	}

	private void Awake() {
		// Seeds Unity's random generator from the current UTC tick count; the cast to int keeps
		// the low 32 bits, which still differ from launch to launch.
		UnityEngine.Random.InitState((int)DateTime.UtcNow.Ticks);

		// The privacy options menu is built from a prefab at runtime; its GameObject is kept so it
		// can be shown through the same page methods as the inspector-assigned canvases.
		PrivacyOptionsMenu privacyOptions = (PrivacyOptionsMenu)Menu.MakeInstance(privacyOptionsPrefab, typeof(PrivacyOptionsMenu));
		privacyOptionsCanvas = privacyOptions.gameObject;

		privacyDialog = (PrivacyDialog)Menu.MakeInstance(privacyDialogPrefab, typeof(PrivacyDialog));
		// The privacy dialog opens at startup, and while it stays open Update skips all queue
		// processing, the bedroom timer and the back key.
		privacyDialog.Open();
	}

	[Header("Hack")]
	public Image walls;

	[Header("Debug")]
	public GameFlowState state;
	public RoomState roomState;
	public InteractionState interactionState;
	public GameObject currentInteraction;
	public MenuState menuState;
	public RoomCustomizationOptionsState roomCustomizationOptionsState;
	public InteractionMenuState interactionMenuState;
	public InteractionMenuCustomizationOptionsState interactionMenuCustomizationOptionsState;
	/// <summary>
	/// Set by PreCloseInteractionMenu and read by CloseInteractionMenu, so PreClose decides whether
	/// the mini-game resumes. It is not reset after use, so a later close without a PreClose reuses
	/// the last choice.
	/// </summary>
	bool unpauseInteractionOnMenuClose;
	/// <summary>
	/// Public switch that holds introduction tutorials in their queue without dropping them.
	/// </summary>
	public bool pauseIntroductionTutorials;
	/// <summary>
	/// Set in StartTutorial when a visible share button is hidden for a non-shareable tutorial, and
	/// passed to TutorialController so the button can come back afterwards.
	/// </summary>
	bool showShareAfterTutorialFinish;
	/// <summary>
	/// Set by TryQueueStory and cleared by FinishStory, which reads it, so FinishStory needs a
	/// story to have been queued first; each new story overwrites the last.
	/// </summary>
	GameObject storyObject;
	bool nestedMenuIsDisplayed;
	/// <summary>
	/// Seconds spent with state == Room, counting room popups but not the main menu, reported and
	/// reset to zero when an interaction starts.
	/// </summary>
	double bedroomPlayTimer;

	void Start() {
		// The flow always begins in the room's Base sub-state, so the first Update can start
		// drained queues.
		state = GameFlowState.Room;
		roomState = RoomState.Base;
	}

	void Update() {
		float deltaTime = Time.deltaTime;

		bool isOpen = privacyDialog.IsOpen();
		if(isOpen == false)
		{
			// Queues are drained only in a Base sub-state, so a new tutorial or voice line never
			// opens over a popup already on screen.
			if(state == GameFlowState.Room && roomState == RoomState.Base) {
				UpdateRoomProgressionFeedback();
				TryStartRoomTutorials();
			} else if(state == GameFlowState.Interaction && interactionState == InteractionState.Base) {
				TryStartInteractionTutorials();
			}

			// Written every frame, so a mood pause set elsewhere lasts in the room only while a
			// room tutorial is shown.
			if(state == GameFlowState.Room && roomState != RoomState.Tutorial) {
				MoodManager.Instance.Pause = false;
			}

			if(state == GameFlowState.Room) {
				// Uses the frame time read at the top of Update, so the total is seconds of
				// unpaused-dialog room time.
				bedroomPlayTimer += deltaTime;
			}

			// GetKeyDown is true only on the frame the key goes down, so a held key opens one menu.
			if(Input.GetKeyDown(KeyCode.Escape) && BackButtonIsEnabled())
				StartMainOrInteractionMenu();
		}
    }
    /// <summary>
    /// True only in the room's or interaction's Base sub-state, so Escape does nothing while any
    /// popup, tutorial or menu is open.
    /// </summary>
    bool BackButtonIsEnabled() {
        return
        (state == GameFlowState.Room && roomState == RoomState.Base) ||
        (state == GameFlowState.Interaction && interactionState == InteractionState.Base);
    }
    /// <summary>
    /// For every queued item, each object still flagged needsFeedback is looked up in the scene,
    /// then its controller, then its definition; an object whose definition has tutorial text has
    /// its introduction tutorial queued once and its flag cleared. Objects skipped by an early
    /// continue keep their flag, yet the whole queue is cleared at the end, so they are not retried
    /// unless queued again.
    /// </summary>
    void UpdateRoomProgressionFeedback() {
        foreach (ProgressionState.ProgressionItemState itemState in progressionFeedbackQueue) {
			foreach (ProgressionState.ProgressionObjectState objectState in itemState.selfCareObjects) {
				if (objectState.needsFeedback == false) {
					continue;
				}
				// GameObject.Find searches by name and returns only active objects, so an inactive
				// object is skipped this time.
				GameObject selfCareObject = GameObject.Find(objectState.selfCareObject);
				if (selfCareObject == null) {
					continue;
				}
				SelfCareObjectController selfCareObjectController = selfCareObject.GetComponent(typeof(SelfCareObjectController)) as SelfCareObjectController;
				if (selfCareObjectController == null) {
					continue;
				}
				// Definitions are keyed by the hash of the ID string, so this key must match the
				// one the definitions were stored under.
				SelfCareObjectDefinition selfCareObjectDefinition = DefinitionManager.Instance.FindSelfCareObjectDefinition(((string)selfCareObjectController.definitionID).GetHashCode());
				if (selfCareObjectDefinition == null) {
					continue;
				}
				if (selfCareObjectDefinition.configValues.introductionTutorial.tutorialTexts.Count == 0) {
					continue;
				}
				// The match check stops the same introduction tutorial from being queued twice
				// when several items name the same object.
				if (TutorialUtil.ContainsMatchingTutorial(introductionTutorialQueue, selfCareObjectDefinition.configValues.introductionTutorial) == false) {
					introductionTutorialQueue.Add(selfCareObjectDefinition.configValues.introductionTutorial);
				}
				objectState.needsFeedback = false;
			}
		}
		// Clearing after the loop is required: without it, the next Update would walk the same
		// items again.
		progressionFeedbackQueue.Clear();
	}

	/// <summary>
	/// An item is removed before TryStartTutorial checks it, so a tutorial rejected as already done
	/// or failing its conditions is dropped, not retried. Example: with tutorialQueue empty, one
	/// post-interaction tutorial and two introduction ones, this frame starts the post-interaction
	/// one and later Base frames take the introduction ones in order.
	/// </summary>
	void TryStartRoomTutorials() {
		if(tutorialQueue.Count > 0) {
			Tutorial tutorial = tutorialQueue[0];
			tutorialQueue.RemoveAt(0);
			TryStartTutorial(tutorial);
		} else if(postInteractionTutorialQueue.Count > 0) {
			Tutorial tutorial = postInteractionTutorialQueue[0];
			postInteractionTutorialQueue.RemoveAt(0);
			TryStartTutorial(tutorial);
		} else if(introductionTutorialQueue.Count > 0 && !pauseIntroductionTutorials) {
			Tutorial tutorial = introductionTutorialQueue[0];
			introductionTutorialQueue.RemoveAt(0);
			TryStartTutorial(tutorial);
		} else if(voiceQueue.Count > 0) {
			string text = voiceQueue[0];
			voiceQueue.RemoveAt(0);
			// StartVoice moves the room to its Voice sub-state, so nothing else is drained until
			// that popup closes.
			StartVoice(text);
		}
	}

	/// <summary>
	/// Returns true whenever an item was dequeued, even if TryStartTutorial then rejects it. The
	/// interaction tutorial goes straight to StartTutorial, since StartInteraction already filtered
	/// it against the done list; the mid-interaction tutorial waits until the mini-game sets
	/// _midInteraction.
	/// </summary>
	bool TryStartInteractionTutorials() {
		if(interactionTutorialQueue.Count > 0) {
			Tutorial tutorial = interactionTutorialQueue[0];
			interactionTutorialQueue.RemoveAt(0);
			StartTutorial(tutorial);
			return true;
		} else if(midInteractionTutorialQueue.Count > 0 && currentInteraction.GetComponentInChildren<SelfCareMiniGame>()._midInteraction) {
			Tutorial tutorial = midInteractionTutorialQueue[0];
			midInteractionTutorialQueue.RemoveAt(0);
			TryStartTutorial(tutorial);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Replaces the queue with this single tutorial, skipping the done-list check, so it plays on
	/// the next Update in Interaction Base even if it has been seen before.
	/// </summary>
	public void ForceStartInteractionTuturial(Tutorial interactionTutorial) {
		interactionTutorialQueue.Clear();
		interactionTutorialQueue.Add(interactionTutorial);
	}

	/// <summary>
	/// Enters an interaction from the room: it locks room input, shows the mini-game's canvas,
	/// queues the three tutorials, reports bedroom analytics and only then switches state.
	/// </summary>
	public void StartInteraction(GameObject interactionObject, Tutorial interactionTutorial, Tutorial midInteractionTutorial, Tutorial postInteractionTutorial) {
		if(DebugUI.Instance.Assert(state == GameFlowState.Room, "GameFlowManager.StartInteraction: In state " + state + ". Should be in Room.") == false) {
			return;
		}

        // Inactive children are included because the interaction canvas is activated only a few
        // lines below.
        SelfCareMiniGame game = (SelfCareMiniGame)interactionObject.GetComponentInChildren(typeof(SelfCareMiniGame), true);
        // currentInteraction holds the interaction canvas, not interactionObject, and later
        // methods search under it for the SelfCareMiniGame.
        currentInteraction = game.interactionCanvas.gameObject;

        moodBarButton.raycastTarget = false;

        if (game.hideTopLevelUserInterface)
            topLevelUserInterfaceCanvas.SetActive(false);

        menuButton.interactable = false;

        currentInteraction.SetActive(true);
        // The room canvas stays active but non-interactive until OnInteractionFadeIn deactivates
        // it.
        mainCanvas.GetComponent<CanvasGroup>().interactable = false;

		// Each of the three queues is cleared, then gets its tutorial only if it is marked
		// playAlways or is not yet in the done list; clearing the post-interaction queue discards
		// anything left from an earlier interaction.
		interactionTutorialQueue.Clear();
		if(interactionTutorial.playAlways || TutorialUtil.ContainsMatchingTutorial(GameState.Instance.tutorialState.tutorialsDone, interactionTutorial) == false) {
			interactionTutorialQueue.Add(interactionTutorial);
		}

		midInteractionTutorialQueue.Clear();
		if(midInteractionTutorial.playAlways || TutorialUtil.ContainsMatchingTutorial(GameState.Instance.tutorialState.tutorialsDone, midInteractionTutorial) == false) {
			midInteractionTutorialQueue.Add(midInteractionTutorial);
		}

		postInteractionTutorialQueue.Clear();
		if(postInteractionTutorial.playAlways || TutorialUtil.ContainsMatchingTutorial(GameState.Instance.tutorialState.tutorialsDone, postInteractionTutorial) == false) {
			postInteractionTutorialQueue.Add(postInteractionTutorial);
		}

		// Analytics

		CustomizationState cs = GameState.Instance.customizationState;
		Dictionary<string, object> bedroomDict = new Dictionary<string, object>
		{
			{"bedroomDuvet", cs.GetBedroomDuvetName()},
			{"bedroomRug", cs.GetBedroomRugName()}
		};
		// Sends the seconds gathered in the room, then zeroes the timer so the next room visit
		// counts from zero.
		SelfCareAnalytics.BedroomEnd(bedroomPlayTimer, bedroomDict);
		bedroomPlayTimer = 0;

        // State changes come last because the assertion at the top requires Room.
        state = GameFlowState.Interaction;
        roomState = RoomState.Undefined;
        interactionState = InteractionState.Base;
    }

	/// <summary>
	/// Completes the entry begun in StartInteraction: the room canvas is deactivated and the menu
	/// button disabled there is enabled again.
	/// </summary>
	public void OnInteractionFadeIn() {
		mainCanvas.SetActive(false);

        menuButton.interactable = true;
    }

	/// <summary>
	/// Reverses OnInteractionFadeIn before the room is shown again, then lets progression state
	/// react to the return.
	/// </summary>
	public void OnInteractionFadeOut() {
		menuButton.interactable = false;

		mainCanvas.SetActive(true);

        GameState.Instance.progressionState.OnReturnToRoom();
    }

	/// <summary>
	/// Deactivating and reactivating the canvas around OnRestartMiniGame fires Unity's OnDisable
	/// and OnEnable on its components, so the mini-game starts again with reset object state.
	/// </summary>
	public void RestartInteraction() {
		if(DebugUI.Instance.Assert(state == GameFlowState.Interaction, "GameFlowManager.RestartInteraction: In state " + state + ". Should be in Interaction.") == false) {
			return;
		}

        SelfCareMiniGame game = (SelfCareMiniGame)currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));

        currentInteraction.SetActive(false);
        SelfCareObjectState objectState = GameState.Instance.FindSelfCareObjectState(((string)game.definitionID).GetHashCode());
        objectState.OnRestartMiniGame();
        currentInteraction.SetActive(true);

        state = GameFlowState.Interaction;
        roomState = RoomState.Undefined;
        interactionState = InteractionState.Base;
    }

	/// <summary>
	/// Returns to the room's Base sub-state, restores the input that StartInteraction locked,
	/// deactivates and forgets the interaction canvas, then shows the first general tutorial if one
	/// waits.
	/// </summary>
	public void CloseInteraction() {
		if(DebugUI.Instance.Assert(state == GameFlowState.Interaction, "GameFlowManager.CloseInteraction: In state " + state + ". Should be in Interaction.") == false) {
			return;
		}

        moodBarButton.raycastTarget = true;

        topLevelUserInterfaceCanvas.SetActive(true);
        menuButton.interactable = true;

        // State is set before StartTutorial below, which reads state to decide that the tutorial
        // belongs to the room.
        state = GameFlowState.Room;
        interactionState = InteractionState.Undefined;
        roomState = RoomState.Base;

        mainCanvas.SetActive(true);

        mainCanvas.GetComponent<CanvasGroup>().interactable = true;
        MoodManager.Instance.UpdatePose();

        currentInteraction.SetActive(false);
        // From here on, methods that search currentInteraction without a null check must not run
        // until a new interaction starts.
        currentInteraction = null;

		if(tutorialQueue.Count > 0) {
			// StartTutorial is called directly, without the done-list and condition checks in
			// TryStartTutorial; post-interaction tutorials are instead left for Update to start.
			StartTutorial(tutorialQueue[0]);
			tutorialQueue.RemoveAt(0);
		}
    }

	public void StartMainOrInteractionMenu() {
		// Menu and Transition fall through to default, so the back key has no effect in them.
		switch(state) {
			case GameFlowState.Room:
				StartMainMenu();
				break;
			case GameFlowState.Interaction:
				StartInteractionMenu();
				break;
			default:
				break;
		}
	}

	public void ClearCurrentInteraction() {
		OnCloseInteraction = null;
	}

	public void CloseCurrentInteraction() {
		if(OnCloseInteraction != null) {
			OnCloseInteraction();
		}
	}

	// Menu

	public void StartMainMenu() {
		// Opens the main menu over the room and fades the menu button to alpha 0 over the main
		// menu's FADE_TIME.
		if(DebugUI.Instance.Assert(state == GameFlowState.Room, "GameFlowManager.StartMainMenu: In state " + state + ". Should be in Normal.") == false) {
			return;
		}

        moodBarButton.raycastTarget = false;

        menuBackgroundCanvas.SetActive(true);
        mainMenuCanvas.SetActive(true);

        menuButton.interactable = false;
        StartCoroutine(SelfCareUtil.FadeCanvas(menuButton, menuButton.alpha, 0.0f, mainMenuCanvas.GetComponentInChildren<MainMenu>().FADE_TIME));

        state = GameFlowState.Menu;
        roomState = RoomState.Undefined;
        menuState = MenuState.Base;
    }

	/// <summary>
	/// Guarded close for callers that may run when the menu is not at its Base page; it does
	/// nothing instead of failing an assertion.
	/// </summary>
	public void TryCloseMainMenu() {
		if(state == GameFlowState.Menu && menuState == MenuState.Base)
			CloseMainMenu();
	}

	public void PreCloseMainMenu() {
		// Fades the menu button back to alpha 1 over the same FADE_TIME used to hide it.
		StartCoroutine(SelfCareUtil.FadeCanvas(menuButton, menuButton.alpha, 1.0f, mainMenuCanvas.GetComponentInChildren<MainMenu>().FADE_TIME));
	}

	public void CloseMainMenu() {
		menuButton.interactable = true;
		moodBarButton.raycastTarget = true;
		// Input is restored first, then the overload returns the flow to the room.
		CloseMainMenu(GameFlowState.Room);
    }

	/// <summary>
	/// menuState is reset only when the flow goes back to Room. With nextState Menu, as
	/// PostStartMainMenuPage passes, menuState stays Base until the caller records the new page.
	/// </summary>
	public void CloseMainMenu(GameFlowState nextState) {
		if(DebugUI.Instance.Assert(state == GameFlowState.Menu, "GameFlowManager.CloseMainMenu: In state " + state + ". Should be in Menu.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(menuState == MenuState.Base, "GameFlowManager.CloseMainMenu: In menu state " + menuState + ". Should be in Base.") == false) {
			return;
		}

        mainMenuCanvas.SetActive(false);

        state = nextState;
        if(state == GameFlowState.Room) {
            roomState = RoomState.Base;
            menuState = MenuState.Undefined;
        }
    }

    // Interaction Menu

    public void StartInteractionMenu() {
	    // Opens the in-interaction menu unless the mini-game refuses. For the plant breathing
	    // game, a pending interaction or mid-interaction tutorial takes the place of the menu.
	    if(DebugUI.Instance.Assert(state == GameFlowState.Interaction, "GameFlowManager.StartInteractionMenu: In state " + state + ". Should be in Interaction.") == false) {
		    return;
        }

        SelfCareMiniGame game = (SelfCareMiniGame)currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));

        // The mini-game can veto the menu; the request is dropped with only a warning.
        if (game.CanStartMenu() == false) {
            Debug.LogWarning("GameFlowManager.StartInteractionMenu: SelfCareMiniGame in invalid state, ignoring action.");
            return;
        }

        // The cast yields null when no PlantBreatheGame is found. When one is found, opening the
        // menu counts as mid-interaction, so a queued mid-interaction tutorial becomes eligible,
        // and if a tutorial was dequeued the menu does not open.
        PlantBreatheGame plantGame = (PlantBreatheGame)currentInteraction.GetComponentInChildren(typeof(PlantBreatheGame));
        if (plantGame != null) {
            game._midInteraction = true;
            if (TryStartInteractionTutorials()) {
                return;
            }
        }

        // The mini-game stays paused until CloseInteractionMenu, and then resumes only if
        // PreCloseInteractionMenu asked for it.
        game._pauseMiniGame = true;

        menuBackgroundCanvas.SetActive(true);
        interactionMenuCanvas.SetActive(true);

        menuButton.interactable = false;
        // The fade time is taken from the main menu's MainMenu component even for the interaction
        // menu.
        StartCoroutine(SelfCareUtil.FadeCanvas(menuButton, menuButton.alpha, 0.0f, mainMenuCanvas.GetComponentInChildren<MainMenu>().FADE_TIME));

        // The top-level state remains Interaction; only the sub-state moves to Menu.
        state = GameFlowState.Interaction;
        interactionState = InteractionState.Menu;
    }

    public void TryCloseInteractionMenu() {
	    if(state == GameFlowState.Interaction && interactionState == InteractionState.Menu)
		    CloseInteractionMenu();
    }
    
    public void PreCloseInteractionMenu(bool unpauseInteraction) {
        // Stored for CloseInteractionMenu, which reads it to decide whether to unpause the
        // mini-game.
        unpauseInteractionOnMenuClose = unpauseInteraction;
        StartCoroutine(SelfCareUtil.FadeCanvas(menuButton, menuButton.alpha, 1.0f, mainMenuCanvas.GetComponentInChildren<MainMenu>().FADE_TIME));
    }

    /// <summary>
    /// Hides the interaction menu and returns the interaction to Base, unpausing the mini-game only
    /// when the last PreCloseInteractionMenu call passed true.
    /// </summary>
    public void CloseInteractionMenu() {
        InteractionState nextState = InteractionState.Base;

        if(DebugUI.Instance.Assert(state == GameFlowState.Interaction, "GameFlowManager.CloseInteractionMenu: In state " + state + ". Should be in Interaction.") == false) {
            return;
        }

		if(DebugUI.Instance.Assert(interactionState == InteractionState.Menu, "GameFlowManager.CloseInteractionMenu: In interaction state " + menuState + ". Should be in Menu.") == false) {
			return;
		}

        if (unpauseInteractionOnMenuClose) {
            SelfCareMiniGame game = currentInteraction.GetComponentInChildren<SelfCareMiniGame>();
            game._pauseMiniGame = false;
        }

        interactionMenuCanvas.SetActive(false);

        menuButton.interactable = true;

        interactionState = nextState;
    }

	// Tutorial

	void TryStartTutorial(Tutorial tutorial) {
		// Filters a tutorial before showing it: it is skipped when already done, unless playAlways
		// is set, or when its conditions fail against the current mini-game.
		if(DebugUI.Instance.Assert(state == GameFlowState.Room || state == GameFlowState.Interaction, "GameFlowManager.TryStartTutorial: In state " + state + ". Should be in Room or Interaction.") == false) {
			return;
		}

		if(tutorial.playAlways == false && TutorialUtil.ContainsMatchingTutorial(GameState.Instance.tutorialState.tutorialsDone, tutorial)) {
			return;
		}

		// In the room there is no current interaction, so the conditions are checked with a null
		// game.
		SelfCareMiniGame game = null;
		if(currentInteraction != null) {
			game = (SelfCareMiniGame)currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));
		}

		if(TutorialUtil.CheckConditions(tutorial, game) == false) {
			return;
		}

		StartTutorial(tutorial);
	}

	/// <summary>
	/// Shows a tutorial without checking the done list. The tutorial is marked done when it starts,
	/// not when it closes, so closing it early still counts as seen.
	/// </summary>
	void StartTutorial(Tutorial tutorial) {
		if(DebugUI.Instance.Assert(state == GameFlowState.Room || state == GameFlowState.Interaction, "GameFlowManager.StartTutorial: In state " + state + ". Should be in Room or Interaction.") == false) {
			return;
		}

		// A tutorial with no texts is ignored, and the state stays unchanged.
		if(tutorial.tutorialTexts.Count == 0) {
			return;
		}

		moodBarButton.raycastTarget = false;

		if(state == GameFlowState.Interaction) {
			SelfCareMiniGame game = (SelfCareMiniGame)currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));
			// The mini-game stays paused until CloseTutorial unpauses it.
			game._pauseMiniGame = true;
		}

		GameState.Instance.tutorialState.AddToDoneList(tutorial.tutorialID);

		// Share button handling: a shareable tutorial shows the button with its own title; a
		// non-shareable one hides a visible button and sets the flag so the controller can restore
		// it when the tutorial finishes. If the button is hidden and the tutorial is not
		// shareable, nothing changes and the flag stays false.
		showShareAfterTutorialFinish = false;

		if(tutorial.shareable) {
			ImageShareController.Instance.ShowButton(tutorial.shareTitle, tutorial.shareDescription, tutorial.shareType);
		} else if(ImageShareController.Instance.isShown) {
			ImageShareController.Instance.HideButton();
			showShareAfterTutorialFinish = true;
		}

		TutorialController controller = tutorialCanvas.GetComponent<TutorialController>();
		controller.isShareable = tutorial.shareable;
		controller.showShareAfterTutorialFinishes = showShareAfterTutorialFinish;
		controller.SetTutorialText(tutorial.tutorialTexts);
		tutorialCanvas.SetActive(true);

		// Only Room and Interaction have a Tutorial sub-state; the assertion above keeps other
		// states out.
		switch(state) {
			case GameFlowState.Room:
				roomState = RoomState.Tutorial;
				break;
			case GameFlowState.Interaction:
				interactionState = InteractionState.Tutorial;
				break;
		}
	}

	/// <summary>
	/// Public entry that drops tutorials already done, unless playAlways is set, and tutorials with
	/// no text before queueing.
	/// </summary>
	public void TryQueueTutorial(Tutorial tutorial) {
		if(tutorial.playAlways == false && TutorialUtil.ContainsMatchingTutorial(GameState.Instance.tutorialState.tutorialsDone, tutorial)) {
			return;
		}

		if(tutorial.tutorialTexts.Count == 0) {
			return;
		}

		QueueTutorial(tutorial);
	}

	/// <summary>
	/// When a tutorial is already on screen, the new texts are appended to that popup so they play
	/// in the same sequence; this path does not add the tutorial to the done list. Otherwise the
	/// tutorial joins tutorialQueue once and waits for a Base frame.
	/// </summary>
	void QueueTutorial(Tutorial tutorial) {
		if((state == GameFlowState.Room && roomState == RoomState.Tutorial) || (state == GameFlowState.Interaction && interactionState == InteractionState.Tutorial)) {
			TutorialController controller = tutorialCanvas.GetComponent<TutorialController>();
			controller.QueueTutorialText(tutorial.tutorialTexts);

		} else if(TutorialUtil.ContainsMatchingTutorial(tutorialQueue, tutorial) == false) {
			tutorialQueue.Add(tutorial);
		}
	}

	/// <summary>
	/// Same filter as TryQueueTutorial, but it also remembers which object the story belongs to so
	/// FinishStory can complete it.
	/// </summary>
	public void TryQueueStory(GameObject selfCareObject, Tutorial tutorial) {
		if(tutorial.playAlways == false && TutorialUtil.ContainsMatchingTutorial(GameState.Instance.tutorialState.tutorialsDone, tutorial)) {
			return;
		}

		if(tutorial.tutorialTexts.Count == 0) {
			return;
		}

		storyObject = selfCareObject;

		QueueTutorial(tutorial);
	}

	public void FinishStory() {
		// Finds the object's self-care state through the hash of its definition ID and finishes it
		// with false as the second argument.
		SelfCareObjectController controller = storyObject.GetComponent(typeof(SelfCareObjectController)) as SelfCareObjectController;
		string definitionID = controller.definitionID;
		SelfCareObjectState objectState = GameState.Instance.FindSelfCareObjectState(((string)definitionID).GetHashCode());
		objectState.FinishSelfCare(storyObject, false);

		storyObject = null;
	}

	/// <summary>
	/// Pops and returns the texts of the next general tutorial, marking it done, or returns null
	/// when the queue is empty. The done-list and condition checks of TryStartTutorial are skipped
	/// here.
	/// </summary>
	public List<TutorialText> StepNextTutorial() {
		if(tutorialQueue.Count == 0) {
			return null;
		}

		Tutorial tutorial = tutorialQueue[0];
		tutorialQueue.RemoveAt(0);

		GameState.Instance.tutorialState.AddToDoneList(tutorial.tutorialID);

		return tutorial.tutorialTexts;
	}

	public void CloseTutorial() {
		// Accepted only while a tutorial is the active sub-state of the current mode.
		if(DebugUI.Instance.Assert((state == GameFlowState.Room && roomState == RoomState.Tutorial) || (state == GameFlowState.Interaction && interactionState == InteractionState.Tutorial), "GameFlowManager.CloseTutorial: In state " + state + "(" + roomState + ") (" + interactionState + "). Should be in Room or Interaction.") == false) {
			return;
		}

		tutorialCanvas.SetActive(false);

		if(state == GameFlowState.Interaction) {
			SelfCareMiniGame game = (SelfCareMiniGame)currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));

			// The top-level UI is shown again unless the mini-game keeps it hidden.
			if (game.hideTopLevelUserInterface == false) {
				topLevelUserInterfaceCanvas.SetActive(true);
			}

			SelfCareMiniGame interaction = (SelfCareMiniGame)currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));
			interaction._pauseMiniGame = false;
		} else {
			// In the room, the mood bar button regains input that StartTutorial removed.
			moodBarButton.raycastTarget = true;
		}

		switch(state) {
			case GameFlowState.Room:
				roomState = RoomState.Base;
				break;
			case GameFlowState.Interaction:
				interactionState = InteractionState.Base;
				break;
		}
	}

	// Found thing

	public void StartFoundSpecificThing(GameObject selfCareObject, string specificThingId, bool allowDuplicate, bool suppressPopup, bool flip) {
		// Unless duplicates are allowed, the thing is granted only when no unique instance of that
		// ID exists yet.
		if(allowDuplicate || AltarStateUtil.FindUniqueThing(specificThingId) == null)
			StartFoundThing(selfCareObject, specificThingId, suppressPopup, flip);
	}

	/// <summary>
	/// Returns false when no thing could be found.
	/// </summary>
	public bool StartFoundRandomThing(GameObject selfCareObject) {
		// Grants a random thing with the popup shown.
		return StartFoundThing(selfCareObject);
	}

	/// <summary>
	/// Adds a thing to the altar state first and shows the popup after. With suppressPopup the
	/// thing is still added and flipped but state and UI stay unchanged. An empty specificThingId
	/// is passed through to InstantiateThing, and a null result means nothing was added and false
	/// is returned.
	/// </summary>
	bool StartFoundThing(GameObject selfCareObject, String specificThingId = "", bool suppressPopup = false, bool flip = false) {
		if(DebugUI.Instance.Assert(state == GameFlowState.Room || state == GameFlowState.Interaction, "GameFlowManager.StartFound: In state " + state + ". Should be in Room or Interaction.") == false) {
			return false;
		}

		AltarState altarState = GameState.Instance.state.altarState;
		AltarState.AltarThing thing = altarState.InstantiateThing(selfCareObject, specificThingId);
		if(thing == null) {
			return false;
		}

		if(flip) {
			// flip inverts the stored flag rather than setting it, so flipping twice returns it to
			// where it started.
			thing.isFlipped = !thing.isFlipped;
		}

		if(suppressPopup) {
			return true;
		}

		// The definition is found through the hash of the thing's definition ID, the same keying
		// used for other definitions.
		AltarThingDefinition thingDefinition = AltarGameDefinitionUtil.FindThingDefinition(((string)thing.definitionID).GetHashCode());

		moodBarButton.raycastTarget = false;

		FoundThingController controller = foundThingCanvas.GetComponent<FoundThingController>();
		controller.SetFoundThing(thingDefinition);
		foundThingCanvas.SetActive(true);

		switch(state) {
			case GameFlowState.Room:
				roomState = RoomState.FoundThing;
				break;
			case GameFlowState.Interaction:
				interactionState = InteractionState.FoundThing;
				break;
		}
		return true;
	}

	public void TryCloseFoundThing() {
		if((state == GameFlowState.Room && roomState == RoomState.FoundThing) || (state == GameFlowState.Interaction && interactionState == InteractionState.FoundThing))
			CloseFoundThing();
	}

	public void PreCloseFoundThing() {
		// Runs before the found-thing popup closes. In the room the mood pose is refreshed; in an
		// interaction a mini-game flagged _shouldRestart is restarted by toggling its canvas
		// around OnRestartMiniGame.
		switch(state) {
			case GameFlowState.Room: {
				MoodManager.Instance.UpdatePose();
				break;
			}
			case GameFlowState.Interaction: {
				if(currentInteraction != null) {
					SelfCareMiniGame game = (SelfCareMiniGame)currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));
					bool restart = game._shouldRestart;

					if(restart) {
						currentInteraction.SetActive(false);

						SelfCareObjectState objectState = GameState.Instance.FindSelfCareObjectState(((string)game.definitionID).GetHashCode());
						objectState.OnRestartMiniGame();

						currentInteraction.SetActive(true);
					}
				}
				break;
			}
		}
	}

	public void CloseFoundThing() {
		// Only a visible found-thing popup of the current mode can be closed.
		if(DebugUI.Instance.Assert((state == GameFlowState.Room && roomState == RoomState.FoundThing) || (state == GameFlowState.Interaction && interactionState == InteractionState.FoundThing), "GameFlowManager.CloseFoundThing: In state " + state + "(" + roomState + ") (" + interactionState + "). Should be in Room or Interaction.") == false) {
			return;
		}

		foundThingCanvas.SetActive(false);

		switch(state) {
			case GameFlowState.Room: {
				moodBarButton.raycastTarget = true;
				roomState = RoomState.Base;
				break;
			}
			case GameFlowState.Interaction: {
				// The sub-state returns to Base before CloseInteraction runs, and CloseInteraction
				// then moves it to Undefined when the mini-game asks to exit.
				interactionState = InteractionState.Base;
				SelfCareMiniGame game = (SelfCareMiniGame)currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));
				if(game._shouldExit) {
					CloseInteraction();
				}
				break;
			}
		}
	}

	// Voice

	public void StartVoice(String text) {
		// Shows a voice line in Room, Interaction or Menu, or, when text is empty, ends the
		// current interaction instead of opening a popup.
		if(DebugUI.Instance.Assert(state == GameFlowState.Room || state == GameFlowState.Interaction || state == GameFlowState.Menu, "GameFlowManager.StartVoice: In state " + state + ". Should be in Room or Interaction or Menu.") == false) {
			return;
		}

		// A room tutorial keeps the screen; the line waits in the voice queue until it closes.
		if(state == GameFlowState.Room && roomState == RoomState.Tutorial) {
			voiceQueue.Add(text);
			return;
		}

		menuBackgroundCanvas.SetActive(true);

		menuButton.interactable = false;

		// From the main menu, the menu fades and PostStartVoice then closes it and moves the flow
		// to Room.
		if(state == GameFlowState.Menu) {
			mainMenuCanvas.GetComponentInChildren<MainMenu>().FadeMainMenu();
		}

		moodBarButton.raycastTarget = false;

		// With empty text no popup opens: an interaction restarts when the mini-game is flagged
		// _shouldRestart and closes otherwise. In Room or Menu only the background, menu button
		// and mood bar changes made above take effect.
		if(text == string.Empty) {
			if(state == GameFlowState.Interaction) {
				SelfCareMiniGame game = (SelfCareMiniGame)currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));
				if(game._shouldRestart) {
					RestartInteraction();
				} else {
					CloseInteraction();
				}
			}
			return;
		}

		VoiceController controller = voiceCanvas.GetComponent<VoiceController>();
		controller.SetVoice(text);
		voiceCanvas.SetActive(true);

		// In Menu no sub-state is set here; PostStartVoice records Room with Voice.
		switch(state) {
			case GameFlowState.Room:
				roomState = RoomState.Voice;
				break;
			case GameFlowState.Interaction:
				interactionState = InteractionState.Voice;
				break;
		}
	}

	/// <summary>
	/// CloseMainMenu leaves the flow at Room with Base, and the lines below then overwrite the
	/// sub-state with Voice so the voice popup owns the screen.
	/// </summary>
	public void PostStartVoice() {
		if(state == GameFlowState.Menu && menuState == MenuState.Base) {
			PreCloseMainMenu();
			CloseMainMenu();

			state = GameFlowState.Room;
			roomState = RoomState.Voice;
		}
	}

	public void TryCloseVoice() {
		// Guarded close that does nothing when no voice popup is active in the current mode.
		if((state == GameFlowState.Room && roomState == RoomState.Voice) || (state == GameFlowState.Interaction && interactionState == InteractionState.Voice))
			CloseVoice();
	}

	public void PreCloseVoice() {
		// Same pre-close handling as PreCloseFoundThing: refresh the pose in the room, or restart
		// a mini-game flagged _shouldRestart.
		switch(state) {
			case GameFlowState.Room: {
				MoodManager.Instance.UpdatePose();
				break;
			}
			case GameFlowState.Interaction: {
				if(currentInteraction != null) {
					SelfCareMiniGame game = (SelfCareMiniGame)currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));
					bool restart = game._shouldRestart;

					if(restart) {
						currentInteraction.SetActive(false);

						SelfCareObjectState objectState = GameState.Instance.FindSelfCareObjectState(((string)game.definitionID).GetHashCode());
						objectState.OnRestartMiniGame();

						currentInteraction.SetActive(true);
					}
				}
				break;
			}
		}
	}

	public void CloseVoice() {
		// Closes the voice popup, restores the menu button and returns the mode to Base; an
		// interaction whose mini-game is flagged _shouldExit is closed right after.
		if(DebugUI.Instance.Assert((state == GameFlowState.Room && roomState == RoomState.Voice) || (state == GameFlowState.Interaction && interactionState == InteractionState.Voice), "GameFlowManager.CloseVoice: In state " + state + "(" + roomState + ") (" + interactionState + "). Should be in Room or Interaction.") == false) {
			return;
		}

		voiceCanvas.SetActive(false);

		menuButton.interactable = true;

		switch(state) {
			case GameFlowState.Room: {
				moodBarButton.raycastTarget = true;
				roomState = RoomState.Base;
				break;
			}
			case GameFlowState.Interaction: {
				interactionState = InteractionState.Base;
				SelfCareMiniGame game = (SelfCareMiniGame)currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));

				if(game._shouldExit) {
					CloseInteraction();
				}
				break;
			}
		}
	}

	// Main menu pages

	public void StartMainMenuPage(GameObject canvas) {
		// Swaps the menu background for the page's own canvas and disables the menu button until
		// the page closes.
		menuBackgroundCanvas.SetActive(false);

		canvas.SetActive(true);

		menuButton.interactable = false;
	}

	/// <summary>
	/// Coming from the main menu's Base page, it closes that menu while staying in Menu, then
	/// records the page so the page's PreClose and Close assertions pass.
	/// </summary>
	public void PostStartMainMenuPage(MenuState ms) {
		if(state == GameFlowState.Menu && menuState == MenuState.Base) {
			PreCloseMainMenu();
			CloseMainMenu(GameFlowState.Menu);
		}

		topLevelUserInterfaceCanvas.SetActive(false);
		state = GameFlowState.Menu;
		menuState = ms;
	}

	public void PreCloseMainMenuPage(MenuState ms) {
		if(DebugUI.Instance.Assert(state == GameFlowState.Menu, "GameManager.PreCloseMainMenuPage(" + ms + "): In state " + state + ". Should be in Menu.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(menuState == ms, "GameManager.PreCloseMainMenuPage(" + ms + "): In menu state " + menuState + ". Should be in " + ms + ".") == false) {
			return;
		}

		// Restores the top-level UI that PostStartMainMenuPage hid, and refreshes the mood pose
		// before the page closes.
		topLevelUserInterfaceCanvas.SetActive(true);
		MoodManager.Instance.UpdatePose();
	}

	public void CloseMainMenuPage(GameObject canvas, MenuState ms) {
		if(DebugUI.Instance.Assert(state == GameFlowState.Menu, "GameManager.CloseMainMenuPage(" + ms + "): In state " + state + ". Should be in Menu.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(menuState == ms, "GameManager.CloseMainMenuPage(" + canvas + "): In menu state " + menuState + ". Should be in " + ms + ".") == false) {
			return;
		}

		// Closing any page returns the flow to the room, not to the main menu it was opened from.
		menuButton.interactable = true;
		canvas.SetActive(false);

		state = GameFlowState.Room;
		roomState = RoomState.Base;
		menuState = MenuState.Undefined;
	}

	// Main menu social media

	public void OnSocialMediaButtonClick(string url) {
		// Hands the link to the platform through Application.OpenURL.
		Application.OpenURL(url);
	}

	// Skin Options

	public void StartSkinOptions() {
		// Each page below wraps the four generic page methods with its own canvas and MenuState
		// value.
		StartMainMenuPage(skinOptionsCanvas);
	}

	public void PostStartSkinOptions() {
		PostStartMainMenuPage(MenuState.SkinOptions);
	}

	public void PreCloseSkinOptions() {
		PreCloseMainMenuPage(MenuState.SkinOptions);
	}

	public void CloseSkinOptions() {
		CloseMainMenuPage(skinOptionsCanvas, MenuState.SkinOptions);
	}

	// Other Options

	public void StartOtherOptions() {
		StartMainMenuPage(otherOptionsCanvas);
	}

	public void PostStartOtherOptions() {
		PostStartMainMenuPage(MenuState.OtherOptions);
	}

	public void PreCloseOtherOptions() {
		PreCloseMainMenuPage(MenuState.OtherOptions);
	}

	public void CloseOtherOptions() {
		CloseMainMenuPage(otherOptionsCanvas, MenuState.OtherOptions);
	}

	// Privacy Options

	public void StartPrivacyOptions() {
		// This canvas is the one Awake built from privacyOptionsPrefab.
		StartMainMenuPage(privacyOptionsCanvas);
	}

	public void PostStartPrivacyOptions() {
		PostStartMainMenuPage(MenuState.PrivacyOptions);
	}

	public void PreClosePrivacyOptions() {
		PreCloseMainMenuPage(MenuState.PrivacyOptions);
	}

	public void ClosePrivacyOptions() {
		CloseMainMenuPage(privacyOptionsCanvas, MenuState.PrivacyOptions);
	}

	// Credits

	public void StartCredits() {
		StartMainMenuPage(creditsCanvas);
	}

	public void PostStartCredits() {
		PostStartMainMenuPage(MenuState.Credits);
	}

	public void PreCloseCredits() {
		PreCloseMainMenuPage(MenuState.Credits);
	}

	public void CloseCredits() {
		CloseMainMenuPage(creditsCanvas, MenuState.Credits);
	}

	// Room Options

	public void StartRoomOptions() {
		StartMainMenuPage(roomOptionsCanvas);
	}

	public void PostStartRoomOptions() {
		PostStartMainMenuPage(MenuState.RoomOptions);
	}

	public void PreCloseRoomOptions() {
		PreCloseMainMenuPage(MenuState.RoomOptions);
	}

	public void CloseRoomOptions() {
		CloseMainMenuPage(roomOptionsCanvas, MenuState.RoomOptions);
	}

	public void StartDuvetCustomizationOptions() {
		// These four entries open the same customization page, differing only in item type and
		// title text.
		StartRoomCustomizationOptions(CustomizationItemType.BedroomDuvet, "Duvet");
	}

	public void StartRugCustomizationOptions() {
		StartRoomCustomizationOptions(CustomizationItemType.BedroomRug, "Rug");
	}

	public void StartWallsCustomizationOptions() {
		StartRoomCustomizationOptions(CustomizationItemType.BedroomWalls, "Walls");
	}

	public void StartFootwareCustomizationOptions() {
		StartRoomCustomizationOptions(CustomizationItemType.BedroomFootware, "Footwear");
	}

	/// <summary>
	/// Shows the room options background in place of the menu background, and points the shared
	/// customization menu at the chosen item type and title before activating it.
	/// </summary>
	public void StartRoomCustomizationOptions(CustomizationItemType customizationItemType, String title) {
		roomOptionsBackgroundCanvas.SetActive(true);
		menuBackgroundCanvas.SetActive(false);

		RoomCustomizationOptionsMenu menu = roomCustomizationOptionsCanvas.GetComponentInChildren<RoomCustomizationOptionsMenu>();
		menu.customizationItemType = customizationItemType;
		menu.title.text = title;

		roomCustomizationOptionsCanvas.SetActive(true);

		menuButton.interactable = false;
	}

	/// <summary>
	/// Coming from the room options page, it closes that page, which leaves the flow at Room with
	/// Base, then overwrites state to show that the customization page is open at its Base overlay.
	/// </summary>
	public void PostStartRoomCustomizationOptions() {
		if(state == GameFlowState.Menu && menuState == MenuState.RoomOptions) {
			PreCloseRoomOptions();
			CloseRoomOptions();
		}

		topLevelUserInterfaceCanvas.SetActive(false);
		state = GameFlowState.Menu;
		menuState = MenuState.RoomCustomizationOptions;
		roomCustomizationOptionsState = RoomCustomizationOptionsState.Base;
	}

	public void PreCloseRoomCustomizationOptions() {
		if(DebugUI.Instance.Assert(state == GameFlowState.Menu, "GameManager.PreCloseRoomCustomizationOptions: In state " + state + ". Should be in Menu.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(menuState == MenuState.RoomCustomizationOptions, "GameManager.PreCloseRoomCustomizationOptions: In menu state " + menuState + ". Should be in RoomCustomizationOptions.") == false) {
			return;
		}

		// The room options background shown by StartRoomCustomizationOptions is hidden here,
		// before Close hides the page itself.
		roomOptionsBackgroundCanvas.SetActive(false);
		topLevelUserInterfaceCanvas.SetActive(true);
		MoodManager.Instance.UpdatePose();
	}

	public void CloseRoomCustomizationOptions() {
		if(DebugUI.Instance.Assert(state == GameFlowState.Menu, "GameManager.PreCloseRoomCustomizationOptions: In state " + state + ". Should be in Menu.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(menuState == MenuState.RoomCustomizationOptions, "GameManager.PreCloseRoomCustomizationOptions: In menu state " + menuState + ". Should be in RoomCustomizationOptions.") == false) {
			return;
		}

		menuButton.interactable = true;
		roomCustomizationOptionsCanvas.SetActive(false);

		state = GameFlowState.Room;
		roomState = RoomState.Base;
		menuState = MenuState.Undefined;
		// The overlay sub-state is reset too, so a later StartPurchaseMessage does not see a stale
		// room Base or Info.
		roomCustomizationOptionsState = RoomCustomizationOptionsState.Undefined;
	}

	// Customization info

	public void StartRoomCustomizationInfo(string purchasableID, bool purchased) {
		// The info overlay opens only from the customization page's Base overlay, so an info panel
		// never opens over another info panel or a purchase message.
		if(DebugUI.Instance.Assert(state == GameFlowState.Menu && menuState == MenuState.RoomCustomizationOptions && roomCustomizationOptionsState == RoomCustomizationOptionsState.Base, "GameFlowManager.StartRoomCustomizationInfo: In state " + state + " (" + menuState + ", " + roomCustomizationOptionsState + "). Should be in Menu (RoomCustomizationOptions, Base).") == false) {
			return;
		}

		RoomCustomizationInfoMenu customizationInfo = roomCustomizationInfoCanvas.GetComponent<RoomCustomizationInfoMenu>();
		customizationInfo.SetCustomization(purchasableID, purchased);

		roomCustomizationInfoCanvas.SetActive(true);

		roomCustomizationOptionsState = RoomCustomizationOptionsState.Info;
	}

	public void TryCloseRoomCustomizationInfo() {
		// Guarded close that returns quietly unless the info overlay is open.
		if(state != GameFlowState.Menu || menuState != MenuState.RoomCustomizationOptions || roomCustomizationOptionsState != RoomCustomizationOptionsState.Info) {
			return;
		}

		CloseRoomCustomizationInfo();
	}

	public void CloseRoomCustomizationInfo() {
		if(DebugUI.Instance.Assert(state == GameFlowState.Menu && menuState == MenuState.RoomCustomizationOptions && roomCustomizationOptionsState == RoomCustomizationOptionsState.Info, "GameFlowManager.CloseRoomCustomizationInfo: In state " + state + " (" + menuState + ", " + roomCustomizationOptionsState + "). Should be in Menu (RoomCustomizationOptions, Info).") == false) {
			return;
		}

		roomCustomizationInfoCanvas.SetActive(false);

		roomCustomizationOptionsState = RoomCustomizationOptionsState.Base;
	}

	// Room progression feedback

	public void QueueProgressionFeedback(ProgressionState.ProgressionItemState itemState) {
		// Queued items are processed by UpdateRoomProgressionFeedback on the next Update in the
		// room's Base sub-state.
		progressionFeedbackQueue.Add(itemState);
	}

	public void TryCancelProgressionFeedback(ProgressionState.ProgressionItemState itemState) {
		// List.Remove drops the first equal entry and does nothing when the item is absent.
		progressionFeedbackQueue.Remove(itemState);
	}

	public void ClearProgressionFeedbackQueue() {
		progressionFeedbackQueue.Clear();
	}

	// Toggle Options

	public void StartToggleOptions(OptionsItemType optionsType, string title, List<string> items, string currentItem) {
		// Configures the shared toggle menu: its item list is replaced with a copy of items, and
		// currentItem marks the selected entry.
		menuBackgroundCanvas.SetActive(false);

		ToggleOptionsMenu menu = toggleOptionsCanvas.GetComponentInChildren<ToggleOptionsMenu>();

		menu.type = optionsType;
		menu.title.text = title;

		menu.toggleItems.Clear();
		menu.toggleItems.AddRange(items);

		menu.currentToggleItem = currentItem;

		toggleOptionsCanvas.SetActive(true);

		menuButton.interactable = false;
	}

	/// <summary>
	/// Closes the interaction menu without unpausing, then records the toggle page as a sub-page of
	/// Menu so the mini-game stays paused.
	/// </summary>
	public void PostStartToggleOptions() {
		if(state == GameFlowState.Interaction && interactionState == InteractionState.Menu) {
			PreCloseInteractionMenu(false);
			CloseInteractionMenu();
		}

		topLevelUserInterfaceCanvas.SetActive(false);

		state = GameFlowState.Interaction;
		interactionState = InteractionState.Menu;
		interactionMenuState = InteractionMenuState.ToggleOptions;
	}

	public void PreCloseToggleOptions() {
		if(DebugUI.Instance.Assert(state == GameFlowState.Interaction, "GameManager.PreCloseToggleOptions: In state " + state + ". Should be in Interaction.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(interactionState == InteractionState.Menu, "GameManager.PreCloseToggleOptions: In interaction state " + interactionState + ". Should be in Menu.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(interactionMenuState == InteractionMenuState.ToggleOptions, "GameManager.PreCloseToggleOptions: In interaction menu state " + interactionMenuState + ". Should be in Toggle Options.") == false) {
			return;
		}

        // After the three assertions, the top-level UI returns unless hidden by the mini-game, the
        // mini-game unpauses and restarts by toggling its canvas around OnRestartMiniGame.
        SelfCareMiniGame game = currentInteraction.GetComponentInChildren<SelfCareMiniGame>();

        if (game.hideTopLevelUserInterface == false) {
            topLevelUserInterfaceCanvas.SetActive(true);
        }

		game._pauseMiniGame = false;
        SelfCareObjectState objectState = GameState.Instance.FindSelfCareObjectState(((string)game.definitionID).GetHashCode());

        currentInteraction.SetActive(false);
        objectState.OnRestartMiniGame();
        currentInteraction.SetActive(true);
	}

	public void CloseToggleOptions() {
		if(DebugUI.Instance.Assert(state == GameFlowState.Interaction, "GameManager.CloseToggleOptions: In state " + state + ". Should be in Interaction.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(interactionState == InteractionState.Menu, "GameManager.CloseToggleOptions: In interaction state " + interactionState + ". Should be in Menu.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(interactionMenuState == InteractionMenuState.ToggleOptions, "GameManager.CloseToggleOptions: In interaction menu state " + interactionMenuState + ". Should be in Toggle Options.") == false) {
			return;
		}

		menuButton.interactable = true;

		toggleOptionsCanvas.SetActive(false);

		// Returns the interaction to Base and clears the menu sub-page.
		state = GameFlowState.Interaction;
		interactionState = InteractionState.Base;
		interactionMenuState = InteractionMenuState.Undefined;
	}

	// Nested menus

	public void StartNestedMenu(GameObject menu) {
		// Fades the nested menu in over 0.33 seconds and removes the menu button's GameObject
		// entirely, not just its input. Only interactionState changes; state is left as it is.
		menuBackgroundCanvas.SetActive(false);
		menu.SetActive(true);

		CanvasGroup canvasGroup = menu.GetComponent<CanvasGroup>();
        StartCoroutine(SelfCareUtil.FadeCanvas(canvasGroup, canvasGroup.alpha, 1f, 0.33f));

		interactionState = InteractionState.Nested;
        menuButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// CloseInteractionMenu unpauses the mini-game because true is passed, and the lines below
	/// pause it again for the nested menu.
	/// </summary>
	public void PostStartNestedMenu() {
		if(state == GameFlowState.Interaction && interactionState == InteractionState.Menu) {
			PreCloseInteractionMenu(true);
			CloseInteractionMenu();
		}

		nestedMenuIsDisplayed = true;

        topLevelUserInterfaceCanvas.SetActive(false);

		SelfCareMiniGame game = currentInteraction.GetComponentInChildren<SelfCareMiniGame>();
		game._pauseMiniGame = true;
	}

    /// <summary>
    /// showTopLevelUI decides whether the top-level UI comes back; the mini-game is unpaused
    /// regardless.
    /// </summary>
    public void PreCloseNestedMenu(bool showTopLevelUI = true) {
		nestedMenuIsDisplayed = false;

		topLevelUserInterfaceCanvas.SetActive(showTopLevelUI);

		SelfCareMiniGame game = currentInteraction.GetComponentInChildren<SelfCareMiniGame>();
		game._pauseMiniGame = false;
	}

	public void CloseNestedMenu(GameObject menu) {
		menuBackgroundCanvas.SetActive(true);

		CanvasGroup canvasGroup = menu.GetComponent<CanvasGroup>();
        // Fades the nested menu out over 0.33 seconds, passing true as the extra fade argument,
        // restores the menu background and button, and returns the interaction to Base.
        StartCoroutine(SelfCareUtil.FadeCanvas(canvasGroup, canvasGroup.alpha, 0f, 0.33f, true));

		interactionState = InteractionState.Base;
        menuButton.gameObject.SetActive(true);
	}

	// Customization options

	public void StartInteractionCustomizationOptions(CustomizationItemType customizationItemType, String title) {
		// Points the shared interaction customization menu at the chosen item type and title
		// before showing it.
		menuBackgroundCanvas.SetActive(false);

		InteractionCustomizationOptionsMenu menu = interactionCustomizationOptionsCanvas.GetComponentInChildren<InteractionCustomizationOptionsMenu>();
		menu.customizationItemType = customizationItemType;
		menu.title.text = title;

		interactionCustomizationOptionsCanvas.SetActive(true);

		menuButton.interactable = false;
	}

	/// <summary>
	/// Closes the interaction menu without unpausing, pauses the mini-game when an interaction
	/// exists, and records the customization page at its Base overlay.
	/// </summary>
	public void PostStartInteractionCustomizationOptions() {
		if(state == GameFlowState.Interaction && interactionState == InteractionState.Menu) {
			PreCloseInteractionMenu(false);
			CloseInteractionMenu();
		}

		topLevelUserInterfaceCanvas.SetActive(false);

		// Unity's bool conversion is false for a null or destroyed object, so the pause is skipped
		// when no interaction is set.
		if(currentInteraction) {
			SelfCareMiniGame miniGame = (SelfCareMiniGame) currentInteraction.GetComponentInChildren(typeof(SelfCareMiniGame));
			miniGame._pauseMiniGame = true;
		}

		state = GameFlowState.Interaction;
		interactionState = InteractionState.Menu;
		interactionMenuState = InteractionMenuState.CustomizationOptions;
		interactionMenuCustomizationOptionsState = InteractionMenuCustomizationOptionsState.Base;
	}

	public void PreCloseInteractionCustomizationOptions() {
		if(DebugUI.Instance.Assert(state == GameFlowState.Interaction, "GameManager.PreCloseInteractionCustomizationOptions: In state " + state + ". Should be in Interaction.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(interactionState == InteractionState.Menu, "GameManager.PreCloseInteractionCustomizationOptions: In interaction state " + interactionState + ". Should be in Menu.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(interactionMenuState == InteractionMenuState.CustomizationOptions, "GameManager.PreCloseInteractionCustomizationOptions: In interaction menu state " + interactionMenuState + ". Should be in Customization Options.") == false) {
			return;
		}

        // As with toggle options, closing the page unpauses the mini-game and restarts it through
        // OnRestartMiniGame with the canvas toggled off and on.
        SelfCareMiniGame game = currentInteraction.GetComponentInChildren<SelfCareMiniGame>();

        if (game.hideTopLevelUserInterface == false) {
            topLevelUserInterfaceCanvas.SetActive(true);
        }

        game._pauseMiniGame = false;

		currentInteraction.SetActive(false);
		SelfCareObjectState objectState = GameState.Instance.FindSelfCareObjectState(((string)game.definitionID).GetHashCode());
		objectState.OnRestartMiniGame();
		currentInteraction.SetActive(true);
	}

	public void CloseInteractionCustomizationOptions() {
		if(DebugUI.Instance.Assert(state == GameFlowState.Interaction, "GameManager.CloseInteractionOptions: In state " + state + ". Should be in Interaction.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(interactionState == InteractionState.Menu, "GameManager.CloseInteractionOptions: In interaction state " + interactionState + ". Should be in Menu.") == false) {
			return;
		}

		if(DebugUI.Instance.Assert(interactionMenuState == InteractionMenuState.CustomizationOptions, "GameManager.CloseInteractionOptions: In interaction menu state " + interactionMenuState + ". Should be in Customization Options.") == false) {
			return;
		}

		menuButton.interactable = true;

		interactionCustomizationOptionsCanvas.SetActive(false);

		// interactionMenuCustomizationOptionsState is not reset here, unlike the room page's
		// overlay state in CloseRoomCustomizationOptions.
		state = GameFlowState.Interaction;
		interactionState = InteractionState.Base;
		interactionMenuState = InteractionMenuState.Undefined;
	}

	// Customization info

	public void StartInteractionCustomizationInfo(string purchasableID, bool purchased) {
		// The info overlay needs the interaction customization page open at its Base overlay.
		if(
			DebugUI.Instance.Assert(
				state == GameFlowState.Interaction &&
				interactionState == InteractionState.Menu &&
				interactionMenuState == InteractionMenuState.CustomizationOptions &&
				interactionMenuCustomizationOptionsState == InteractionMenuCustomizationOptionsState.Base,
				"GameFlowManager.StartInteractionCustomizationInfo: In state " + state + " (" + interactionState + ", " + interactionMenuState + ", " + interactionMenuCustomizationOptionsState + "). Should be in Interaction (Menu, CustomizationOptions, Base).") == false) {
			return;
		}

		InteractionCustomizationInfoMenu customizationInfo = interactionCustomizationOptionsInfoCanvas.GetComponent<InteractionCustomizationInfoMenu>();
		customizationInfo.SetPurchasableItem(purchasableID, purchased);

		interactionCustomizationOptionsInfoCanvas.SetActive(true);

		interactionMenuCustomizationOptionsState = InteractionMenuCustomizationOptionsState.Info;
	}

	public void TryCloseInteractionCustomizationInfo() {
		// Guarded close that returns quietly unless the interaction info overlay is open.
		if(state != GameFlowState.Interaction || interactionState != InteractionState.Menu || interactionMenuState != InteractionMenuState.CustomizationOptions || interactionMenuCustomizationOptionsState != InteractionMenuCustomizationOptionsState.Info) {
			return;
		}

		CloseInteractionCustomizationInfo();
	}

	public void CloseInteractionCustomizationInfo() {
		if(
			DebugUI.Instance.Assert(
			state == GameFlowState.Interaction &&
			interactionState == InteractionState.Menu &&
			interactionMenuState == InteractionMenuState.CustomizationOptions &&
			interactionMenuCustomizationOptionsState == InteractionMenuCustomizationOptionsState.Info,
			"GameFlowManager.StartInteractionCustomizationInfo: In state " + state + " (" + interactionState + ", " + interactionMenuState + ", " + interactionMenuCustomizationOptionsState + "). Should be in Interaction (Menu, CustomizationOptions, Info).") == false) {
			return;
		}

		interactionCustomizationOptionsInfoCanvas.SetActive(false);

		interactionMenuCustomizationOptionsState = InteractionMenuCustomizationOptionsState.Base;
	}

	// Purchase message
	public void StartPurchaseMessage(string text) {
		// A message already showing makes the call a no-op, so repeated calls do not stack
		// messages.
		if(
			roomCustomizationOptionsState == RoomCustomizationOptionsState.Message ||
			interactionMenuCustomizationOptionsState == InteractionMenuCustomizationOptionsState.Message) {
			return;
		}

		// Either customization page may host the message, so the room and interaction overlay
		// states are both accepted when at Base or Info.
		if(DebugUI.Instance.Assert(
			roomCustomizationOptionsState == RoomCustomizationOptionsState.Base ||
			roomCustomizationOptionsState == RoomCustomizationOptionsState.Info ||
			interactionMenuCustomizationOptionsState == InteractionMenuCustomizationOptionsState.Base ||
			interactionMenuCustomizationOptionsState == InteractionMenuCustomizationOptionsState.Info,
		"GameFlowManager.StartPurchaseMessage: Should be in RoomCustomizationOptions or InteractionMenuCustomizationOptions.") == false) {
			return;
		}

		// Close info panels

		if(roomCustomizationOptionsState == RoomCustomizationOptionsState.Info) {
			CloseRoomCustomizationInfo();
		}

		if(interactionMenuCustomizationOptionsState == InteractionMenuCustomizationOptionsState.Info) {
			CloseInteractionCustomizationInfo();
		}

		// Purchase message

		PurchaseMessageController purchaseMessageController = purchaseMessageCanvas.GetComponent<PurchaseMessageController>();
		purchaseMessageController.SetPurchaseMessage(text);

		purchaseMessageCanvas.SetActive(true);

		// Only a state at Base moves to Message; a state that is Undefined or already Message is
		// left as it is.
		if(roomCustomizationOptionsState == RoomCustomizationOptionsState.Base) {
			roomCustomizationOptionsState = RoomCustomizationOptionsState.Message;
		}

		if(interactionMenuCustomizationOptionsState == InteractionMenuCustomizationOptionsState.Base) {
			interactionMenuCustomizationOptionsState = InteractionMenuCustomizationOptionsState.Message;
		}
	}

	public void ClosePurchaseMessage() {
		// No assertion here: the canvas is hidden and whichever overlay state shows Message goes
		// back to Base.
		purchaseMessageCanvas.SetActive(false);

		if(roomCustomizationOptionsState == RoomCustomizationOptionsState.Message) {
			roomCustomizationOptionsState = RoomCustomizationOptionsState.Base;
		}

		if(interactionMenuCustomizationOptionsState == InteractionMenuCustomizationOptionsState.Message) {
			interactionMenuCustomizationOptionsState = InteractionMenuCustomizationOptionsState.Base;
		}
	}

	// Capture screenshot

	public void TakeScreenshot(string title, string text, GameObject instagramButton) {
        // Runs as a coroutine because the capture must wait for the end of a rendered frame.
        StartCoroutine(DelayedScreenshot(title, text, instagramButton));
	}

	/// <summary>
	/// Hides the optional share button, captures the screen into persistentDataPath, shows the
	/// button again, and on Android and iOS shares the file once it exists.
	/// </summary>
	private IEnumerator DelayedScreenshot(string title, string text, GameObject instagramButton)
	{
        string fileName = "SelfCareScreenshot.PNG";
        string fileNameWithPath = Application.persistentDataPath + "/" + fileName;

        // Yields one frame before hiding the button.
        yield return null;

        if (instagramButton != null)
        {
            instagramButton.SetActive(false);
        }

        // Waiting for the end of the frame lets the frame render without the button before it is
        // captured.
        yield return new WaitForEndOfFrame();
        // Only the file name is passed, while sharing uses the path under persistentDataPath.
        // Sharing runs only on Android and iOS. The last capture is removed first, so an old
        // image is never shared.
        System.IO.File.Delete(fileNameWithPath);
        ScreenCapture.CaptureScreenshot(fileName);

        // The button is shown again right after the capture request, since the frame that was
        // captured already rendered without it.
        if (instagramButton != null)
        {
            instagramButton.SetActive(true);
        }

        if(Application.platform == RuntimePlatform.Android || 
			 Application.platform == RuntimePlatform.IPhonePlayer) {
			// The capture is written to the file later, so sharing waits until the file is there.
			while(!System.IO.File.Exists(fileNameWithPath)) {
				yield return null;
			}
			// The file is shared with the generic image MIME type together with the given title
			// and text.
			NativeShare.Share(title, text, fileNameWithPath, "image/*");
		}
	}

    /// <summary>
    /// The game is saved before Application.Quit so progress is written before the process ends.
    /// </summary>
    public void ExitApplication() {
        GameStateManager.Instance.SaveGame();
        Application.Quit();
    }
}
