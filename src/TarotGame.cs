/*
 * Runs a tarot card draw. On enable it clears cards left from an earlier run, hooks the close,
 * customization and tutorial events, and then either lays out today's saved reading face up or
 * scatters the whole current deck face down. Update dispatches on a State value and skips every
 * state but Initialize while SelfCareMiniGame is paused. Clicking a card while choosing stores a
 * reading in GameState, fades the other cards and eases the chosen one to the centre over
 * FADE_OUT_TIME, then shows it. A later click queues a shareable tutorial with that card's texts.
 * customizationIndex, set in UpdateInitialize, picks the deck used by the card lookups in several
 * methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TarotGame : MonoBehaviour
{
    /// <summary>
    /// Cloned for each card, and each clone is parented to the template's own parent.
    /// </summary>
    public GameObject cardTemplate;
    /// <summary>
    /// maxX and maxY are half-ranges for the random scatter; with maxX 190, a card's x falls in
    /// [-190, 190].
    /// </summary>
    public float maxX = 190;
    public float maxY = 200;
    public float maxYMove = 300;
    public float maxSpeed = 5000;
    public float maxAcceleration = 100;
    /// <summary>
    /// Scale of the shown card. The flip eases the chosen card toward it, and a restored reading
    /// uses it directly.
    /// </summary>
    public float maxScale = 0.5f;
    public GameObject closeButton;
    public GameObject darkBackground;

	/// <summary>
	/// FADE_OUT_TIME also sets how long the flip animation lasts.
	/// </summary>
	static float FADE_IN_TIME = 1f;
	static float FADE_OUT_TIME = 1f;
	static float DARK_BACKGROUND_ALPHA = 0.33f;

	/// <summary>
	/// Every card instantiated by UpdateInitialize, so the next OnEnable can destroy them.
	/// </summary>
	List<GameObject> spawnedCards = new List<GameObject> ();

	/// <summary>
	/// Passed to FinishMiniGame. UpdateInitialize sets 1 for a fresh draw and 0.1 when today's
	/// reading already exists.
	/// </summary>
	float moodIncreaseFactor = 0.1f;

    public enum State
    {
        Initialize,
        ChooseCard,
        FlipCard,
        ShowCard,
        Success,
        Cancel,
        Wait
    }

    State state;
    GameObject activeCard;
    /// <summary>
    /// The card picked this run, or the restored reading's card. The flip and show steps act on it.
    /// </summary>
    GameObject chosenCard;

    /// <summary>
    /// Dragging is allowed only while choosing, so nothing moves once a card is picked.
    /// </summary>
    public bool CanDragCard()
    {
        return state == State.ChooseCard;
    }
    public GameObject GetActiveCard()
    {
        return activeCard;
    }
    public void SetActiveCard(GameObject card)
    {
        activeCard = card;
    }
    public void ClearActiveCard()
    {
        activeCard = null;
    }
    /// <summary>
    /// While choosing, a click starts the flip. While showing, it queues the reading text. In any
    /// other state it does nothing.
    /// </summary>
    public void OnClickCard(GameObject card)
    {
        if(state == State.ChooseCard)
        {
            StartFlipCard(card);
        }
        else if(state == State.ShowCard)
        {
            // The shown card's definition is looked up in the current deck through
            // customizationIndex.
            TarotCardController controller = chosenCard.GetComponent<TarotCardController>();
            TarotCardDefinition cardDefinition = TarotGameDefinitionUtil.FindCardDefinitionByCustomizationIndex(customizationIndex, controller.cardDefinitionID.GetHashCode());

            // The reading's reversed flag picks the reversed or upright variant of both texts.
            TarotState.TarotReading tarotReading = TarotStateUtil.CheckTodaysReading();

            // Two fading texts, themes first and mood text second, in a tutorial marked to play
            // always and be shareable.
            Tutorial tutorial = new Tutorial();
			tutorial.tutorialID = "TarotReading";
			tutorial.playAlways = true;
			tutorial.shareable = true;
			tutorial.shareTitle = SHARE_TITLE;
			tutorial.shareDescription = SHARE_DESCRIPTION;
			tutorial.shareType = ImageShareController.ImageShare.Tarot;
			TutorialText textPart1 = new TutorialText();
			textPart1.showTopLevel = true;
			textPart1.tutorialText = SelfCareUtil.ChooseText(tarotReading.reversed ? cardDefinition.themesReversed : cardDefinition.themes);
			textPart1.displayType = TutorialText.TextDisplayType.Fade;
			tutorial.tutorialTexts.Add(textPart1);
			TutorialText textPart2 = new TutorialText();
			textPart2.showTopLevel = true;
			textPart2.tutorialText = SelfCareUtil.ChooseText(tarotReading.reversed ? cardDefinition.cardMoodTextReversed : cardDefinition.cardMoodText);
			textPart2.displayType = TutorialText.TextDisplayType.Fade;
			tutorial.tutorialTexts.Add(textPart2);

			GameFlowManager.Instance.interactionTutorialQueue.Add(tutorial);
        }
    }
    /// <summary>
    /// Also subscribed to OnCloseInteraction. After a card is drawn this finishes the game, before
    /// one is drawn it cancels, and in other states it only hides the share button.
    /// </summary>
    public void OnCloseButton()
    {
		if (state == State.FlipCard || state == State.ShowCard) {
			StartSuccess ();
		} else if (state == State.ChooseCard) {
			StartCancel ();
		}
		ImageShareController.Instance.HideButton ();
    }

	/// <summary>
	/// Index into tarotGameDefinition.customization, found from the saved deck in UpdateInitialize.
	/// </summary>
	int customizationIndex;

    /// <summary>
    /// Index 0 opens deck choices and index 1 opens the reversals toggle. Any other index only
    /// hides the share button.
    /// </summary>
    public void OnCustomizationButton(int index)
    {
		ImageShareController.Instance.HideButton ();
		switch (index) {
		case 0:
			GameFlowManager.Instance.StartInteractionCustomizationOptions (CustomizationItemType.TarotDeck, "Decks");
			break;

		case 1:
			OnReversalsOptions ();
			break;
		}
    }

	/// <summary>
	/// Returns the stored option string, or "Off" when none is saved. Callers treat only "On" as
	/// enabled.
	/// </summary>
	public static string GetReversalsOption()
	{
		OptionsItemState optionState = GameState.Instance.optionsState.options.Find (x => x.type == OptionsItemType.TarotReversals);
		string result = (optionState != null) ? optionState.option : "Off";
		return result;
	}
	public void OnReversalsOptions()
	{
		List<string> options = new List<string> ();
		options.Add ("On");
		options.Add ("Off");
		string option = GetReversalsOption ();
		GameFlowManager.Instance.StartToggleOptions (OptionsItemType.TarotReversals, "Reversals", options, option);
	}
	/// <summary>
	/// Registered in Start as SelfCareMiniGame's settings callback. It reports the reversals option
	/// and the current deck's ID.
	/// </summary>
	public Dictionary<string,object> GetCustomizationSettings()
	{
		string tarotReversals = GetReversalsOption ();
		TarotGameDefinition definition = DefinitionManager.Instance.interactionDefinitions.tarotGameDefinition;
		TarotGameDefinition.CustomizationDefinition currentDeck = definition.customization [customizationIndex];

		Dictionary<string,object> settings = new Dictionary<string,object> ();
		settings.Add ("tarotReversals", tarotReversals);
		settings.Add ("tarotDeck", currentDeck.customizationID);
		return settings;
	}

	/// <summary>
	/// Maps the card's z angle to the angle it settles at and returns the same value as
	/// targetRotation. With reversals on, 100° gives 180 and reversed; with them off, 100° gives 0
	/// and 200° gives 360. Angles up to 90° give 0, and angles from 270° up give 360.
	/// </summary>
	public static float CalculateTargetRotation(TarotCardController card, bool reversals, out float targetRotation, out bool reversed)
	{
		targetRotation = 0f;
		reversed = false;

		float f = card.transform.localRotation.eulerAngles.z;
		// Guards against a negative angle so the range checks below see 0 to 360.
		while (f < 0)
			f += 360f;
		if (f <= 90f) {
			targetRotation = 0f;

		} else if (f < 270f) {
			// Without reversals the card turns upright the short way: 0 below 180°, 360 from there
			// on.
			if (!reversals) {
				// Doesn't matter
				if (f < 180f)
					targetRotation = 0f;
				else
					targetRotation = 360f;
			} else {
				targetRotation = 180f;
				reversed = true;
			}

		} else {
			targetRotation = 360f;
		}
		return targetRotation;
	}

	void Start()
	{
		SelfCareMiniGame selfcare = GetComponent<SelfCareMiniGame> ();
		selfcare.GetCustomizationSettings += GetCustomizationSettings;
	}

	void Update()
    {
		// Initialize is exempt from the pause, so a restart still builds its cards.
		if (gameObject.GetComponent<SelfCareMiniGame> ()._pauseMiniGame && state != State.Initialize)
			return;
        // Success, Cancel and Wait have no case here and do nothing per frame.
        switch (state)
        {
            case State.Initialize: UpdateInitialize(); break;
            case State.ChooseCard: UpdateChooseCard(); break;
            case State.FlipCard: UpdateFlipCard(); break;
            case State.ShowCard: UpdateShowCard(); break;
        }
    }

    /// <summary>
    /// Hides the previous chosen card and destroys all earlier clones before rebuilding, so
    /// reopening always starts from a clean table.
    /// </summary>
    void OnEnable()
    {
		if (chosenCard != null) {
			// We might reenter the menu before minigame closes
			chosenCard.SetActive (false);
			chosenCard = null;
		}
		for (int i = 0; i < spawnedCards.Count; ++i)
			DestroyObject (spawnedCards [i]);
		spawnedCards.Clear ();

		GameFlowManager.Instance.ClearCurrentInteraction();

		GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;

		// The menu is cleared, then given the Reversals slot at 1 and the Decks slot at 0.
		InteractionMenu menu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren<InteractionMenu> ();
		menu.Clear ();
		menu.OnInteractionCustomization += OnCustomizationButton;
		menu.OnInteractionTutorial += gameObject.GetComponent<SelfCareMiniGame>().ShowTutorial;
		menu.SetCustomization (1, "Reversals");
		menu.SetCustomization (0, "Decks");
		// Initialize runs at once instead of waiting for the next Update.
		state = State.Initialize;
		UpdateInitialize();
    }

    void UpdateInitialize()
    {
		TarotGameDefinition definition = DefinitionManager.Instance.interactionDefinitions.tarotGameDefinition;
		string definitionID = gameObject.GetComponent<SelfCareMiniGame>().definitionID;
		// The saved deck choice lives in this object's SelfCareObjectState, found by the hash of
		// its definitionID.
		SelfCareObjectState state = GameState.Instance.FindSelfCareObjectState (definitionID.GetHashCode());
		SelfCareObjectState.CurrentCustomization currentCustomization = state.customizations.Find (x => x.type == CustomizationItemType.TarotDeck);
		// With no saved deck the ID is empty, FindIndex gives -1, and the check below falls back
		// to deck 0.
		string currentCustomizationID = (currentCustomization != null) ? currentCustomization.customizationID : string.Empty;
		customizationIndex = definition.customization.FindIndex (x => x.customizationID == currentCustomizationID);
		if (customizationIndex == -1) { // Bad saved customizationID ie from old version
			customizationIndex = 0; // Use first deck
		}

		// If a reading exists for today, that card is shown face up instead of a new draw.
		TarotState.TarotReading tarotReading = TarotStateUtil.CheckTodaysReading ();

		moodIncreaseFactor = 1f;

		if (tarotReading != null) {
			moodIncreaseFactor = 0.1f;
			TarotCardDefinition cardDefinition = TarotGameDefinitionUtil.FindCardDefinitionByCustomizationIndex(customizationIndex, tarotReading.cardDefinitionID.GetHashCode());
			GameObject card = Instantiate (cardTemplate, cardTemplate.transform.parent) as GameObject;
			spawnedCards.Add (card);
			TarotCardController cardController = card.GetComponent<TarotCardController> ();
			cardController.cardDefinitionID = cardDefinition.cardDefinitionID;
			RectTransform rect = card.transform as RectTransform;
			rect.localPosition = new Vector3 (0f, 0f, 0f);
			// A reversed reading is turned 180° so it shows upside down.
			if (tarotReading.reversed)
				rect.Rotate (new Vector3(0, 0, 180f));
			rect.localScale = new Vector3 (maxScale, maxScale, 1f);
			card.SetActive (true);
			// Shown face up at once: the back parts are hidden and the front parts shown with no
			// fade.
			cardController.back.gameObject.SetActive (false);
			cardController.backImage.gameObject.SetActive (false);
			cardController.backOutline.gameObject.SetActive (false);
			cardController.front.gameObject.SetActive (true);
			cardController.frontImage.gameObject.SetActive (true);
			cardController.frontImage.sprite = cardDefinition.cardSprite;
			cardController.frontImage.SetNativeSize ();
			cardController.frontText.text = cardDefinition.cardTitle;
			cardController.frontText.gameObject.SetActive (true);

			darkBackground.SetActive (true);
			// The dark background goes straight to its target alpha with no fade.
			darkBackground.GetComponent<Image> ().canvasRenderer.SetAlpha (DARK_BACKGROUND_ALPHA);

			// Moving the card to last sibling draws it above the other cards.
			card.transform.SetAsLastSibling ();
			chosenCard = card;
			StartShowCard ();
			return;
		}

		darkBackground.SetActive (false);

		// Each pass removes the picked definition from a copy of the deck, so every card spawns
		// once in random order. With 3 cards, Range(0,3) picks first, then Range(0,2), then
		// Range(0,1) takes the last.
		List<TarotCardDefinition> cardDefinitions = new List<TarotCardDefinition> ();
		cardDefinitions.AddRange (definition.customization [customizationIndex].cardDefinitions);

        while(cardDefinitions.Count > 0)
        {
            int index = Random.Range(0, cardDefinitions.Count);
            TarotCardDefinition cardDefinition = cardDefinitions[index];
			cardDefinitions.RemoveAt (index);
            GameObject card = Instantiate(cardTemplate, cardTemplate.transform.parent) as GameObject;
			spawnedCards.Add (card);
			TarotCardController cardController = card.GetComponent<TarotCardController>();
			cardController.cardDefinitionID = cardDefinition.cardDefinitionID;
            RectTransform rect = card.transform as RectTransform;
            rect.localPosition = new Vector3(Random.Range(-maxX, maxX), Random.Range(-maxY, maxY), 0f);
            rect.Rotate(new Vector3(0, 0, Random.Range(0f, 360f)));
			card.SetActive (true);
			Image cardBackImage = cardController.back.GetComponent<Image> ();
			cardBackImage.sprite = definition.customization[customizationIndex].cardBack;
			cardBackImage.color = definition.customization [customizationIndex].cardBackColor;
			// Each back layer starts at alpha 0.01 and fades to 1 over FADE_IN_TIME.
			cardBackImage.canvasRenderer.SetAlpha (0.01f);
			cardBackImage.CrossFadeAlpha (1f, FADE_IN_TIME, false);
			cardBackImage = cardController.backOutline.GetComponent<Image> ();
			cardBackImage.canvasRenderer.SetAlpha (0.01f);
			cardBackImage.CrossFadeAlpha (1f, FADE_IN_TIME, false);
			cardBackImage = cardController.backImage.GetComponent<Image> ();
			cardBackImage.sprite = definition.customization[customizationIndex].cardBackImage;
			cardBackImage.color = definition.customization [customizationIndex].cardBackImageColor;
			cardBackImage.canvasRenderer.SetAlpha (0.01f);
			cardBackImage.CrossFadeAlpha (1f, FADE_IN_TIME, false);
			// Front parts stay hidden until the card is flipped.
			cardController.front.gameObject.SetActive (false);
			cardController.frontImage.gameObject.SetActive (false);
			cardController.frontText.gameObject.SetActive (false);
        }
		StartChooseCard ();
    }

    void StartChooseCard()
    {
        state = State.ChooseCard;
    }

    void UpdateChooseCard()
    {
    }
    /// <summary>
    /// flipCardTimer counts down from FADE_OUT_TIME. targetRotation comes from
    /// CalculateTargetRotation.
    /// </summary>
    float flipCardTimer = 0f;
    float targetRotation;
    /// <summary>
    /// The reading is added to GameState with UTC time and card ID first. Its reversed field is
    /// filled later through the out argument on the same object.
    /// </summary>
    void StartFlipCard(GameObject card)
    {
        chosenCard = card;
        TarotCardController cardController = card.GetComponent<TarotCardController>();
		TarotState.TarotReading tarotReading = new TarotState.TarotReading ();
		tarotReading.timeUtc = SelfCareUtil.UtcTimeNow ();
		tarotReading.cardDefinitionID = cardController.cardDefinitionID;
		GameState.Instance.state.tarotState.tarotReadings.Add (tarotReading);
        // Other cards lose their button and raycast and fade out. StartShowCard deactivates them
        // afterwards.
        for (int i = 0; i < spawnedCards.Count; ++i)
        {
			if (spawnedCards [i] == chosenCard)
				continue;
            spawnedCards[i].GetComponent<Button>().enabled = false;
			spawnedCards[i].GetComponent<Image>().raycastTarget = false;
			spawnedCards[i].GetComponent<TarotCardController>().back.GetComponent<Image>().CrossFadeAlpha(0f, FADE_OUT_TIME, false);
			spawnedCards[i].GetComponent<TarotCardController>().backOutline.GetComponent<Image>().CrossFadeAlpha(0f, FADE_OUT_TIME, false);
			spawnedCards[i].GetComponent<TarotCardController>().backImage.GetComponent<Image>().CrossFadeAlpha(0f, FADE_OUT_TIME, false);
		}
		TarotCardDefinition cardDefinition = TarotGameDefinitionUtil.FindCardDefinitionByCustomizationIndex(customizationIndex, tarotReading.cardDefinitionID.GetHashCode());
		cardController.front.gameObject.SetActive (true);
		// Each front part starts near transparent and fades in over the flip time.
		cardController.front.GetComponent<Image> ().canvasRenderer.SetAlpha (0.01f);
		cardController.front.GetComponent<Image> ().CrossFadeAlpha (1f,FADE_OUT_TIME,false);
		cardController.frontImage.gameObject.SetActive (true);
		cardController.frontImage.sprite = cardDefinition.cardSprite;
		cardController.frontImage.SetNativeSize ();
		cardController.frontImage.canvasRenderer.SetAlpha (0.01f);
		cardController.frontImage.CrossFadeAlpha (1f, FADE_OUT_TIME, false);
		cardController.frontText.text = cardDefinition.cardTitle;
		cardController.frontText.gameObject.SetActive (true);
		cardController.frontText.canvasRenderer.SetAlpha (0.01f);
		cardController.frontText.CrossFadeAlpha (1f, FADE_OUT_TIME, false);
		cardController.backOutline.GetComponent<Image> ().CrossFadeAlpha (0f, FADE_OUT_TIME, false);

		darkBackground.SetActive (true);
		darkBackground.GetComponent<Image> ().canvasRenderer.SetAlpha (0.01f);
		darkBackground.GetComponent<Image> ().CrossFadeAlpha (DARK_BACKGROUND_ALPHA, FADE_OUT_TIME, false);
        chosenCard.transform.SetAsLastSibling();
		// Reversals count only when the option is exactly "On".
		bool reversals = (GetReversalsOption() == "On");
		CalculateTargetRotation (chosenCard.GetComponent<TarotCardController> (), reversals, out targetRotation, out tarotReading.reversed);
		flipCardTimer = FADE_OUT_TIME;
        state = State.FlipCard;

		// The award passes reversed, so it has to come after CalculateTargetRotation has set it.
		TryAwardTarotCard (cardDefinition.cardDefinitionID, tarotReading.reversed);
    }

	public void TryAwardTarotCard(string cardDefinitionID, bool reversed)
	{
		GameFlowManager.Instance.StartFoundSpecificThing (gameObject, cardDefinitionID, false, true, reversed);
	}

    /// <summary>
    /// Each frame moves rotation, scale and position toward their targets at remaining distance
    /// divided by time left, so they arrive when the timer ends. With 90° left, 0.5s left and a
    /// 0.1s frame, the rate is 180°/s and the card turns 18°.
    /// </summary>
    void UpdateFlipCard()
    {
        flipCardTimer -= Time.deltaTime;
        // When the timer expires, the exact final values are set before showing, which removes any
        // leftover drift.
        if(flipCardTimer < 0)
        {
            chosenCard.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, targetRotation));
            chosenCard.transform.localScale = new Vector3(maxScale, maxScale, 1f);
            chosenCard.transform.localPosition = new Vector3(0f, 0f, 0f);
            StartShowCard();
            return;
        }
        float f = chosenCard.transform.localRotation.eulerAngles.z;
        while (f < 0)
            f += 360f;
        // The difference is taken from the normalized angle, so a 360 target turns upward. For
        // example, f=300 with a target of 360 gives +60.
        float movementRotation = targetRotation - f;
        // Dividing by at least deltaTime means that in the final frame the step covers exactly the
        // remainder instead of blowing up.
        movementRotation /= Mathf.Max(flipCardTimer, Time.deltaTime);
        chosenCard.transform.Rotate(new Vector3(0, 0, movementRotation * Time.deltaTime));
       
       
        float movementScale = maxScale - chosenCard.transform.localScale.x;
        movementScale /= Mathf.Max(flipCardTimer, Time.deltaTime);
        chosenCard.transform.localScale = new Vector3(chosenCard.transform.localScale.x + (movementScale * Time.deltaTime), chosenCard.transform.localScale.y + (movementScale * Time.deltaTime), 1f);

        float movementXPos = 0f - chosenCard.transform.localPosition.x;
        float movementYPos = 0f - chosenCard.transform.localPosition.y;
        movementXPos /= Mathf.Max(flipCardTimer, Time.deltaTime);
        movementYPos /= Mathf.Max(flipCardTimer, Time.deltaTime);
        chosenCard.transform.localPosition = new Vector3(chosenCard.transform.localPosition.x + (movementXPos * Time.deltaTime), chosenCard.transform.localPosition.y + (movementYPos * Time.deltaTime), 0f);
    }

    /// <summary>
    /// Hides every other card and the chosen card's back layers, then offers the share button.
    /// </summary>
    void StartShowCard()
    {
		for (int i = 0; i < spawnedCards.Count; ++i) {
			if (spawnedCards [i] == chosenCard)
				continue;
			spawnedCards [i].SetActive (false);
		}
		chosenCard.GetComponent<TarotCardController>().back.gameObject.SetActive(false);
		chosenCard.GetComponent<TarotCardController>().backImage.gameObject.SetActive(false);
		chosenCard.GetComponent<TarotCardController>().backOutline.gameObject.SetActive(false);

		ImageShareController.Instance.ShowButton (SHARE_TITLE, SHARE_DESCRIPTION, ImageShareController.ImageShare.Tarot);

		state = State.ShowCard;
    }

    void UpdateShowCard()
    {
    }
  
    /// <summary>
    /// Cancels this object's self-care state and then moves to Wait.
    /// </summary>
    void UpdateCancel()
    {
        string definitionID = gameObject.GetComponent<SelfCareMiniGame>().definitionID;
        SelfCareObjectState selfCareObjectState = GameState.Instance.FindSelfCareObjectState(definitionID.GetHashCode());
        selfCareObjectState.CancelSelfCare();
        state = State.Wait;
    }

	/// <summary>
	/// Used both by the reading tutorial and by the share button.
	/// </summary>
	string SHARE_TITLE = "Our cards";
	string SHARE_DESCRIPTION = "These cards are ours.";

    /// <summary>
    /// Finishes the mini-game with the mood factor chosen in UpdateInitialize.
    /// </summary>
    void StartSuccess()
    {
        state = State.Success;

        SelfCareMiniGame selfcare = GetComponent<SelfCareMiniGame>();
        selfcare.FinishMiniGame(false, false, moodIncreaseFactor);
    }

    void StartCancel()
    {
        state = State.Cancel;
        SelfCareMiniGame selfcare = GetComponent<SelfCareMiniGame>();
        selfcare.CancelMiniGame();
    }


    /// <summary>
    /// Closes the interaction only once GameFlowManager is back in Interaction with its Base
    /// sub-state.
    /// </summary>
    void UpdateWait()
    {
        if (GameFlowManager.Instance.state == GameFlowManager.GameFlowState.Interaction && GameFlowManager.Instance.interactionState == GameFlowManager.InteractionState.Base)
        {
            GameFlowManager.Instance.CloseInteraction();
        }
    }
}
