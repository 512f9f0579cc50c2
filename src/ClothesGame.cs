/*
 * Runs a tile-matching minigame on a grid of clothes tiles. Initialization builds a board whose
 * row count grows with the object's recorded uses, marks some tiles as tissue tiles (more of them
 * in worse moods), and gives the rest a color group, a blended color and a clothes sprite. Pointer
 * callbacks drive a small state machine: pressing an idle tile starts Collecting, entering a
 * same-group neighbour extends the chain or steps it back, and TryStopCollecting marks the chain
 * Collected. StartActiveCondensing then swaps collected tiles with uncollected ones above them,
 * and Update animates this for CONDENSE_TIME. Once no idle or active tile remains, StartSuccess
 * finishes the minigame; the fields activeTile, pointerTile, collectingTiles and line carry the
 * chain between these steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using rand = UnityEngine.Random;
using UnityEngine.EventSystems;

public class ClothesGame : MonoBehaviour, IDropHandler, IPointerUpHandler {

    /// <summary>
    /// Update dispatches only WaitToInitialize, Initialize and Active. In Success, Cancel and the
    /// serialized default Wait, it runs only the mood feedback.
    /// </summary>
    [Serializable]
    public enum State {
        WaitToInitialize,
        Initialize,
        Active,
        Success,
        Cancel,
        Wait
    }

    [Serializable]
    public class HighlightColor {
        public Color colorA = default(Color);
        public Color colorB = default(Color);
        public Color colorC = default(Color);
    }

    /// <summary>
    /// Threshold in seconds for the quick-tap branch of TryStopCollecting, which compares
    /// collectTime against it.
    /// </summary>
    static float COLLECT_TIME = 0f;
    /// <summary>
    /// Seconds of collecting before DimIneligibleTiles runs, once per press, from
    /// UpdateActiveCollecting.
    /// </summary>
    static float DIM_DELAY = 0.12f;
    /// <summary>
    /// Length of one condense animation. condenseTimer counts down from it, and it is also passed
    /// to Condense as the total duration.
    /// </summary>
    static float CONDENSE_TIME = 0.33f;
    /// <summary>
    /// Mood added per chained tile for the temporary feedback: a mood of 40 with 3 tiles in
    /// collectingTiles shows 40 + 3 * 15 = 85.
    /// </summary>
    static float FEEDBACK_BOOST = 15f;
    /// <summary>
    /// Count of condense passes since the last initialize. Being static, every instance shares it.
    /// </summary>
    static int counter = 0;

    /// <summary>
    /// With the fixed five columns in CreateTiles, the wide width is the one chosen, giving tiles
    /// 580 / 5 = 116 units across.
    /// </summary>
    static float BOARD_WIDTH_NARROW = 480f;
    static float BOARD_WIDTH_WIDE = 580f;

    /// <summary>
    /// Local anchor of the board. With the wide width, the left edge is at x = 60 - 290 = -230.
    /// </summary>
    static Vector3 BOARD_BOTTOM_CENTER = new Vector3(60f, 216f, 0f);

    /// <summary>
    /// When a single tile is collected, _midInteraction becomes true only if the object's totalUses
    /// equals this number.
    /// </summary>
    [Header("Tutorial"), SerializeField] int midInteractionCollectionCount = 6;

    /// <summary>
    /// OnEnable sets WaitToInitialize, Start sets Initialize, and UpdateInitialize moves to Active.
    /// </summary>
    [SerializeField] State state = State.Wait;

    /// <summary>
    /// Sub-states while state is Active: Idle waits for a press, Collecting is while a chain is
    /// traced, and Condensing is while swapped tiles animate.
    /// </summary>
    [Serializable]
    public enum ActiveState {
        Idle,
        Collecting,
        Condensing
    }
    
    /// <summary>
    /// Indexed by row number in CreateTiles, whose rows run up to 5, so this list needs at least
    /// six templates.
    /// </summary>
    [SerializeField] public List<GameObject> clothesTileBackgroundTemplates = new List<GameObject>();

    /// <summary>
    /// Sprites for tissue tiles. ChooseEligibleTissues draws distinct ones from this pool.
    /// </summary>
    [SerializeField] List<Sprite> tissueImages = new List<Sprite>();
    [SerializeField] ColorGroup tissueColorGroup = new ColorGroup();

    /// <summary>
    /// Pool of clothes sprites. ChooseEligibleClothes draws up to one distinct sprite per tile.
    /// </summary>
    [SerializeField] List<Sprite> clothesImages = new List<Sprite>();
    [SerializeField] float clothesScale = 1f;

    [Header("Mood Feedback"), SerializeField] Image moodFeedback;
    [SerializeField] Image boostMoodFeedback;

    [Header("Clothes"), SerializeField] public GameObject clothesTileTemplate;
    /// <summary>
    /// Row-major list, index = row * 5 + col, where list row 0 is the highest row on screen.
    /// CreateTiles rebuilds it in place.
    /// </summary>
    List<GameObject> clothesTiles = new List<GameObject>();
    /// <summary>
    /// Draws the traced chain. SetActiveTile rebuilds its points, and TryStopCollecting and
    /// UpdateInitialize hide it.
    /// </summary>
    [SerializeField] UILineRenderer line;

    /// <summary>
    /// Used only to pick the default melody for the pitch of the success clip.
    /// </summary>
    [SerializeField] int rowCount;

    [Header("Particles"), SerializeField] ParticleSystem dustPopParticles;

    [Header("Audio"), SerializeField] AudioClip finalSuccessClip;
    [SerializeField] float finalSuccessVolume;
    [SerializeField] AudioClip activeClip;
    [SerializeField] float activeVolume;

    /// <summary>
    /// Tiles already in the chain, in trace order, not counting the head in activeTile. The last
    /// entry is the one TryRevertToTile steps back to.
    /// </summary>
    List<GameObject> collectingTiles = new List<GameObject>();
    /// <summary>
    /// -1 outside a press. It is reset to 0 when collecting starts and advanced every frame while
    /// Collecting.
    /// </summary>
    float collectTime = -1f;

    /// <summary>
    /// Tile currently under the pointer, or null after the pointer leaves a tile.
    /// </summary>
    GameObject pointerTile;

    /// <summary>
    /// Head of the chain being traced, or null when no press is in progress.
    /// </summary>
    GameObject activeTile;
    /// <summary>
    /// Color group of the head, cached for DimIneligibleTiles.
    /// </summary>
    int activeColorGroupID;
    


    /// <summary>
    /// Tiles swapped by the last StartActiveCondensing, animated until condenseTimer runs out.
    /// </summary>
    List<GameObject> condensingTiles = new List<GameObject>();
    float condenseTimer;

    /// <summary>
    /// Shown instead of the real mood while feedbackTimer is positive.
    /// </summary>
    public float currentMoodFeedback;
    float feedbackTimer;

    /// <summary>
    /// Index into the definition's customization list. UpdateInitialize sets it, falling back to 0.
    /// </summary>
    [Header("Debug"), SerializeField] int customizationIndex;

    float successTimer;

    [SerializeField] ActiveState activeState;

    public float GetClothesScale() {
        return clothesScale;
    }
    
    /// <summary>
    /// Subscribed to OnCloseInteraction in OnEnable. It acts only while Active, so a close during
    /// success or a repeated close does nothing.
    /// </summary>
    public void OnCloseButton() {
        // cancel minigame
        if (state != State.Active) return;
        state = State.Cancel;
        activeState = ActiveState.Idle;
        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        miniGame.CancelMiniGame();
    }

    /// <summary>
    /// Only index 0, the wardrobe, opens customization options; other indices are ignored.
    /// </summary>
    public void OnCustomizationButton(int index) {
        switch (index) {
            case 0:
                GameFlowManager.Instance.StartInteractionCustomizationOptions(CustomizationItemType.ClothesWardrobe, "Wardrobe");
                break;
        }
    }

    /// <summary>
    /// Registered in Start as the minigame's settings callback. It returns one entry with the
    /// wardrobe customization ID, so customizationIndex must already be valid.
    /// </summary>
    public Dictionary<string, object> GetCustomizationSettings() {
        ClothesGameDefinition clothesGameDefinition = DefinitionManager.Instance.interactionDefinitions.clothesGameDefinition;
        ClothesGameDefinition.CustomizationDefinition customizationDefinition = clothesGameDefinition.customization[customizationIndex];
        Dictionary<string, object> customizationSettings = new Dictionary<string, object>();
        customizationSettings.Add("clothesWardrobe", customizationDefinition.customizationID);
        return customizationSettings;
    }

    void Start() {
        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        miniGame.GetCustomizationSettings += GetCustomizationSettings;

        // Brings canvas layout up to date before UpdateInitialize builds and positions the board.
        Canvas.ForceUpdateCanvases();

        state = State.Initialize;
        UpdateInitialize();
    }

    private void OnEnable() {

        // Show tutorial message (if needed)
        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        // The tutorial stays needed until a chain of two or more tiles has been collected, which
        // sets clothesTraced.
        miniGame._tutorialNeeded = !GameState.Instance.state.clothesTraced;

        GameFlowManager.Instance.ClearCurrentInteraction();
        GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;
        InteractionMenu menu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren<InteractionMenu>();
        menu.Clear();
        menu.OnInteractionCustomization += OnCustomizationButton;
        menu.OnInteractionTutorial += base.gameObject.GetComponent<SelfCareMiniGame>().ShowTutorial;
        menu.SetCustomization(0, "Wardrobe");

        // On the first enable, Start overrides this at once. On a later re-enable, Update steps
        // WaitToInitialize, then Initialize, then UpdateInitialize over two frames, rebuilding the
        // board.
        state = State.WaitToInitialize;
    }

    void Update() {
        // Pausing freezes play but not initialization, so a paused board is still built.
        if (gameObject.GetComponent<SelfCareMiniGame>()._pauseMiniGame && state != State.WaitToInitialize && state!=State.Initialize) {
            return;
        }
        // Runs every frame before dispatch, including in Success and Cancel.
        DoMoodFeedback();
        switch (state) {
            case State.WaitToInitialize:
                UpdateWaitToInitialize();
                break;
            case State.Initialize:
                UpdateInitialize();
                break;
            case State.Active:
                UpdateActive();
                break;
        }
    }

    /// <summary>
    /// Recording the tile first lets TryCollectTile check it against the head's neighbours.
    /// </summary>
    public void OnPointerEnterTile(GameObject tile) {
        pointerTile = tile;
        TryCollectTile();
    }

    public void OnPointerExitTile(GameObject tile, ClothesTileState tileState) {
        // A null pointerTile makes TryStartCollecting refuse and makes TryStopCollecting treat the
        // release as off the head.
        pointerTile = null;
    }

    /// <summary>
    /// Starts a chain only from an idle tile that is the one under the pointer. It plays activeClip
    /// at the base pitch and starts the dim timer.
    /// </summary>
    public void TryStartCollecting(GameObject tile, ClothesTileState tileState) {
        if (state != State.Active) return;
        if (activeState != ActiveState.Idle) return;
        if (pointerTile == null || pointerTile != tile) return;
        if (tileState != ClothesTileState.Idle) return;
        collectingTiles.Clear();
        SetActiveTile(pointerTile);
        if (activeClip != null) AudioManager.Instance.PlayInteractionSoundsA(activeClip, activeVolume, AudioUtil.CalculatePitchFromNote(0, 0));
        collectTime = 0f;
        activeState = ActiveState.Collecting;
    }

    public void OnDrop(PointerEventData eventData) {
    }

    public void OnPointerUp(PointerEventData eventData) {
    }

    public void TryStopCollecting() {
        if (state != State.Active) return;
        if (activeState != ActiveState.Collecting) return;

        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();


        // If pointer down and up on the same tile, collect tile quickly
        if (collectingTiles.Count == 0 && collectTime < COLLECT_TIME) {
            collectTime = -1f;
            ClearActiveTile();
            RestoreTileColors();
            StartActiveCondensing();
            return;
        }
        
        // A press released on a different tile without extending the chain collects nothing. The
        // head goes back to idle, but condensing still runs so activeState returns to Idle or
        // success.
        collectTime = -1f;
        if (collectingTiles.Count == 0 && pointerTile != activeTile){
            ClearActiveTile();
            RestoreTileColors();
            StartActiveCondensing();
            return;
        }

        // Adds the head so the whole chain is collected. For example, pressing A and dragging
        // through B to C leaves [A, B] plus the head C, so three tiles are collected; a tap
        // released on the same tile collects just that one.
        collectingTiles.Add(activeTile);

        foreach(GameObject t in collectingTiles) {
            ClothesTileController controller = t.GetComponent<ClothesTileController>();
            controller.SetCollected();
        }
        // Only chains longer than one tile count as traced, which persistently ends the tutorial.
        // A single tile instead updates the _midInteraction flag.
        if (collectingTiles.Count > 1) {
            GameState.Instance.state.clothesTraced = true;
            miniGame._tutorialNeeded = false;
        } else {
            // This local named state hides the state field for the rest of the block.
            SelfCareObjectState state =
               GameState.Instance.FindSelfCareObjectState(miniGame.definitionID.GetHashCode());
            miniGame._midInteraction =state.totalUses == midInteractionCollectionCount;
        }

        RestoreTileColors();
        if (finalSuccessClip != null && collectingTiles.Count > 1) {
            // Pitch comes from the head tile's note (0 for the bottom row) within the default
            // melody for rowCount, with an offset of -7.
            AudioManager.Instance.PlayInteractionSoundsA(finalSuccessClip, finalSuccessVolume, MelodyUtil.CalculatePitchInMelody(MelodyUtil.GetDefaultMelody(rowCount), activeTile.GetComponent<ClothesTileController>().note, -7));
        }
        activeTile = null;
        // Hides and empties the line until the next press rebuilds it.
        if (line.IsActive()) {
            line.gameObject.SetActive(false);
            line.points = null;
        }
        
        StartActiveCondensing();
    }

    /// <summary>
    /// Undoes dimming on every tile that is not Collected, including tiles that were never dimmed.
    /// </summary>
    void RestoreTileColors() {
        foreach (GameObject t in clothesTiles) {
            ClothesTileController c = t.GetComponent<ClothesTileController>();
            if (c.GetState() == ClothesTileState.Collected) continue;
            c.RestoreColor();
        }
    }

    void DoMoodFeedback() {

        feedbackTimer -= Time.deltaTime;
        // While feedbackTimer runs, the boosted chain value set by CollectTile or TryRevertToTile
        // is shown; afterwards, the live mood is shown.
        float mood = feedbackTimer > 0f ? currentMoodFeedback : GameState.Instance.state.GetMood();
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        float feedbackBoost = DefinitionManager.Instance.moodDefinition.boostAlphaMultiplier.GetValue(moodLevel);
        SelfCareUtil.DoMoodFeedback(moodFeedback, boostMoodFeedback, mood, feedbackBoost, 1.0f, 0.25f, false);
    }

    void UpdateWaitToInitialize() {
        state = State.Initialize;
    }

    void UpdateInitialize() {
        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        // Its hash code is the key for finding this object's saved state.
        string instanceId = miniGame.definitionID;

        // Lookup current customization index
        ClothesGameDefinition clothesGameDefinition = DefinitionManager.Instance.interactionDefinitions.clothesGameDefinition;
        SelfCareObjectState selfCareObjectState = GameState.Instance.FindSelfCareObjectState(instanceId.GetHashCode());
        SelfCareObjectState.CurrentCustomization currentCustomization = selfCareObjectState.customizations.Find(x => x.type == CustomizationItemType.ClothesWardrobe);
        // A missing wardrobe entry or an ID not in the definition falls back to the first
        // customization.
        string currentCustomizationID = currentCustomization != null ? currentCustomization.customizationID : string.Empty;
        customizationIndex = clothesGameDefinition.customization.FindIndex(x => x.customizationID == currentCustomizationID);
        if (customizationIndex == -1) {
            customizationIndex = 0;
        }

        // The number of recorded uses is the difficulty level: it sets the row count, the tissue
        // count, the sprite variety and the color spread.
        int level = selfCareObjectState.uses.Count;

        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();

        // Passes the field itself, so the old tiles are destroyed and the list is refilled.
        CreateTiles(level, clothesTiles);

        // Tissue tiles are drawn from this copy without replacement, so a tile is never both a
        // tissue tile and a clothes tile.
        List<GameObject> tilesRemaining = new List<GameObject>();
        tilesRemaining.AddRange(clothesTiles);

        int tissueCount = CalculateTissueCount(moodLevel, level, clothesTiles.Count);
        List<Sprite> tissues = ChooseEligibleTissues(level);

        for (int i = 0; i < tissueCount; i++) {
            int idx = rand.Range(0, tilesRemaining.Count);
            GameObject tile = tilesRemaining[idx];
            tilesRemaining.RemoveAt(idx);
            // If tissueCount is positive, tissueImages must be non-empty, or this index is out of
            // range.
            int imageIdx = rand.Range(0, tissues.Count);
            Color color = ChooseColor(level, tissueColorGroup.colors);

            ClothesTileController controller = tile.GetComponent<ClothesTileController>();
            controller.SetDisabled(color, tissues[imageIdx]);
        }

        List<Sprite> clothes = ChooseEligibleClothes(level, clothesTiles.Count);

        // Groups are drawn at random from the current customization and then shuffled before being
        // assigned per tile.
        List<ColorGroup> colorGroups = ChooseEligibleColorGroups(moodLevel, level, customizationIndex, clothesTiles.Count);
        SelfCareUtil.ShuffleList<ColorGroup>(colorGroups);

        for (int i = 0; i < tilesRemaining.Count; i++) {
            ClothesTileController controller = tilesRemaining[i].GetComponent<ClothesTileController>();
            int ccIndex = SelfCareUtil.ChooseWeightedIndex(colorGroups.Count);
            Color color = ChooseColor(level, colorGroups[ccIndex].colors);
            int idx = rand.Range(0, clothes.Count);
            // SetIdle stores the group ID that TryCollectTile and DimIneligibleTiles compare.
            controller.SetIdle(colorGroups[ccIndex].ID, color, clothes[idx]);
        }

        line.points = null;
        line.gameObject.SetActive(false);

        feedbackTimer = 0f;

        counter = 0;

        state = State.Active;
        activeState = ActiveState.Idle;
    }

    /// <summary>
    /// Destroys the previous tiles and their backgrounds, lays out boardRowCount rows of five at
    /// the bottom of a six-row grid, and then links each tile to its neighbours.
    /// </summary>
    void CreateTiles(int level, List<GameObject> clothesTiles) {

        foreach (GameObject clothesTile in clothesTiles) {
            ClothesTileController controller = clothesTile.GetComponent<ClothesTileController>();
            GameObject.DestroyObject(controller.background);
            GameObject.DestroyObject(clothesTile);
        }

        clothesTiles.Clear();

        int boardHighCount = 6;
        // Six rows is the cap, and a level below 6 gives 2 rows.
        int boardRowCount = CalculateRowCount(level, boardHighCount);
        int boardWideCount = 5;
        float boardWidth = boardWideCount >= 5 ? BOARD_WIDTH_WIDE : BOARD_WIDTH_NARROW;

        // With the wide width this is (-230, 216, 0).
        Vector3 bottomLeft = new Vector3(BOARD_BOTTOM_CENTER.x - boardWidth / 2f, BOARD_BOTTOM_CENTER.y, BOARD_BOTTOM_CENTER.z);
        float tileSize = boardWidth / boardWideCount;

        // Tile templates are taken as 120 units across, so backgrounds scale by 116 / 120.
        float scale = tileSize / 120f;

        // CREATE BACKGROUND TILES
        GameObject backgroundTilesRoot = gameObject.transform.Find("Background Tiles").gameObject;
        // Starts at 6 - boardRowCount so the board fills the lowest rows. With 2 rows, only rows 4
        // and 5 are created, using background templates 4 and 5.
        for (int row = boardHighCount - boardRowCount; row < boardHighCount; row++) {
            for (int col = 0; col < boardWideCount; col++) {
                GameObject newTileBack = GameObject.Instantiate<GameObject>(clothesTileBackgroundTemplates[row]);
                newTileBack.name = string.Format("Clothes Tile Background Inst {0} {1:D2}", row, col);
                newTileBack.transform.SetParent(backgroundTilesRoot.transform, false);
                // Each background sits 41 units above its tile, and row r is r * 116 units below
                // the anchor.
                newTileBack.transform.localPosition = bottomLeft + new Vector3(col * tileSize, 41f - row * tileSize, 0);
                newTileBack.transform.localScale *= scale;
                newTileBack.SetActive(true);
                Transform child = newTileBack.transform.GetChild(0);
                if (child != null) {
                    child.gameObject.SetActive(true);
                }

                GameObject newTile = GameObject.Instantiate<GameObject>(clothesTileTemplate);
                newTile.name = string.Format("Clothes Tile Inst {0} {1:D2}", row, col);
                newTile.transform.SetParent(gameObject.transform, false);
                newTile.transform.localPosition = bottomLeft + new Vector3(col * tileSize, ((0 - row)) * tileSize, 0);
                ClothesTileController controller = newTile.GetComponent<ClothesTileController>();
                controller.background = newTileBack;
                // The bottom row gets note 0, and each row above gets one more.
                controller.note = boardHighCount - 1 - row;
                newTile.SetActive(true);

                clothesTiles.Add(newTile);
            }
        }

        // Rows here count within the list, 0 being the highest created row, so tileAbove is one
        // list row earlier and is null for the top row.
        for (int row = 0; row < boardRowCount; row++) {
            for (int col = 0; col < boardWideCount; col++) {
                GameObject tile = clothesTiles[row * boardWideCount + col];
                ClothesTileController controller = tile.GetComponent<ClothesTileController>();
                controller.tileAbove = (row > 0 ? clothesTiles[(row - 1) * boardWideCount + col] : null);
                controller.sisters = new List<GameObject>();
                // Sisters are the up to eight surrounding tiles, including diagonals, inside the
                // board. A corner has 3, an edge tile 5 and an interior tile 8.
                for (int r = row - 1; r <= row + 1; r++) {
                    for (int c = col - 1; c <= col + 1; c++) {
                        if ((col == c) && (row == r)) continue;
                        if (c < 0 || c >= boardWideCount || r < 0 || r >= boardRowCount) continue;
                        controller.sisters.Add(clothesTiles[r * boardWideCount + c]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the count by mood as a fraction of the tiles, with a minimum of one, then applies level
    /// limits. For 10 tiles in a bad mood this gives 10 / 2 = 5, capped at 10 / 3 = 3 at level 3;
    /// there are none below level 2.
    /// </summary>
    int CalculateTissueCount(SelfCareState.MoodLevel moodLevel, int level, int tileCount) {
        int tissueCount = 0;
        switch (moodLevel) {
            case SelfCareState.MoodLevel.VeryGoodMood:
                tissueCount = 1;
                break;
            case SelfCareState.MoodLevel.GoodMood:
                tissueCount = tileCount / 8;
                break;
            case SelfCareState.MoodLevel.NeutralMood:
                tissueCount = tileCount / 4;
                break;
            case SelfCareState.MoodLevel.BadMood:
                tissueCount = tileCount / 2;
                break;
            case SelfCareState.MoodLevel.VeryBadMood:
                tissueCount = tileCount*3/4;
                break;
        }
        if (tissueCount <= 0) {
            tissueCount = 1;
        }
        if (level < 2) {
            tissueCount = 0;
        } else if (level < 4) {
            tissueCount = Mathf.Min(tileCount / 3, tissueCount);
        }
        return tissueCount;
    }

    /// <summary>
    /// Variety grows with level, capped by the pool size: level 7 gives 7 / 3 + 1 = 3 distinct
    /// sprites.
    /// </summary>
    List<Sprite> ChooseEligibleTissues(int level) {
        List<Sprite> tissues = new List<Sprite>();
        int tissueTypeCount = level / 3 + 1;
        List<Sprite> tissueTypes = new List<Sprite>();
        tissueTypes.AddRange(tissueImages);
        for (int i = 0; i < tissueTypeCount && tissueTypes.Count > 0; i++) {
            int idx = rand.Range(0, tissueTypes.Count);
            Sprite tissue = tissueTypes[idx];
            tissueTypes.RemoveAt(idx);
            tissues.Add(tissue);
        }
        return tissues;
    }

    /// <summary>
    /// Draws distinct sprites without replacement. CalculateClothesCount returns the tile count, so
    /// the pool size is the real limit.
    /// </summary>
    List<Sprite> ChooseEligibleClothes(int level, int tileCount) {
        List<Sprite> clothes = new List<Sprite>();
        int clothesTypesCount = CalculateClothesCount(level, tileCount);
        List<Sprite> clothesTypes = new List<Sprite>();
        clothesTypes.AddRange(clothesImages);
        for (int i = 0; i < clothesTypesCount && clothesTypes.Count > 0; i++) {
            int idx = rand.Range(0, clothesTypes.Count);
            Sprite cl = clothesTypes[idx];
            clothesTypes.RemoveAt(idx);
            clothes.Add(cl);
        }
        return clothes;
    }

    
    /// <summary>
    /// The mood gives one to three groups, and below level 2 there is always one. The count is
    /// capped by the number of groups in the current customization.
    /// </summary>
    List<ColorGroup> ChooseEligibleColorGroups(SelfCareState.MoodLevel moodLevel, int level, int customizationIndex, int tileCount) {
        ClothesGameDefinition clothesGameDefinition = DefinitionManager.Instance.interactionDefinitions.clothesGameDefinition;
        List<ColorGroup> colorGroups = new List<ColorGroup>();
        int colorGroupsCount = CalculateColorGroupCount(moodLevel, level, tileCount);
        List<ColorGroup> colorGroupTypes = new List<ColorGroup>();
        colorGroupTypes.AddRange(clothesGameDefinition.customization[customizationIndex].clothesColorGroups);
        for (int i = 0; i < colorGroupsCount && colorGroupTypes.Count > 0; i++) {
            int idx = rand.Range(0, colorGroupTypes.Count);
            ColorGroup cg = colorGroupTypes[idx];
            colorGroupTypes.RemoveAt(idx);
            colorGroups.Add(cg);
        }
        return colorGroups;
    }

    /// <summary>
    /// Blends two adjacent colors at a random point. Unity's int Range excludes the maximum, so
    /// with a count of 1 the pair is always colors 0 and 1, and the array needs at least two
    /// colors. At level 9 the count is 3, so the pair is (0,1) or (1,2).
    /// </summary>
    Color ChooseColor(int level, UnityEngine.Color[] colors) {
        int colorTypesCount = CalculateColorCount(level, colors.Length);
        int colorIdx = rand.Range(0, colorTypesCount - 1);
        Color colorA = colors[colorIdx];
        Color colorB = colors[colorIdx + 1];
        float c = rand.Range(0f, 1f);
        return Color.Lerp(colorA, colorB, c);
    }
    
    /// <summary>
    /// Levels 0 to 5 give 2 rows, 6 to 8 give 3, and 9 to 11 give 4. From 12, rows are (level - 12)
    /// / 6 + 5, so level 18 reaches the cap of 6.
    /// </summary>
    int CalculateRowCount(int level, int max) {
        if (level < 6) return 2;
        return Mathf.Min(level < 12 ? (level - 3) / 3 + 2 : (level - 12) / 6 + 5, max);
    }

    int CalculateClothesCount(int level, int tileCount) {
        return tileCount;
    }

    int CalculateColorGroupCount(SelfCareState.MoodLevel moodLevel, int level, int tileCount) {
        int colorGroupCount = 0;
        switch (moodLevel) {
            case SelfCareState.MoodLevel.VeryGoodMood:
                colorGroupCount = 1;
                break;
            case SelfCareState.MoodLevel.GoodMood:
                colorGroupCount = 2;
                break;
            case SelfCareState.MoodLevel.NeutralMood:
                colorGroupCount = 2;
                break;
            case SelfCareState.MoodLevel.BadMood:
                colorGroupCount = 3;
                break;
            case SelfCareState.MoodLevel.VeryBadMood:
                colorGroupCount = 3;
                break;
        }
        if (colorGroupCount <= 0) {
            colorGroupCount = 1;
        }
        if (level < 2) {
            colorGroupCount = 1;
        }
        return colorGroupCount;
    }

    /// <summary>
    /// This is one less than the row formula, so level 9 gives 3 colors, capped by the array
    /// length. ChooseColor uses the count as the number of colors it blends between.
    /// </summary>
    int CalculateColorCount(int level, int max) {
        if (level < 6) return 1;
        return Mathf.Min(level < 12 ? (level - 3) / 3 + 1 : (level - 12) / 6 + 4, max);
    }

    void UpdateActive() {
        if (gameObject.GetComponent<SelfCareMiniGame>()._pauseMiniGame) {
            return;
        }
        switch (activeState) {
            case ActiveState.Idle:
                UpdateActiveIdle();
                break;
            case ActiveState.Collecting:
                UpdateActiveCollecting();
                break;
            case ActiveState.Condensing:
                UpdateActiveCondensing();
                break;
        }
    }

    void UpdateActiveIdle() {
    }

    void UpdateActiveCollecting() {
        // Fires once, on the frame collectTime crosses DIM_DELAY, and only if the press lasts that
        // long.
        if (collectTime < DIM_DELAY && (collectTime + Time.deltaTime) >= DIM_DELAY) {
            DimIneligibleTiles();
        }
        collectTime += Time.deltaTime;
    }

    /// <summary>
    /// Extends or shortens the chain when the pointer enters a tile next to the head that shares
    /// its color group.
    /// </summary>
    void TryCollectTile() {
        if (state != State.Active) return;
        if (activeState != ActiveState.Collecting || activeTile == null) return;

        ClothesTileController activeController = activeTile.GetComponent<ClothesTileController>();
        // A null pointerTile is not among the sisters, so this check already stops that case.
        if (!activeController.GetSisters().Contains(pointerTile)) return;
        if (pointerTile == null) return;

        ClothesTileController pointerController = pointerTile.GetComponent<ClothesTileController>();
        if (pointerController == null) return;
        if (pointerController.GetColorGroupID() != activeController.GetColorGroupID()) return;

        // Pitch rises one step for every four tiles already in the chain.
        if (activeClip != null) AudioManager.Instance.PlayInteractionSoundsA(activeClip, activeVolume, AudioUtil.CalculatePitchFromNote(collectingTiles.Count / 4, 0));

        switch (pointerController.GetState()) {
            case ClothesTileState.Idle:
                CollectTile();
                break;
            case ClothesTileState.InCollection:
                // Re-entering a chained tile steps back only if it is the most recent one.
                TryRevertToTile();
                break;
        }
    }

    /// <summary>
    /// The old head joins the chain as InCollection, and the entered tile becomes the head. The
    /// mood preview then rises by FEEDBACK_BOOST per chained tile.
    /// </summary>
    void CollectTile() {
        collectingTiles.Add(activeTile);

        ClothesTileController activeController = activeTile.GetComponent<ClothesTileController>();
        activeController.SetInCollection();

        SetActiveTile(pointerTile);

        feedbackTimer = SelfCareUtil.MOOD_FEEDBACK_TIME;
        currentMoodFeedback = GameState.Instance.state.GetMood() + collectingTiles.Count * CalculateFeedbackBoost();
    }

    void TryRevertToTile() {
        // For a chain [A, B] with head C, only re-entering B reverts: C goes back to idle, and B
        // leaves the list to become the head again.
        if (pointerTile != collectingTiles[collectingTiles.Count - 1]) return;
        ClearActiveTile();

        collectingTiles.Remove(pointerTile);
        SetActiveTile(pointerTile);

        feedbackTimer = SelfCareUtil.MOOD_FEEDBACK_TIME;
        currentMoodFeedback = GameState.Instance.state.GetMood() + collectingTiles.Count * CalculateFeedbackBoost();
    }

    /// <summary>
    /// Marks the head and rebuilds the line: one point per chained tile plus the head, each at the
    /// top centre of its tile (anchored y plus half the scaled height).
    /// </summary>
    void SetActiveTile(GameObject tile) {
        activeTile = tile;
        activeTile = pointerTile;
        ClothesTileController controller = activeTile.GetComponent<ClothesTileController>();
        controller.SetActiveTile();
        activeColorGroupID = controller.GetColorGroupID();

        line.points = new Vector2[collectingTiles.Count + 1];
        for (int i = 0; i < collectingTiles.Count; i++) {
            RectTransform trans = collectingTiles[i].transform as RectTransform;
            line.points[i] = new Vector2(trans.anchoredPosition.x, trans.anchoredPosition.y + trans.localScale.y * trans.rect.height / 2f);
        }
        RectTransform activeTrans = tile.transform as RectTransform;
        line.points[collectingTiles.Count] = new Vector2(activeTrans.anchoredPosition.x, activeTrans.anchoredPosition.y + activeTrans.localScale.y * activeTrans.rect.height / 2f);
        // A new chain resets the pulse base color to the head's color.
        if (collectingTiles.Count == 0) {
            line.gameObject.GetComponent<ImagePulse>().SetBaseColor(controller.GetImage().color);
        }
        line.gameObject.GetComponent<ImagePulse>().PulseColor(controller.GetImage().color, 1f, -1f);
        line.SetVerticesDirty();
        if (!line.IsActive()) {
            line.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Requires a non-null activeTile. It returns the head to idle.
    /// </summary>
    void ClearActiveTile() {
        ClothesTileController controller = activeTile.GetComponent<ClothesTileController>();
        controller.ActiveToIdle();


        activeTile = null;
    }

    /// <summary>
    /// Leaves bright only the head, chained and collected tiles, inactive tiles, and idle tiles in
    /// the head's group, so possible extensions stand out.
    /// </summary>
    void DimIneligibleTiles() {
        foreach (GameObject t in clothesTiles) {
            if (t == activeTile) continue;
            if (!t.activeInHierarchy) continue;
            ClothesTileController controller = t.GetComponent<ClothesTileController>();
            if (controller.GetState() == ClothesTileState.InCollection) continue;
            if (controller.GetState() == ClothesTileState.Collected) continue;
            if ((controller.GetState() == ClothesTileState.Idle) && (controller.GetColorGroupID() == activeColorGroupID)) continue;
            controller.DimColor();
        }
    }

    float CalculateFeedbackBoost() {
        return FEEDBACK_BOOST;
    }

    /// <summary>
    /// Walks the list from the bottom-right end toward the top. For each Collected tile, it finds
    /// the nearest uncollected tile above in the same column and swaps with it, queuing the lower
    /// tile for animation. Index 0 is skipped; as a top-row tile it has nothing above.
    /// </summary>
    void StartActiveCondensing() {
        for (int i = clothesTiles.Count - 1; i > 0; i--) {
            if (clothesTiles[i].GetComponent<ClothesTileController>().GetState() != ClothesTileState.Collected) continue;
            GameObject tileAbove = clothesTiles[i].GetComponent<ClothesTileController>().GetTileAbove();
            ClothesTileController controllerAbove = tileAbove ? tileAbove.GetComponent<ClothesTileController>() : null;
            // Passes over a run of collected tiles in the column.
            while (controllerAbove != null && controllerAbove.GetState() == ClothesTileState.Collected) {
                tileAbove = controllerAbove.GetTileAbove();
                controllerAbove = tileAbove ? tileAbove.GetComponent<ClothesTileController>() : null;
            }
            // If no uncollected tile remains above, there is nothing to pull down.
            if (tileAbove == null || controllerAbove == null) continue;
            if (controllerAbove.GetState() == ClothesTileState.Collected) continue;
            SwapTiles(clothesTiles[i], tileAbove);
            condensingTiles.Add(clothesTiles[i]);
        }

        ++counter;

        // If nothing moved, it checks for completion right away instead of waiting for an
        // animation.
        if (condensingTiles.Count > 0) {
            condenseTimer = CONDENSE_TIME;
            activeState = ActiveState.Condensing;
        } else {
            if (!CheckDone()) {
                activeState = ActiveState.Idle;
                return;
            }
            StartSuccess();
        }
    }

    /// <summary>
    /// Advances the queued tiles still in the Condensing state, then, once condenseTimer reaches
    /// zero, clears the queue and checks for completion.
    /// </summary>
    void UpdateActiveCondensing() {
        condenseTimer -= Time.deltaTime;

        foreach (GameObject t in condensingTiles) {
            ClothesTileController controller = t.GetComponent<ClothesTileController>();
            if (controller.state != ClothesTileState.Condensing) continue;
            controller.Condense(Time.deltaTime, condenseTimer, CONDENSE_TIME);
        }
        if (condenseTimer > 0f) return;
        condensingTiles.Clear();
        if (!CheckDone()) {
            activeState = ActiveState.Idle;
            return;
        }
        StartSuccess();
    }

    void SwapTiles(GameObject tile, GameObject sourceTile) {
        ClothesTileController controllerA = tile.GetComponent<ClothesTileController>();
        ClothesTileController controllerB = sourceTile.GetComponent<ClothesTileController>();
        // Copies the source image's alpha instantly (duration 0) before SwapFrom hands over the
        // source's contents.
        tile.GetComponent<Image>().CrossFadeAlpha(sourceTile.GetComponent<Image>().color.a, 0f, false);

        controllerA.SwapFrom(controllerB);
    }

    /// <summary>
    /// The board is done when no tile active in the hierarchy is Idle or Active. Tiles in other
    /// states, such as Collected, do not block completion.
    /// </summary>
    bool CheckDone() {

        foreach (GameObject t in clothesTiles) {
            if (!t.activeInHierarchy) continue;
            ClothesTileController controller = t.GetComponent<ClothesTileController>();
            if (controller.GetState() == ClothesTileState.Idle || controller.GetState() == ClothesTileState.Active) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Starts the fade on every tile and sets Success so Update stops dispatching, then reports the
    /// round as won.
    /// </summary>
    void StartSuccess() {
        for (int i = 0; i < clothesTiles.Count; i++) {
            clothesTiles[i].GetComponent<ClothesTileController>().SetSuccess(SelfCareMiniGame.FADE_OUT_TIME);
        }
        state = State.Success;

        SelfCareMiniGame miniGame = GetComponent<SelfCareMiniGame>();
        miniGame.FinishMiniGame(true, miniGame._firstRound, 1.0f);
    }
}
