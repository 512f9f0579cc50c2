/*
 * Runs a sliding-tile picture puzzle: a painting chosen from the object's stored customization is
 * cut into a square grid of slots and tiles, the bottom-right tile is left out as the gap, and the
 * rest are shuffled by simulated drags. OnEnable and Start tear down any old board and set state
 * to Initialize. Update then builds the grid once, polls the slots each frame while Active, and in
 * Success plays a short blend animation before handing the result to the SelfCareMiniGame
 * component. Slots, slot images and tiles are built in the same row-major order, so slots[i],
 * slotImages[i] and tiles[i] describe the same grid cell. A per-instance material carries the
 * animation, and after each change in correct slots the mood overlay shows a boosted value for a
 * while.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Expects a SelfCareMiniGame component on the same object, which it reads through GetComponent for
/// pausing, the definition id and finishing or cancelling the game.
/// </summary>
public class PaintingGame : MonoBehaviour
{

    /// <summary>
    /// Mood added per correctly placed tile while the feedback timer runs: with mood 40 and 3
    /// correct slots the overlay shows 40 + 3 * 15 = 85.
    /// </summary>
    static readonly float FEEDBACK_BOOST = 15f;

    static float FADE_IN_TIME = 1f;
    static float FADE_OUT_TIME = 1f;

    /// <summary>
    /// Only Initialize, Active and Success do work in Update; Cancel and Wait leave just the mood
    /// overlay running until OnEnable or Start sets Initialize again.
    /// </summary>
    public enum State
    {
        Initialize,
        Active,
        Success,
        Cancel,
        Wait
    }

    [Header("Mood Feedback")]
    [SerializeField] private Image wall;
    [SerializeField] private Image moodFeedback;
    [SerializeField] private Image boostMoodFeedback;

    [Header("Templates")]
    [SerializeField] private GameObject slotImageParent;
    [SerializeField] private GameObject slotImageTemplate;
    [SerializeField] private GameObject slotParent;
    [SerializeField] private GameObject slotTemplate;
    [SerializeField] private GameObject tileParent;
    [SerializeField] private GameObject tileTemplate;
    /// <summary>
    /// Source material copied into tileMaterial on every OnEnable; the blend values are only ever
    /// set on the copy.
    /// </summary>
    [SerializeField] private Material tileMaterialSetting;

    [Header("Settings")]
    [SerializeField] private GameObject finishedPiece;
    /// <summary>
    /// Side length, in local UI units, of the whole square board; each cell is gridDimension /
    /// slices wide.
    /// </summary>
    [SerializeField] private int gridDimension;

    [Header("Audio")]
    [SerializeField] AudioClip finalSuccessClip;
    [SerializeField] float finalSuccessVolume;
    [SerializeField] public AudioClip successClip;
    [SerializeField] public float successVolume;

    [Header("Runtime")]
    [SerializeField] private List<GameObject> slots = new List<GameObject>();
    [SerializeField] private List<GameObject> slotImages = new List<GameObject>();
    [SerializeField] private List<GameObject> tiles = new List<GameObject>();
    [SerializeField] private PaintingGame.State state = PaintingGame.State.Wait;

    /// <summary>
    /// Index into the painting definition's customization list, resolved in UpdateInitialize and
    /// read by GetCustomizationSettings.
    /// </summary>
    [SerializeField] int customizationIndex;
    /// <summary>
    /// Shared by every tile and later by the finished piece, so the _BlendT animation in
    /// UpdateSuccess touches only this board.
    /// </summary>
    [NonSerialized] public Material tileMaterial;

    List<GameObject> eligibleSlots = new List<GameObject>();

    /// <summary>
    /// Overlay value shown while feedbackTimer is above zero.
    /// </summary>
    float currentMoodFeedback;
    float feedbackTimer;
    float successAnimationTimer;
    /// <summary>
    /// Last seen count of correct slots, excluding the gap, used to detect changes.
    /// </summary>
    int currentTargetsFilled;

    /// <summary>
    /// Hooked to GameFlowManager.OnCloseInteraction in OnEnable. Closing while Active cancels the
    /// game, and closing during the success animation finishes it with false instead of the true
    /// used when the animation completes. Any other state ignores the call.
    /// </summary>
    public void OnCloseButton()
    {
        if (state != State.Active && state != State.Success)
            return;

        if (state == State.Active)
        {
            // Set before CancelMiniGame so a repeated close falls through the guard above.
            state = State.Cancel;
            
            // so clean up and exit
            SelfCareMiniGame miniGameComponent = GetComponent<SelfCareMiniGame>();
            miniGameComponent.CancelMiniGame();
        }
        else if (state == State.Success)
        {
            SelfCareMiniGame miniGameComponent = GetComponent<SelfCareMiniGame>();
            miniGameComponent.FinishMiniGame(false, miniGameComponent._firstRound);
            // Wait keeps UpdateSuccess from calling FinishMiniGame a second time.
            state = State.Wait;
        }
    }

    /// <summary>
    /// Only index 0 is handled, matching the single button registered with SetCustomization(0,
    /// "Paintings") in OnEnable; other indexes do nothing.
    /// </summary>
    public void OnCustomizationButton(int index)
    {
        switch (index)
        {
            case (0):
                GameFlowManager.Instance.StartInteractionCustomizationOptions(CustomizationItemType.PaintingPainting, "Paintings");
                break;
        }
    }

    /// <summary>
    /// Supplied to SelfCareMiniGame through its GetCustomizationSettings delegate, reporting the
    /// current painting's id under the key paintingPainting.
    /// </summary>
    public Dictionary<string, object> GetCustomizationSettings()
    {
        PaintingGameDefinition def = DefinitionManager.Instance.interactionDefinitions.paintingGameDefinition;
        PaintingGameDefinition.CustomizationDefinition customDef = def.customization[customizationIndex];

        Dictionary<string, object> settings = new Dictionary<string, object>();
        settings.Add("paintingPainting", customDef.customizationID);
        return settings;
    }

    void Start()
    {
        SelfCareMiniGame miniGameComponent = GetComponent<SelfCareMiniGame>();
        miniGameComponent.GetCustomizationSettings += GetCustomizationSettings;

        // Forces canvas layout to update before the board is built.
        Canvas.ForceUpdateCanvases();
        state = State.Initialize;
        // Calling Update here builds the board before the first regular Update, which then already
        // runs UpdateActive.
        Update();
    }

    /// <summary>
    /// Runs on every activation, before Start on the first one. It tears down any previous board,
    /// resets the interaction menu and subscribes to its events, then sets Initialize so the next
    /// Update rebuilds the grid.
    /// </summary>
    void OnEnable()
    {
        // Each time we initiate, create a new material so we can animate this specific set of tiles
        tileMaterial = new Material(tileMaterialSetting);
        ClearSlots();
        GameFlowManager.Instance.ClearCurrentInteraction();
        GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;

        InteractionMenu canvasComponent = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren<InteractionMenu>();
        canvasComponent.Clear();
        canvasComponent.OnInteractionCustomization += OnCustomizationButton;
        canvasComponent.OnInteractionTutorial += gameObject.GetComponent<SelfCareMiniGame>().ShowTutorial;
        canvasComponent.SetCustomization(0, "Paintings");

        state = State.Initialize;
    }

    void Update()
    {
        // Pausing freezes play, but Initialize still runs so the board gets built even while
        // paused.
        if (gameObject.GetComponent<SelfCareMiniGame>()._pauseMiniGame &&
            state != State.Initialize)
            return;

        DoMoodFeedback();

        switch (state)
        {
            case State.Initialize:
                UpdateInitialize();
                break;
            case State.Active:
                UpdateActive();
                break;
            case State.Success:
                UpdateSuccess();
                break;
        }
    }

    /// <summary>
    /// Counts feedbackTimer down every frame. While it is positive the overlay shows the boosted
    /// currentMoodFeedback, and afterwards the real mood; the boost alpha multiplier comes from the
    /// current mood level.
    /// </summary>
    void DoMoodFeedback()
    {
        feedbackTimer -= Time.deltaTime;

        float alpha = feedbackTimer > 0 ? currentMoodFeedback : GameState.Instance.state.GetMood();
        SelfCareState.MoodLevel level = GameState.Instance.state.CalculateCurrentMoodLevel();
        float boostAlphaValue = DefinitionManager.Instance.moodDefinition.boostAlphaMultiplier.GetValue(level);
        SelfCareUtil.DoMoodFeedback(moodFeedback, boostMoodFeedback, alpha, boostAlphaValue);
    }

    /// <summary>
    /// Resolves which painting to show, colours the wall and overlay, hides the finished image and
    /// rebuilds the grid. It switches to Active after one call, so it runs once per enable.
    /// </summary>
    void UpdateInitialize()
    {
        PaintingGameDefinition def = DefinitionManager.Instance.interactionDefinitions.paintingGameDefinition;

        // we want to use the definitionID as the quick hash of the object. In theory this should be the same for every object instance. And the SelfCareObjectState name comes from the same place, so we want these two strings to always match
        string hashID = gameObject.GetComponent<SelfCareMiniGame>().definitionID;
        SelfCareObjectState objectState = GameState.Instance.FindSelfCareObjectState(hashID.GetHashCode());
        SelfCareObjectState.CurrentCustomization currentCustomization = objectState.customizations.Find(x => x.type == CustomizationItemType.PaintingPainting);
        string customizationID = currentCustomization != null ? currentCustomization.customizationID : string.Empty;
        customizationIndex = def.customization.FindIndex(x => x.customizationID == customizationID);
        // A stored id that is not in the definition list falls back to the first painting.
        if (customizationIndex == -1)
        {
            customizationIndex = 0;
        }

        wall.color = GameFlowManager.Instance.GetWallColor();
        moodFeedback.color = wall.color;
        finishedPiece.GetComponent<Image>().sprite = def.customization[customizationIndex].painting;
        // Fades the full painting out over 0.33 s; StartSuccess sets its alpha back to 1.
        finishedPiece.GetComponent<Image>().CrossFadeAlpha(0.0f, 0.33f, false);

        ClearSlots();
        InitializeSlotsAndTiles(def.customization[customizationIndex].painting);

        feedbackTimer = 0f;
        currentTargetsFilled = 0;
        state = State.Active;
    }

    /// <summary>
    /// Each object is deactivated before Destroy because Destroy only takes effect at the end of
    /// the frame. Deactivating hides it at once and, for slots, runs
    /// PaintingSlotController.OnDisable, which clears currentTile.
    /// </summary>
    void ClearSlots()
    {
        eligibleSlots.Clear();
        for (int i = 0; i < slots.Count; ++i)
        {
            slots[i].SetActive(false);
            Destroy(slots[i]);
        }
        for (int i = 0; i < slotImages.Count; ++i)
        {
            slotImages[i].SetActive(false);
            Destroy(slotImages[i]);
        }
        for (int i = 0; i < tiles.Count; ++i)
        {
            tiles[i].SetActive(false);
            Destroy(tiles[i]);
        }

        slots.Clear();
        slotImages.Clear();
        tiles.Clear();
    }

    /// <summary>
    /// Builds a slices × slices grid of slot images, slots and tiles, links neighbours and targets,
    /// puts every tile but the last in its own slot, shuffles with simulated drags, and finally
    /// shows the placed tiles.
    /// </summary>
    void InitializeSlotsAndTiles(Sprite painting)
    {
        string hashID = gameObject.GetComponent<SelfCareMiniGame>().definitionID;
        SelfCareObjectState objectState = GameState.Instance.FindSelfCareObjectState(hashID.GetHashCode());
        // The number of past uses drives both the grid size and the shuffle length.
        int level = objectState.uses.Count;

        int slices = ChooseSlicesFromLevel(level);

        float dim = slices;
        // Positions are cell centres. With gridDimension 600 and slices 3, size is 200, x runs
        // -200, 0, 200 left to right, and y runs 200, 0, -200 top to bottom.
        float size = gridDimension / dim;
        float center = -1f * gridDimension / 2f + size / 2f;
        float start = gridDimension / 2f - size / 2f;

        // Slot Images
        for (int y = 0; y < slices; ++y)
        {
            for (int x = 0; x < slices; ++x)
            {
                float yPos = start - y * size;
                float xPos = center + x * size;
                GameObject imgSlot = Instantiate(slotImageTemplate, slotImageParent.transform);
                imgSlot.name = "Slot Image " + y + " " + x;
                imgSlot.transform.localPosition = new Vector3(xPos, yPos);
                RectTransform rt = imgSlot.transform as RectTransform;
                rt.sizeDelta = new Vector2(size, size);
                slotImages.Add(imgSlot);

                GameObject slot = Instantiate(slotTemplate, slotParent.transform);
                slot.name = "Slot " + y + " " + x;
                slot.transform.localPosition = new Vector3(xPos, yPos);
                rt = slot.transform as RectTransform;
                rt.sizeDelta = new Vector2(size, size);
                slots.Add(slot);
            }
        }

        // Tiles
        for (int y = 0; y < slices; ++y)
        {
            for (int x = 0; x < slices; ++x)
            {
                float yPos = start - y * size;
                float xPos = center + x * size;
                GameObject tile = Instantiate(tileTemplate, tileParent.transform);
                tile.name = "Tile " + y + " " + x;
                tile.transform.localPosition = new Vector3(xPos, yPos);
                RectTransform rt = tile.transform as RectTransform;
                rt.sizeDelta = new Vector2(size, size);
                tiles.Add(tile);
            }
        }

        // Determine Sister Slots and Current Slots
        int index = 0;
        for (int y = 0; y < slices; ++y)
        {
            for (int x = 0; x < slices; ++x, ++index)
            {
                GameObject slotObj = slots[index];
                PaintingSlotController slotController = slotObj.GetComponent<PaintingSlotController>();

                // Determine Slots. Sister Slot is above, left, right, or below. 
                if (y > 0)
                {
                    slotController.sisterSlots.Add(slots[index - slices]);
                }
                if (x > 0)
                {
                    slotController.sisterSlots.Add(slots[index - 1]);
                }
                if (x < slices - 1)
                {
                    slotController.sisterSlots.Add(slots[index + 1]);
                }
                if (y < slices - 1)
                {
                    slotController.sisterSlots.Add(slots[index + slices]);
                }

                // Assign Images
                GameObject imageObj = slotImages[index];
                slotController.slotImage = imageObj;

                // Initialize Tiles, Target Tiles, and Starting Tiles.
                GameObject tileObj = tiles[index];
                PaintingTileController tileController = tileObj.GetComponent<PaintingTileController>();
                // The tile at the same index is this slot's correct tile, and each side keeps a
                // reference to the other.
                slotController.targetTile = tileObj;
                tileController.targetSlot = slotController;

                // Initialize Current Tile Settings
                Image tileImage = tileObj.GetComponent<Image>();
                tileImage.material = tileMaterial;

                // The row argument is flipped, so grid row y = 0 (the top, highest yPos) asks for
                // slice row slices - 1.
                Sprite slice = TextureSlicer.Slice(painting.texture, slices, x, slices - y - 1);
                slotObj.SetActive(true);
                // ActivateSlot shows the slot image and hides the tile, so tiles stay hidden until
                // ActivateTarget below.
                slotController.ActivateSlot(slice);
            }
        }


        // Determine Slot's Current Tile, but we are going to exclude the bottom right tile (the last tile) for a puzzle move.
        index = 0;
        List<GameObject> eligibleMoveSlots = new List<GameObject>(slots);
        for (int y = 0; y < slices; ++y)
        {
            for (int x = 0; x < slices; ++x, ++index)
            {
                // Skips index slices * slices - 1, leaving that slot empty as the gap the first
                // move slides into; its tile never gets a currentSlot.
                if (y == (slices - 1) && x == (slices - 1))
                {
                    continue;
                }
                GameObject slot = slots[index];
                PaintingSlotController stateSlot = slot.GetComponent<PaintingSlotController>();
                GameObject tile = tiles[index];
                PaintingTileController stateTile = tile.GetComponent<PaintingTileController>();
                stateSlot.currentTile = tile;
                stateTile.currentSlot = stateSlot;
                // Snaps the tile onto its slot, so before shuffling the board is solved apart from
                // the gap.
                tile.transform.localPosition = slot.transform.localPosition;
            }
        }

        // Jumble the tiles a random amount based on the mood.
        int moves = ChooseMovesFromLevel(level, slices);
        for (int i = 0; i < moves; ++i)
        {
            GameObject activeTile = null;
            while (activeTile == null)
            {
                // Random.Range with int arguments excludes the upper bound, so the last tile (the
                // gap's own tile) is never picked. Picks repeat until one reports CanDrag.
                int tileIndex = UnityEngine.Random.Range(0, tiles.Count - 1);
                GameObject tileObj = tiles[tileIndex];
                PaintingTileController tileController = tileObj.GetComponent<PaintingTileController>();
                bool canDrag = tileController.CanDrag();
                if (canDrag)
                {
                    activeTile = tileObj;
                }
            }
            activeTile.GetComponent<PaintingTileController>().SimulateDrag();
        }


        // Find out if the slots are all full. If so, drop a tile.
        bool everyTarget = true;
        // The loop stops before the last slot, which is the gap. If the shuffle left every other
        // tile in place, one more simulated move keeps the board from starting solved.
        for (int i = 0; i < slots.Count - 1; ++i)
        {
            GameObject slot = slots[i];
            PaintingSlotController slotController = slot.GetComponent<PaintingSlotController>();
            if (!slotController.IsTargetFilled())
            {
                everyTarget = false;
                break;
            }
        }
        if (everyTarget)
        {
            GameObject activeTile = null;
            while (activeTile == null)
            {
                int tileIndex = UnityEngine.Random.Range(0, tiles.Count - 1);
                GameObject tileObj = tiles[tileIndex];
                PaintingTileController tileController = tileObj.GetComponent<PaintingTileController>();
                bool canDrag = tileController.CanDrag();
                if (canDrag)
                {
                    activeTile = tileObj;
                }
            }
            activeTile.GetComponent<PaintingTileController>().SimulateDrag();
        }

        // Activate all of their targets
        for (int i = 0; i < slots.Count - 1; ++i)
        {
            GameObject obj = slots[i];
            obj.GetComponent<PaintingSlotController>().ActivateTarget();
        }
    }

    /// <summary>
    /// Grid size by use count: 0–2 uses give 2×2, 3–19 give 3×3, and 20 or more give 4×4.
    /// </summary>
    int ChooseSlicesFromLevel(int level)
    {
        const int simpleCount = 2;
        const int normalCount = 3;
        const int hardCount = 4;
        const int hardThreshold = 20;

        if (level < 3)
        {
            return simpleCount;
        }
        else if (level < hardThreshold)
        {
            return normalCount;
        }
        else
        {
            return hardCount;
        }
    }

    /// <summary>
    /// Scales a move count by mood, then caps it at level + 2. Since slices is at least 2, each
    /// listed mood formula gives at least level + 2, so those moods return level + 2. For example,
    /// level 5, slices 3 and NeutralMood give 3 + 2*5*3 = 33, which is capped to 7. A mood value
    /// not listed keeps moves = slices, giving min(level + 2, slices).
    /// </summary>
    int ChooseMovesFromLevel(int level, int slices)
    {
        SelfCareState.MoodLevel mood = GameState.Instance.state.CalculateCurrentMoodLevel();
        int moves = slices;
        switch (mood)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                moves = slices + level;
                break;
            case SelfCareState.MoodLevel.GoodMood:
                moves = slices + level * slices;
                break;
            case SelfCareState.MoodLevel.NeutralMood:
                moves = slices + 2 * level * slices;
                break;
            case SelfCareState.MoodLevel.BadMood:
                moves = slices + 4 * level * slices;
                break;
            case SelfCareState.MoodLevel.VeryBadMood:
                moves = slices + 10 * level * slices;
                break;
        }
        moves = Mathf.Min(level + 2, moves);
        return moves;
    }

    // Check Win Condition
    public bool CheckDone()
    {
        // Quick check of all slots to ensure they have a tile and a proper image.
        for (int i = 0; i < slots.Count - 1; ++i)
        {
            // Ends before the last slot, which stays the gap; the puzzle is done when every other
            // slot holds its own tile. PaintingSlotController.OnDrop calls this right after each
            // accepted drop.
            GameObject slotObj = slots[i];
            PaintingSlotController activeSlotController = slotObj.GetComponent<PaintingSlotController>();
            if (!activeSlotController.IsTargetFilled())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Polls every slot except the gap each frame, counting correct ones the same way CheckDone
    /// does. Any change in that count, up or down, restarts the feedback timer with a value
    /// recomputed from the new count.
    /// </summary>
    private void UpdateActive()
    {
        // Check Win Condition
        bool done = true;
        int currentFilled = 0;
        for (int i = 0; i < slots.Count - 1; ++i)
        {
            GameObject slotObj = slots[i];
            PaintingSlotController activeSlotController = slotObj.GetComponent<PaintingSlotController>();
            if (!activeSlotController.IsTargetFilled())
            {
                done = false;
            }
            else
            {
                currentFilled++;
            }
        }

        // Do Mood Feedback
        if (currentFilled > currentTargetsFilled)
        {
            currentTargetsFilled = currentFilled;
            feedbackTimer = SelfCareUtil.MOOD_FEEDBACK_TIME;
            // With mood 50 and the count rising to 2, the overlay shows 50 + 2 * 15 = 80 for
            // MOOD_FEEDBACK_TIME.
            currentMoodFeedback = GameState.Instance.state.GetMood() + (float)currentFilled * CalculateFeedbackBoost();
        }
        else if (currentFilled < currentTargetsFilled)
        {
            currentTargetsFilled = currentFilled;
            feedbackTimer = SelfCareUtil.MOOD_FEEDBACK_TIME;
            currentMoodFeedback = GameState.Instance.state.GetMood() + (float)currentFilled * CalculateFeedbackBoost();
        }

        // Start Success!
        if (done)
        {
            // StartSuccess switches the state away from Active, so this fires once.
            StartSuccess();
        }
    }

    void StartSuccess()
    {
        successAnimationTimer = 0f;

        AudioManager.Instance.PlayInteractionSoundsB(finalSuccessClip , finalSuccessVolume);

        // Hide the tiles
        int tileCount = tiles.Count;
        // Tiles are hidden and the finished painting is shown in their place, using tileMaterial
        // so UpdateSuccess animates it.
        for (int i = 0; i < tileCount; ++i)
        {
            GameObject tile = tiles[i];
            tile.SetActive(false);
        }

        // Animate
        finishedPiece.GetComponent<CanvasRenderer>().SetAlpha(1f);
        finishedPiece.GetComponent<Image>().material = tileMaterial;

        // Success
        state = State.Success;
    }

    /// <summary>
    /// Over the first 1.5 s the painting is blended toward white and eased back, and 0.5 s later
    /// the game finishes as a success. successAnimationTimer grows only after the blend is set, so
    /// the first frame uses 0.
    /// </summary>
    private void UpdateSuccess()
    {
        const float WAVE_START = 0f;
        const float WAVE_END = 1.5f;
        if (successAnimationTimer < WAVE_END)
        {
            // Lerp sequenced t's for the animations.
            float y = Mathf.InverseLerp(WAVE_START, WAVE_END, successAnimationTimer);
            // waveDirectT stays 1 until y reaches 0.1 (0.15 s), then falls linearly to 0 at 1.5 s,
            // so _BlendT goes from 0.6 to 0. At 0.825 s, y is 0.55, waveDirectT is 0.5 and _BlendT
            // is 0.3.
            float waveDirectT = 1f - Mathf.InverseLerp(0.1f, 1f, y);
            
            // Color Wave
            tileMaterial.SetColor("_BlendColor", Color.white);
            tileMaterial.SetFloat("_BlendT", waveDirectT * 0.6f);
        }
        else
        {
            tileMaterial.SetFloat("_BlendT", 0f);
        }

        float deltaTime = Time.deltaTime;
        // Finishing happens 2.0 s after StartSuccess.
        float lastUpdate = WAVE_END + 0.50f;
        successAnimationTimer += deltaTime;
        if (successAnimationTimer >= lastUpdate)
        {
            SelfCareMiniGame miniGameComponent = GetComponent<SelfCareMiniGame>();
            miniGameComponent.FinishMiniGame(true, miniGameComponent._firstRound);
            // A close during Success before this point takes the other branch of OnCloseButton
            // instead.
            state = State.Wait;
        }
    }

    /// <summary>
    /// Returns the fixed per-tile boost of 15.
    /// </summary>
    float CalculateFeedbackBoost()
    {
        return FEEDBACK_BOOST;
    }
}
