/*
 * Runs a word-building mini-game. A phrase is picked and split across two rows of letter slots,
 * and some letters are scattered for the player to drag back while the rest start in place. Update
 * drives a state machine from InitializeSlots through InitializeLetters and Active to
 * WaitForSuccess and Success, then idles in Wait. A close during play ends the game in Cancel or
 * as an unsuccessful finish. LetterController instances report drags through SetActiveLetter,
 * ClearActiveLetter and ReorderOnDrop. A mood meter shows a short boost or drop whenever the
 * number of filled slots changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

class BooksGameUtil
{
    /// <summary>
    /// Splits a phrase into two lines of at most count0 and count1 characters when it has three or
    /// more words. The break goes at the word boundary nearest the middle of the phrase. Words move
    /// onto line one while they fit, and the words after them join line two while they fit. Words
    /// that do not fit, and any word past the sixth, are dropped. One or two words are returned as
    /// they are, with no length check.
    /// </summary>
    public static void SplitPhrase(string phrase, int count0, int count1, out string word0, out string word1)
    {
        string[] words = phrase.Split(' ');

        word0 = words[0];
        word1 = words.Length > 1 ? words[1] : string.Empty;
        string word2 = words.Length > 2 ? words[2] : string.Empty;
        string word3 = words.Length > 3 ? words[3] : string.Empty;
        string word4 = words.Length > 4 ? words[4] : string.Empty;
        string word5 = words.Length > 5 ? words[5] : string.Empty;
        
        if (word2 != string.Empty)
        {
            // split at nearest to halfway
            int mid = phrase.Length / 2;
            int splitIndex = 0;
            int splitIndexAfter = 0;
            int index = words[0].Length;

            // Walks word ends until one passes the middle. index then sits just after word
            // splitIndex, and splitIndexAfter is where that word starts.
            while (index < mid)
            {
                splitIndex++;
                splitIndexAfter = index + 1;
                index += words[splitIndex].Length + 1;
            }

            int numWordsBefore = splitIndex;

            // The word that straddles the middle goes on line one only when the middle is nearer
            // its end. For 'the cat sat on mat' (length 18, mid 9) the loop stops at 'sat', which
            // starts at 8 and ends at 11. Since 9 - 8 = 1 is not more than 11 - 9 = 2, two words
            // come first.
            if (mid - splitIndexAfter > (index - mid))
            {
                numWordsBefore = splitIndex + 1;
            }

            // move words around to fit
            for (int i = 1; word1 != string.Empty && word0.Length + 1 + word1.Length <= count0 && i < numWordsBefore; i++)
            {
                word0 += " ";
                word0 += word1;
                word1 = word2;
                word2 = word3;
                word3 = word4;
                word4 = word5;
                word5 = string.Empty;
            }
            
            // The remaining words fill line two while they fit count1. The first word that does
            // not fit ends the loop, and it and every later word are not shown.
            while (word2 != string.Empty && word1.Length + 1 + word2.Length <= count1)
            {
                word1 += " ";
                word1 += word2;
                word2 = word3;
                word3 = word4;
                word4 = word5;
                word5 = string.Empty;
            }
        }
    }
}

public class BooksGame : MonoBehaviour
{
    /// <summary>
    /// Mood added or removed per filled slot when the filled count changes, so 4 filled slots show
    /// the current mood plus 60.
    /// </summary>
    private static readonly float FEEDBACK_BOOST = 15f;
    
    /// <summary>
    /// Pause after the last correct letter before the letters dissolve.
    /// </summary>
    private static readonly float WAIT_FOR_SUCCESS_TIME = 1f;
    /// <summary>
    /// How long the dissolve plays before FinishMiniGame is called with a successful result.
    /// </summary>
    private static readonly float SUCCESS_TIME = 1.33f;

    /// <summary>
    /// Cancel and Wait have no handler in Update, so the game stays idle in them until OnEnable
    /// restarts it at InitializeSlots.
    /// </summary>
    public enum State
    {
        InitializeSlots,
        InitializeLetters,
        Active,
        WaitForSuccess,
        Success,
        Cancel,
        Wait
    }
    
    [Header("Mood Feedback")]
    [SerializeField]
    private Image background;
    [SerializeField]
    private Image moodFeedback;
    [SerializeField]
    private Image boostMoodFeedback;
    
    [Header("Slots")]
    [SerializeField]
    private List<GameObject> slots0 = new List<GameObject>();
    [SerializeField]
    private List<GameObject> slots1 = new List<GameObject>();
    /// <summary>
    /// Backing images that run parallel to the slots. InitializeWord gives slotImages[i] the same x
    /// as slots[i], so each list needs at least as many entries as its slot list.
    /// </summary>
    [SerializeField]
    private List<GameObject> slotImages0 = new List<GameObject>();
    [SerializeField]
    private List<GameObject> slotImages1 = new List<GameObject>();
    
    /// <summary>
    /// Local x of the first slot and the step between slots.
    /// </summary>
    [SerializeField]
    private int slotStartX;
    [SerializeField]
    private int slotSpacingX;
    
    [Header("Debug")]
    [SerializeField]
    private State state = State.Wait;
    
    /// <summary>
    /// Active slots that hold a letter of the current phrase, in left-to-right order with line one
    /// first. Spaces and unused slots are left out.
    /// </summary>
    private List<GameObject> eligibleSlots = new List<GameObject>();
    
    /// <summary>
    /// Up to ten recently chosen phrases, oldest first, which ChoosePhrase uses to avoid repeats.
    /// </summary>
    private List<string> lastPhrases = new List<string>();
    
    private float currentMoodFeedback = 0;
    /// <summary>
    /// While feedbackTimer is above zero, the mood meter shows currentMoodFeedback instead of the
    /// real mood.
    /// </summary>
    private float feedbackTimer = 0;
    
    /// <summary>
    /// Counts down the WAIT_FOR_SUCCESS_TIME phase first and then the SUCCESS_TIME phase.
    /// </summary>
    private float successTimer = 0;
    
    /// <summary>
    /// The letter being dragged. LetterController sets it when a drag starts and clears it when the
    /// drag ends.
    /// </summary>
    private GameObject activeLetter = null;
    
    /// <summary>
    /// Filled-slot count from the last check. Each Active frame compares it with a fresh count to
    /// decide on happy or sad feedback.
    /// </summary>
    private int currentTargetsFilled = 0;
    
    /// <summary>
    /// Index into the word-pack customizations. UpdateInitializeSlots chooses it, and ChoosePhrase
    /// and GetCustomizationSettings read it.
    /// </summary>
    private int customizationIndex = 0;

    public GameObject GetActiveLetter()
    {
        return activeLetter;
    }

    public void SetActiveLetter(GameObject letter)
    {
        activeLetter = letter;
    }

    public void ClearActiveLetter()
    {
        activeLetter = null;
    }

    public void OnCloseButton()
    {
        // Only Active and WaitForSuccess react. During setup, during the dissolve and after
        // finishing, a close request is ignored.
        if (state != State.Active && state != State.WaitForSuccess)
        {
            return;
        }
        
        if (state == State.Active)
        {
            // The state moves to Cancel before the mini-game is cancelled, and Update has no
            // handler for Cancel, so play stops.
            SetState(this, State.Cancel);

			SelfCareMiniGame miniGameComp = GetComponent<SelfCareMiniGame>();
			miniGameComp.CancelMiniGame();
        }
        else if (state == State.WaitForSuccess)
        {
            SelfCareMiniGame miniGameComp = GetComponent<SelfCareMiniGame>();
            // Closing after the puzzle is solved, but before the dissolve, finishes with false
            // instead of the true that UpdateSuccess passes.
            miniGameComp.FinishMiniGame(false, miniGameComp._firstRound, 1f);

            SetState(this, State.Wait);
        }
    }

    public void OnCustomizationButton(int index)
    {
        // Only the first customization button, labelled Words in OnEnable, has an action.
        if (index == 0)
        {
            GameFlowManager.Instance.StartInteractionCustomizationOptions(CustomizationItemType.BooksWordPack, "Words");
        }
    }
    
    /// <summary>
    /// Sets draw order after a drop, because later siblings draw over earlier ones. Filled slots
    /// and their letters are raised first, then unfilled slots, and last the primary letter of each
    /// slot that is not itself a dropped letter in a filled slot, so loose letters end on top.
    /// </summary>
    public void ReorderOnDrop()
    {
        List<GameObject> incompleteSlotObjects = new List<GameObject>();
        List<GameObject> correctTargetObjects = new List<GameObject>();

        foreach (GameObject eligibleSlot in eligibleSlots)
        {
            LetterSlotController slotComp = eligibleSlot.GetComponent<LetterSlotController>();
            
            if (slotComp.IsTargetFilled())
            {
                eligibleSlot.transform.SetAsLastSibling(); // So that letter underneath the target letter is not on top
                slotComp.GetDroppedLetter().transform.SetAsLastSibling(); // So that wrong letters are on top
                correctTargetObjects.Add(slotComp.GetDroppedLetter());
            }
            else
            {
                // Inserting at the front reverses the order, so later unfilled slots are raised
                // first and earlier ones end above them.
                incompleteSlotObjects.Insert(0, eligibleSlot);
            }
        }

        foreach (GameObject incompleteSlotObject in incompleteSlotObjects)
        {
            incompleteSlotObject.transform.SetAsLastSibling(); // So that the blue neutral backing is on top
        }

        foreach (GameObject eligibleSlot in eligibleSlots)
        {
            GameObject correctTargetObject = eligibleSlot.GetComponent<LetterSlotController>().GetPrimaryTargetLetter();
            if (!correctTargetObjects.Contains(correctTargetObject))
            {
                correctTargetObject.transform.SetAsLastSibling(); // So that target letters are on top
            }
        }
    }

    /// <summary>
    /// Reports the chosen word pack under the key booksWords. Start hooks this method to
    /// SelfCareMiniGame.
    /// </summary>
    public Dictionary<string, object> GetCustomizationSettings()
    {
        BooksGameDefinition gameDef = DefinitionManager.Instance.interactionDefinitions.booksGameDefinition;
        BooksGameDefinition.CustomizationDefinition customizationDef = gameDef.customization[customizationIndex];

        Dictionary<string, object> customizations = new Dictionary<string, object>();
        customizations.Add("booksWords", customizationDef.customizationID);
        return customizations;
    }
    
    void Start()
    {       
        SelfCareMiniGame miniGameComp = GetComponent<SelfCareMiniGame>();
        miniGameComp.GetCustomizationSettings += GetCustomizationSettings;

        Canvas.ForceUpdateCanvases(); // Otherwise a letter may drop onto the previous game's letter as the new letter expected to be in that position may not be registered yet
    }
    
    void OnEnable()
    {
        // Each enable starts a fresh round, with no drag in progress and no eligible slots until
        // InitializeSlots fills them again.
        activeLetter = null;
        eligibleSlots.Clear();

        // If the slots are active when we enter the game, then the LetterSlots may have already online Awake() so fixed references
        // i.e. GetPrimaryTargetLetter() will be found as null. So this way we are more sure the Awakes have run
        // or alternatively we could trigger it manually

        for (int i = 0; i < slots0.Count; i++)
        {
            // Every slot and its primary letter start hidden. InitializeWord later shows again
            // only the slots the phrase uses.
            slots0[i].GetComponent<LetterSlotController>().GetPrimaryTargetLetter().SetActive(false);
            slots0[i].SetActive(false);

            slots1[i].GetComponent<LetterSlotController>().GetPrimaryTargetLetter().SetActive(false);
            slots1[i].SetActive(false);
        }

        GameFlowManager.Instance.ClearCurrentInteraction();
        GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;

        // Rebuilds the shared interaction menu for this game with one customization entry and the
        // tutorial button.
        InteractionMenu menu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren<InteractionMenu>();
        menu.Clear();
        menu.OnInteractionCustomization += OnCustomizationButton;
        menu.OnInteractionTutorial += gameObject.GetComponent<SelfCareMiniGame>().ShowTutorial;
        menu.SetCustomization(0, "Words");

        SetState(this, State.InitializeSlots);
    }

    void Update()
    {
        // While the game is paused, only the two setup states keep running. A round can still be
        // set up, but play, timers and mood feedback stop.
        if (gameObject.GetComponent<SelfCareMiniGame>()._pauseMiniGame && state != State.InitializeSlots && state != State.InitializeLetters)
        {
            return;
        }

        // Mood feedback runs on every frame that is not paused, before the state handler, in all
        // states including Wait and Cancel.
        DoMoodFeedback();

        switch (state)
        {
            case State.InitializeSlots:
                UpdateInitializeSlots();
                break;

            case State.InitializeLetters:
                UpdateInitializeLetters();
                break;

            case State.Active:
                UpdateActive();
                break;

            case State.WaitForSuccess:
                UpdateWaitForSuccess();
                break;

            case State.Success:
                UpdateSuccess();
                break;
        }
    }

    public static void SetState(BooksGame game, State state)
    {
        // Only the field changes. No enter or exit actions run, so callers set timers themselves
        // before switching, as StartWaitForSuccess does.
        if (game.state != state)
        {
            game.state = state;
        }
    }
    
    void DoMoodFeedback()
    {
        feedbackTimer -= Time.deltaTime;
        // After a change in filled slots, the raised or lowered value is shown for
        // MOOD_FEEDBACK_TIME, and then the meter returns to the real mood.
        float feedbackTargetValue = feedbackTimer > 0 ? currentMoodFeedback : GameState.Instance.state.GetMood();
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        float alphaMultiplier = DefinitionManager.Instance.moodDefinition.boostAlphaMultiplier.GetValue(moodLevel);

        SelfCareUtil.DoMoodFeedback(moodFeedback, boostMoodFeedback, feedbackTargetValue, alphaMultiplier);
    }
    
    void UpdateInitializeSlots()
    {
        BooksGameDefinition gameDef = DefinitionManager.Instance.interactionDefinitions.booksGameDefinition;

        string definitionID = gameObject.GetComponent<SelfCareMiniGame>().definitionID;    
        // The saved word pack is found through the hash of this mini-game's definition ID. When
        // FindIndex matches no pack, the first pack is used.
        SelfCareObjectState selfCareObjectState = GameState.Instance.FindSelfCareObjectState(definitionID.GetHashCode());
        SelfCareObjectState.CurrentCustomization currentCustomization = selfCareObjectState.customizations.Find(x => x.type == CustomizationItemType.BooksWordPack);
        string customizationID = currentCustomization != null ? currentCustomization.customizationID : string.Empty;
        customizationIndex = gameDef.customization.FindIndex(x => x.customizationID == customizationID); 
        if (customizationIndex == -1)
        {
            customizationIndex = 0;
        }
        
        background.color = gameDef.customization[customizationIndex].background;
        moodFeedback.sprite = gameDef.customization[customizationIndex].mood;
        boostMoodFeedback.sprite = gameDef.customization[customizationIndex].boostMood;
        
        string phrase = ChoosePhrase();
        
        string word0 = string.Empty;
        string word1 = string.Empty;
        // The capacity of each line is the slot count of its row.
        BooksGameUtil.SplitPhrase(phrase, slots0.Count, slots1.Count, out word0, out word1);

        // The two InitializeWord calls rebuild eligibleSlots in line order.
        // DistributeTargetLetters needs the full list, so it runs after both.
        eligibleSlots.Clear();

        InitializeWord(word0, slots0, slotImages0);
        InitializeWord(word1, slots1, slotImages1);

        DistributeTargetLetters();
        
        feedbackTimer = 0;

        // This state lasts one frame; the next frame scatters the letters.
        SetState(this, State.InitializeLetters);
    }

    string ChoosePhrase()
    {
        BooksGameDefinition gameDef = DefinitionManager.Instance.interactionDefinitions.booksGameDefinition;
        string phrase = SelfCareUtil.ChooseText(gameDef.customization[customizationIndex].phraseMoodText);

        // Don't choose the same phrase consecutively, increasing the number of phrases to choose from set will reduce the likelihood of picking the same phrase consecutively
        for (int i = 10; i > 0 && lastPhrases.Contains(phrase); --i)
        {
            phrase = SelfCareUtil.ChooseText(gameDef.customization[customizationIndex].phraseMoodText);
        }

        // The pick is recorded even when ten rerolls could not avoid a recent phrase, and only the
        // newest ten are kept.
        lastPhrases.Add(phrase);
        if (lastPhrases.Count > 10)
        {
            lastPhrases.RemoveAt(0);
        }
        return phrase;
    }

    /// <summary>
    /// Centres a word in a row of slots, hides the rest, and gives each letter slot its character
    /// and a pitch. For example, 8 slots and 'cat' leave 5 unused, 2 before and 3 after, so slots 2
    /// to 4 hold c, a and t. A word longer than the row is cut to the slot count.
    /// </summary>
    void InitializeWord(string word, List<GameObject> slots, List<GameObject> slotImages)
    {
        int wordLength = word.Length;
        
        int unusedSlots = slots.Count - wordLength;
        if (unusedSlots < 0)
        {
            Debug.Log("Word " + word + " is too long. Truncating.");

            unusedSlots = 0;
            wordLength = slots.Count;
        }

        int unusedSlotsBefore = unusedSlots / 2;

        for (int i = 0; i < unusedSlotsBefore; ++i)
        {
            LetterSlotController slotComp = slots[i].GetComponent<LetterSlotController>();
            slotComp.DeactivateSlot();
            slots[i].SetActive(false);
        }

        for (int i = unusedSlotsBefore + wordLength; i < slots.Count; ++i)
        {
            LetterSlotController slotComp = slots[i].GetComponent<LetterSlotController>();
            slotComp.DeactivateSlot();
            slots[i].SetActive(false);
        }

        int slotIndex = unusedSlotsBefore;
        for (int letterIndex = 0; slotIndex < unusedSlotsBefore + wordLength; ++slotIndex, ++letterIndex)
        {
            char letter = word.ToCharArray()[letterIndex];

            LetterSlotController slotComp = slots[slotIndex].GetComponent<LetterSlotController>();
            // A space inside a line, as in 'the cat', becomes a hidden slot that is not eligible,
            // which leaves a gap between the words.
            if (letter == ' ')
            {
                slotComp.DeactivateSlot();
                slots[slotIndex].SetActive(false);
            }
            else
            {
                eligibleSlots.Add(slots[slotIndex]);
                // The pitch is read from the default melody for the line length, at this letter's
                // position.
                slotComp.ActivateSlot(letter, MelodyUtil.CalculatePitchInMelody(MelodyUtil.GetDefaultMelody(wordLength), letterIndex, -7));
                slots[slotIndex].SetActive(true);
            }
        }

        // Nudge the starting x position as required so the letters are centred
        float currX = slotStartX;
        // With an even slot count, an odd-length word leaves one more unused slot after it than
        // before, so the row shifts by half a spacing. slotSpacingX / 2 is integer division, so a
        // spacing of 45 gives 22.
        if (wordLength % 2 == 1)
        {
            currX = slotStartX + slotSpacingX / 2;
        }

        // Every slot is placed, hidden ones too, and each image gets its slot's x, stepping by
        // slotSpacingX.
        for (int i = 0; i < slots.Count; i++)
        {
            slots[i].transform.localPosition = new Vector3(currX, slots[i].transform.localPosition.y, slots[i].transform.localPosition.z);
            slotImages[i].transform.localPosition = new Vector3(currX, slotImages[i].transform.localPosition.y, slotImages[i].transform.localPosition.z);
            currX += slotSpacingX;
        }
    }
    
    /// <summary>
    /// Makes letters with the same character interchangeable. Each eligible slot accepts its own
    /// primary letter and the primary letter of every other slot that shows the same text, and each
    /// letter's targetSlots lists the slots that accept it. In 'book', both o slots accept both o
    /// letters.
    /// </summary>
    void DistributeTargetLetters()
    {
        // Every letter's slot list is cleared in a separate pass first. The main loop adds entries
        // to the letters of other slots, so clearing inside it would erase entries already made.
        foreach (GameObject eligibleSlot in eligibleSlots)
        {
            LetterSlotController slotComp = eligibleSlot.GetComponent<LetterSlotController>();
            slotComp.GetPrimaryTargetLetter().GetComponent<LetterController>().targetSlots.Clear();
        }

        foreach (GameObject eligibleSlot in eligibleSlots)
        {
            LetterSlotController slotComp = eligibleSlot.GetComponent<LetterSlotController>();

            // Clear out any previous slot assignments to this slotComp
            slotComp.ClearTargetLetters();

            // Add the primary letter
            GameObject primaryLetter = slotComp.GetPrimaryTargetLetter();
            slotComp.AddTargetLetter(primaryLetter);
            LetterController letterComp = primaryLetter.GetComponent<LetterController>();
            letterComp.targetSlots.Add(eligibleSlot);

            // Now go through all the other eligible slotComps and add that letter as a secondary target if it also has the same letter
            foreach (GameObject eligibleOtherSlot in eligibleSlots)
            {
                if (eligibleSlot == eligibleOtherSlot)
                {
                    continue; // Skip primary slotComp
                }

                LetterSlotController otherSlotComp = eligibleOtherSlot.GetComponent<LetterSlotController>();
                GameObject secondaryLetter = otherSlotComp.GetPrimaryTargetLetter();
                // Matching compares the displayed text exactly, so a difference in case counts as
                // a different letter.
                if (primaryLetter.GetComponentInChildren<Text>().text == secondaryLetter.GetComponentInChildren<Text>().text)
                {
                    slotComp.AddTargetLetter(secondaryLetter);
                    LetterController secondaryLetterComp = secondaryLetter.GetComponent<LetterController>();
                    secondaryLetterComp.targetSlots.Add(eligibleSlot);
                }
            }
        }
    }
    
    void UpdateInitializeLetters()
    {
        string definitionID = gameObject.GetComponent<SelfCareMiniGame>().definitionID;    
        SelfCareObjectState selfCareObjectState = GameState.Instance.FindSelfCareObjectState(definitionID.GetHashCode());
        int numSessionsPlayed = selfCareObjectState.uses.Count;

        currentTargetsFilled = 0;

        List<GameObject> eligibleSlotComps = new List<GameObject>();
        eligibleSlotComps.AddRange(eligibleSlots);
        // The scattered count is 3% of the slots for each session played, clamped to at least 2
        // and at most the slot count, then truncated. For example, 10 sessions and 12 slots give
        // 0.3 * 12 = 3.6, so 3 letters, and no sessions still gives 2.
        float numLettersChancePerSlot  = 0.03f * numSessionsPlayed;
        float numTargetLetters = numLettersChancePerSlot * eligibleSlotComps.Count;
        numTargetLetters = Mathf.Max(numTargetLetters, 2);
        numTargetLetters = Mathf.Min(numTargetLetters, eligibleSlotComps.Count); 
        
        int numTargetLettersFilled = (int)numTargetLetters;
        for (int i = 0; i < numTargetLettersFilled; i++)
        {
            // Each chosen slot is removed from the copy of eligibleSlots, so no slot is picked
            // twice.
            int randomNumber = UnityEngine.Random.Range(0, eligibleSlotComps.Count);
            GameObject eligibleSlot = eligibleSlotComps[randomNumber];
            eligibleSlotComps.RemoveAt(randomNumber);

            LetterSlotController slotComp = eligibleSlot.GetComponent<LetterSlotController>();

            RectTransform letterRect = slotComp.GetPrimaryTargetLetter().GetComponent<RectTransform>();
            RectTransform parent = letterRect.parent as RectTransform;

            // Letters land within 85% of the room between the centre of the parent and its edge,
            // both horizontally and vertically.
            float xLimit = 0.85f * (parent.rect.width / 2f - letterRect.rect.width / 2f);
            float yLimitBottom = 80f;
            float yLimitTop = 0.85f * (parent.rect.height / 2f - letterRect.rect.height / 2f);

            // Half the time the vertical range is mirrored to run from -yLimitTop to -80, so the
            // letter goes below the centre instead of above it.
            if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
            {
                yLimitBottom = -yLimitTop;
                yLimitTop = -80f; 
            }

            slotComp.ActivateTarget(new Vector3(
                UnityEngine.Random.Range(-xLimit, xLimit),
                UnityEngine.Random.Range(yLimitBottom, yLimitTop),
                0
            ));
        }

        // Slots that were not picked start with their letter in place. Counting them here keeps
        // the first Active check from treating them as newly filled and giving a happy boost.
        foreach (GameObject eligibleSlot in eligibleSlotComps)
        {
            LetterSlotController slotComp = eligibleSlot.GetComponent<LetterSlotController>();
            slotComp.FillTarget();
            currentTargetsFilled++;
        }

        feedbackTimer = 0;

        SetState(this, State.Active);
    }
    
    /// <summary>
    /// Counts filled targets among the slots shown in the hierarchy on both lines. The round is
    /// solved once every shown slot is filled, and with no shown slot it counts as solved at once.
    /// </summary>
    void UpdateActive()
    {
        bool success = true;

        // Calculate which targets are filled
        int targetsFilled = 0;
        for (int i = 0; i < slots0.Count; i++)
        {
            if (slots0[i].activeInHierarchy)
            {
                if (!slots0[i].GetComponent<LetterSlotController>().IsTargetFilled())
                {
                    success = false;
                }
                else
                {
                    targetsFilled++;
                }
            }
        }

        for (int i = 0; i < slots1.Count; i++)
        {
            if (slots1[i].activeInHierarchy)
            {
                if (!slots1[i].GetComponent<LetterSlotController>().IsTargetFilled())
                {
                    success = false;
                }
                else
                {
                    targetsFilled++;
                }
            }
        }

        // A rise shows the real mood plus 15 for each filled slot, and a fall shows the real mood
        // minus 15 for each slot still filled. With mood 50, going from 4 to 3 filled shows 50 -
        // 45 = 5.
        if (targetsFilled > currentTargetsFilled)
        {
            // Happy mood feedback
            currentTargetsFilled = targetsFilled;
            feedbackTimer = SelfCareUtil.MOOD_FEEDBACK_TIME;
            currentMoodFeedback = GameState.Instance.state.GetMood() + (targetsFilled * CalculateFeedbackBoost());
        }
        else if (targetsFilled < currentTargetsFilled)
        {
            // Sad mood feedback
            currentTargetsFilled = targetsFilled;
            feedbackTimer = SelfCareUtil.MOOD_FEEDBACK_TIME;
            currentMoodFeedback = GameState.Instance.state.GetMood() - (targetsFilled * CalculateFeedbackBoost());
        }

        if (success)
        {
            StartWaitForSuccess();
        }
    }
    
    void StartWaitForSuccess()
    {
        successTimer = WAIT_FOR_SUCCESS_TIME;
        SetState(this, State.WaitForSuccess);
    }
    
    void UpdateWaitForSuccess()
    {
        successTimer -= Time.deltaTime;
        if (successTimer <= 0)
        {
            StartSuccess();
        }
    }
    
    /// <summary>
    /// Only the primary letters of shown slots are told to dissolve, each after its own random
    /// delay, and the game finishes SUCCESS_TIME later.
    /// </summary>
    void StartSuccess()
    {
        successTimer = SUCCESS_TIME;

        for (int i = 0; i < slots0.Count; i++)
        {
            if (slots0[i].activeInHierarchy)
            {
                slots0[i].GetComponent<LetterSlotController>().GetPrimaryTargetLetter().GetComponent<LetterController>().Dissolve();
            }
        }

        for (int i = 0; i < slots1.Count; i++)
        {
            if (slots1[i].activeInHierarchy)
            {
                slots1[i].GetComponent<LetterSlotController>().GetPrimaryTargetLetter().GetComponent<LetterController>().Dissolve();
            }
        }

        SetState(this, State.Success);
    }

    void UpdateSuccess()
    {
        successTimer -= Time.deltaTime;
        if (successTimer <= 0)
        {
            SelfCareMiniGame miniGameComp = GetComponent<SelfCareMiniGame>();
            // Finishing moves the state to Wait, so FinishMiniGame is called once per solved
            // round.
            miniGameComp.FinishMiniGame(true, miniGameComp._firstRound, 1f);

            SetState(this, State.Wait);
        }
    }
    
    float CalculateFeedbackBoost()
    {
        return FEEDBACK_BOOST;
    }
}
