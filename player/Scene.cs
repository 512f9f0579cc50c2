using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Kit;

/// <summary>
/// The "Game" scene, built as the Unity scene would hold it: the managers, the room with its
/// self-care objects, every canvas and menu, each mini-game prefab and the definitions. Objects are
/// built inactive, wired, then woken together as a scene load does. Positions are canvas pixels
/// from the screen's centre (1080 x 1920).
/// </summary>
public static partial class Scene
{
    static readonly List<GameObject> roots = new List<GameObject>();
    static readonly Color TextColor = new Color(0.2f, 0.2f, 0.25f, 1f);

    static GameFlowManager flow;
    static DefinitionManager definitions;
    static GameStateManager gameStateManager;
    static Transform room;
    static CanvasGroup menuBackground;

    /// <summary>A room object and the mini-game prefab it opens (null: an instant object).</summary>
    class RoomObject
    {
        public string name;
        public SelfCareMiniGameId game;
        public bool startsActive;
        public Func<GameObject> prefab;
        public GameObject button;
    }

    static readonly Dictionary<string, RoomObject> objects = new Dictionary<string, RoomObject>();

    static void AddObject(string name, SelfCareMiniGameId game, bool startsActive, Func<GameObject> prefab)
    {
        objects[name] = new RoomObject { name = name, game = game, startsActive = startsActive, prefab = prefab };
    }

    static GameObject Root(GameObject go, bool active = true)
    {
        go.SetActive(false);
        if (active) roots.Add(go);
        return go;
    }

    public static void Build()
    {
        roots.Clear();
        objects.Clear();
        AddObject("Candle", SelfCareMiniGameId.Candle, true, CandlePrefab);
        AddObject("Journal", SelfCareMiniGameId.Journal, true, JournalPrefab);
        AddObject("Plant", SelfCareMiniGameId.PlantBreathe, true, PlantPrefab);
        AddObject("Books", SelfCareMiniGameId.Books, true, BooksPrefab);
        AddObject("Cat", SelfCareMiniGameId.Cat, true, CatPrefab);
        AddObject("Massager", SelfCareMiniGameId.Massager, true, MassagerPrefab);
        AddObject("Bubbles", SelfCareMiniGameId.Bubbles, true, BubblesPrefab);
        AddObject("Moon", SelfCareMiniGameId.Moon, false, MoonPrefab);
        AddObject("Tarot", SelfCareMiniGameId.Tarot, false, TarotPrefab);
        AddObject("Crystal", SelfCareMiniGameId.Crystal, false, CrystalPrefab);
        AddObject("Painting", SelfCareMiniGameId.Painting, false, PaintingPrefab);
        AddObject("Clothes", SelfCareMiniGameId.Clothes, false, ClothesPrefab);
        AddObject("Altar", SelfCareMiniGameId.Altar, false, AltarPrefab);

        Managers();
        MainCanvas();
        TopLevelCanvas();
        Overlays();
        Menus();
        Privacy();
        Definitions();
        DebugCanvas();
        Engine.ActivateScene(roots);
    }

    static T Manager<T>(string name) where T : Component
    {
        return Root(Ui(name, null)).AddComponent<T>();
    }

    static void Managers()
    {
        GameObject audio = Root(Ui("Audio Manager", null));
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        foreach (string source in new[] { "musicMain", "musicSyncThunder", "musicSyncWaves", "musicSyncChimes", "menuClick", "tutorialClick", "interactionSoundsA", "interactionSoundsB" })
        {
            AudioSource s = Ui(source, audio.transform).AddComponent<AudioSource>();
            s.clip = new AudioClip(source, 30f);
            s.loop = source.StartsWith("music");
            Set(audioManager, source, s);
        }

        gameStateManager = Manager<GameStateManager>("Game State Manager");
        gameStateManager.gameObject.AddComponent<CloudStoreManager>();
        definitions = Manager<DefinitionManager>("Definition Manager");
        flow = Manager<GameFlowManager>("Game Flow Manager");
        Manager<SelfCareManager>("Self Care Manager");
        Manager<WatchManager>("Watch Manager");
        HeartManager heart = Manager<HeartManager>("Heart Manager");
        Set(heart, "defaultHeartRates", new MoodValue { veryGoodMoodValue = 60, goodMoodValue = 65, neutralMoodValue = 70, badMoodValue = 80, veryBadMoodValue = 90 });
        Manager<TutorialManager>("Tutorial Manager");
        Manager<PurchaseManager>("Purchase Manager").realPurchasing = true;
        DebugUI debugUI = Manager<DebugUI>("Debug UI");
        Set(debugUI, "debugText", Text("Debug Text", debugUI.transform));
    }

    /// <summary>The room: walls, the self-care objects under gameRoot, the character in her mood poses.</summary>
    static void MainCanvas()
    {
        GameObject main = Root(Canvas("Main Canvas", 0));
        flow.mainCanvas = main;
        Image walls = Backdrop("Walls", main.transform, new Color(0.9f, 0.85f, 0.8f));
        walls.raycastTarget = false;
        flow.walls = walls;

        GameObject window = Ui("Window", main.transform, 0, 600, 300, 300);
        DayNightController dayNight = window.AddComponent<DayNightController>();
        Fill(dayNight, "day", "night");

        room = Ui("Room", main.transform, 0, 0, Screen.width, Screen.height).transform;
        Set(gameStateManager, "gameRoot", room.gameObject);
        int i = 0;
        foreach (RoomObject o in objects.Values)
        {
            Button button = Button(o.name + " Button", room, -360 + (i % 4) * 240, 300 - (i / 4) * 200);
            SelfCareObjectController controller = button.gameObject.AddComponent<SelfCareObjectController>();
            controller.definitionID = o.name;
            Set(controller, "highlight", Ui("Highlight", button.transform, 0, 60, 40, 40, typeof(Image)));
            Wire(button, controller, "OnButtonClicked");
            Text("Label", button.transform, o.name, 0, 0, 240, 100);
            button.gameObject.SetActive(o.startsActive);
            o.button = button.gameObject;
            i++;
        }

        MoodManager mood = Manager<MoodManager>("Mood Manager");
        GameObject character = Ui("Character", main.transform, 0, -500, 300, 500);
        character.AddComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        Wire(character.AddComponent<Button>(), FindManager<SelfCareManager>(), "DoSelfUpdate");
        string[] levels = { "veryGood", "good", "neutral", "bad", "veryBad" };
        foreach (string level in levels)
        {
            GameObject pose = Image(level + " Pose", character.transform, 0, 0, 300, 500).gameObject;
            Image(level + " Hands", pose.transform, 0, -100, 200, 80).gameObject.AddComponent<SkinColourController>();
            Image(level + " Palms", pose.transform, 0, -100, 100, 40).gameObject.AddComponent<SkinPalmController>();
            pose.SetActive(false);
            Set(mood, level + "MoodCharacterPoses", new List<GameObject> { pose });
        }
        GameObject dust = Ui("Dust", main.transform, 0, 0, Screen.width, Screen.height);
        dust.AddComponent<ParticleSystem>();
        Set(mood, "dust", dust);
        Set(mood, "bloom", mood.gameObject.AddComponent<BloomOptimized>());

        GameObject feedback = Ui("Mood Feedback", main.transform, 0, 0, Screen.width, Screen.height);
        Image veryGood = Image("Very Good Mood Glow", feedback.transform, 0, 0, Screen.width, Screen.height);
        veryGood.raycastTarget = false;
        veryGood.gameObject.SetActive(false);
        Set(feedback.AddComponent<MoodFeedbackController>(), "veryGoodMoodObject", veryGood.gameObject);
        moodManager = mood;
    }

    static MoodManager moodManager;

    static T FindManager<T>() where T : Component
    {
        foreach (GameObject go in roots) if (go.GetComponent<T>() != null) return go.GetComponent<T>();
        return null;
    }

    /// <summary>
    /// The mood bar, drawn above the room, and the menu and share buttons each on a canvas of its own
    /// (the game hides the top-level canvas while these stay, e.g. under nested menus). The share
    /// button's canvas is one above the tutorial's, where a shareable tutorial raises the top-level one.
    /// </summary>
    static void TopLevelCanvas()
    {
        GameObject top = Root(Canvas("Top Level Canvas", 10, false));
        flow.topLevelUserInterfaceCanvas = top;

        GameObject menuCanvas = Root(Canvas("Menu Button Canvas", 10, false));
        Button menu = Button("Menu Button", menuCanvas.transform, -440, 860, flow, "StartMainOrInteractionMenu", label: "Menu");
        flow.menuButton = menu.gameObject.AddComponent<CanvasGroup>();

        Button bar = Button("Mood Bar", top.transform, 0, 860, FindManager<SelfCareManager>(), "DoMoodUpdate");
        ((RectTransform)bar.transform).sizeDelta = new Vector2(500, 80);
        MoodBarController barController = bar.gameObject.AddComponent<MoodBarController>();
        bar.gameObject.AddComponent<ImagePulse>();
        PolygonCollider2D barShape = bar.gameObject.AddComponent<PolygonCollider2D>();
        barShape.SetPath(0, Box(250, 40));
        GameObject shapes = Ui("Mood Bar Shapes", bar.transform);
        List<MoodBarState> states = new List<MoodBarState>();
        for (int i = 0; i < 22; i++)
        {
            PolygonCollider2D shape = Ui("State " + i, shapes.transform).AddComponent<PolygonCollider2D>();
            shape.SetPath(0, Box(250 * (i + 1) / 22f, 40));
            states.Add(new MoodBarState { sprite = Sprite("Mood Bar " + i), collider = shape });
        }
        shapes.SetActive(false);
        Set(barController, "states", states);
        flow.moodBarButton = bar.GetComponent<Image>();
        Set(moodManager, "moodBar", bar.gameObject);

        ImageShareController shareController = Manager<ImageShareController>("Image Share Controller");
        GameObject shareCanvas = Root(Canvas("Share Button Canvas", 101, false));
        Button share = Button("Share Button", shareCanvas.transform, 440, 860, shareController, "OnShareButtonClick", label: "Share");
        share.gameObject.SetActive(false);
        Set(shareController, "shareButton", share.gameObject);
    }

    static Vector2[] Box(float halfWidth, float halfHeight)
    {
        return new[] { new Vector2(-halfWidth, -halfHeight), new Vector2(-halfWidth, halfHeight), new Vector2(halfWidth, halfHeight), new Vector2(halfWidth, -halfHeight) };
    }

    /// <summary>A text that fades in and out, as the tutorial's, voice's and purchase message's end hint.</summary>
    static TextFader Fader(string name, Transform parent, float y)
    {
        Text text = Text(name, parent, "", 0, y, 900, 80);
        text.color = TextColor;
        TextFader fader = text.gameObject.AddComponent<TextFader>();
        fader.text = text;
        return fader;
    }

    /// <summary>The tutorial, voice and found-thing overlays: each a full-screen tap that steps or closes it.</summary>
    static void Overlays()
    {
        GameObject menuBackgroundCanvas = Root(Canvas("Menu Background Canvas", 20), false);
        menuBackground = menuBackgroundCanvas.GetComponent<CanvasGroup>();
        // Starts faded out, as the game's fades leave it: invisible and not catching taps while left
        // active (GameFlowManager.CloseNestedMenu activates it without a fade).
        menuBackground.alpha = 0f;
        menuBackground.blocksRaycasts = false;
        Backdrop("Menu Background", menuBackgroundCanvas.transform, new Color(0f, 0f, 0f, 0.5f));
        flow.menuBackgroundCanvas = menuBackgroundCanvas;

        GameObject tutorial = Root(Canvas("Tutorial Canvas", 100), false);
        TutorialController tutorialController = tutorial.AddComponent<TutorialController>();
        Image tutorialBackground = Backdrop("Tutorial Background", tutorial.transform, new Color(0f, 0f, 0f, 0.4f));
        Wire(tutorialBackground.gameObject.AddComponent<Button>(), tutorialController, "NextStep");
        Image voiceBox = Image("Voice Box", tutorial.transform, 0, -600, 1000, 300);
        voiceBox.raycastTarget = false;
        Text voiceText = Text("Tutorial Text", voiceBox.transform, "", 0, 0, 900, 250);
        voiceText.color = TextColor;
        TextTyper typer = voiceText.gameObject.AddComponent<TextTyper>();
        typer.text = voiceText;
        typer.letterTime = 0.03f;
        TextFader fader = voiceText.gameObject.AddComponent<TextFader>();
        fader.text = voiceText;
        TextFader endFader = Fader("Tutorial End Text", voiceBox.transform, -120);
        List<GameObject> arrows = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            Image arrow = Image("Arrow " + i, tutorial.transform, 0, 0, 60, 60);
            arrow.raycastTarget = false;
            arrow.color = new Color(1f, 1f, 1f, 0f);
            arrows.Add(arrow.gameObject);
        }
        Set(tutorialController, "backgroundImage", tutorialBackground);
        Set(tutorialController, "voiceBox", voiceBox);
        Set(tutorialController, "voiceText", voiceText);
        Set(tutorialController, "typer", typer);
        Set(tutorialController, "fader", fader);
        Set(tutorialController, "textColor", TextColor);
        Set(tutorialController, "endText", endFader.gameObject);
        Set(tutorialController, "endFader", endFader);
        Set(tutorialController, "endTextText", "Tap to continue");
        Set(tutorialController, "arrows", arrows);
        flow.tutorialCanvas = tutorial;

        GameObject voice = Root(Canvas("Voice Canvas", 50), false);
        VoiceController voiceController = voice.AddComponent<VoiceController>();
        Image voiceBackground = Backdrop("Voice Background", voice.transform, new Color(0f, 0f, 0f, 0f));
        Wire(voiceBackground.gameObject.AddComponent<Button>(), voiceController, "TryCloseVoice");
        GameObject voiceGroup = Ui("Voice", voice.transform, 0, -600, 1000, 300, typeof(CanvasGroup));
        Text voiceLine = Text("Voice Text", voiceGroup.transform, "", 0, 0, 900, 250);
        voiceLine.color = TextColor;
        TextFader voiceEnd = Fader("Voice End Text", voiceGroup.transform, -120);
        Set(voiceController, "menuBackground", menuBackground);
        Set(voiceController, "voiceGroup", voiceGroup.GetComponent<CanvasGroup>());
        Set(voiceController, "voiceText", voiceLine);
        Set(voiceController, "textColor", TextColor);
        Set(voiceController, "endText", voiceEnd.gameObject);
        Set(voiceController, "endFader", voiceEnd);
        Set(voiceController, "endTextText", "Tap to continue");
        flow.voiceCanvas = voice;

        GameObject found = Root(Canvas("Found Thing Canvas", 50), false);
        FoundThingController foundController = found.AddComponent<FoundThingController>();
        Image foundBackground = Backdrop("Found Thing Background", found.transform, new Color(0f, 0f, 0f, 0.4f));
        Wire(foundBackground.gameObject.AddComponent<Button>(), foundController, "TryCloseFoundThing");
        Image box = Image("Found Thing Box", found.transform, 0, 0, 600, 600);
        box.raycastTarget = false;
        Image thing = Image("Found Thing Image", box.transform, 0, 60, 300, 300);
        thing.raycastTarget = false;
        Set(foundController, "backgroundImage", foundBackground);
        Set(foundController, "foundThingBox", box);
        Set(foundController, "foundThingImage", thing);
        Set(foundController, "foundThingText", Text("Found Thing Text", box.transform, "", 0, -200, 560, 120));
        flow.foundThingCanvas = found;
    }

    /// <summary>The privacy dialog and options pages, as prefabs the code instantiates (Menu.MakeInstance).</summary>
    static void Privacy()
    {
        GameObject dialog = Root(Canvas("Privacy Dialog", 200), false);
        Backdrop("Privacy Background", dialog.transform, Color.white);
        Text("Privacy Title", dialog.transform, "Your privacy", 0, 600);
        Button("Policy Button", dialog.transform, -300, 0, label: "Privacy Policy");
        Button("Terms of Use Button", dialog.transform, 0, 0, label: "Terms of Use");
        Button("Opt-out Button", dialog.transform, 300, 0, label: "Opt out");
        Text("Text", Ui("Opt-out Text", dialog.transform, 0, -200, 800, 100).transform, "");
        Button("Accept Button", dialog.transform, 0, -500, label: "Accept");
        flow.privacyDialogPrefab = dialog;

        GameObject options = Root(Canvas("Privacy Options", 200), false);
        Backdrop("Privacy Options Background", options.transform, Color.white);
        Button("Close Button", options.transform, 400, 800, label: "Close");
        Button("Policy Button", options.transform, -300, 200, label: "Privacy Policy");
        Button("Terms of Use Button", options.transform, 0, 200, label: "Terms of Use");
        Button("Opt-out Button", options.transform, 300, 200, label: "Opt out");
        Text("Text", Ui("Opt-out Text", options.transform, 0, 0, 800, 100).transform, "");
        Button("Heart Info Button", options.transform, 0, -300, label: "About heart rate");
        Button("Heart Underline", options.transform, 0, -380);
        Button("Heart Info Text", options.transform, 0, -500);
        flow.privacyOptionsPrefab = options;
    }

    /// <summary>
    /// The definitions the inspector would hold: configs from src/Config/, placeholder art, and the
    /// values that are not in text files (mood colours, progression).
    /// </summary>
    static void Definitions()
    {
        SelfCareDefinition selfCare = definitions.selfCareDefinition;
        selfCare.mainConfig = Config("SelfCare.txt");
        selfCare.variablesConfig = Config("SelfCareVariables.txt");
        Set(definitions.melodyDefinition, "melodyConfig", Config("Melody.txt"));

        MoodDefinition mood = definitions.moodDefinition;
        mood.boostAlphaMultiplier = new MoodValue { veryGoodMoodValue = 1f, goodMoodValue = 1f, neutralMoodValue = 1f, badMoodValue = 1f, veryBadMoodValue = 1f };
        mood.moodParameterSets.Add(new MoodParameterSet());

        foreach (RoomObject o in objects.Values)
        {
            SelfCareObjectDefinition d = new SelfCareObjectDefinition { ID = o.name };
            string folder = "Objects/" + o.name + "/";
            Set(d, "mainConfig", Config(folder + "Main.txt"));
            Set(d, "effectConfigs", new List<TextAsset> { Config(folder + "Effect.txt") });
            Set(d, "variablesConfig", Config(folder + "Variables.txt"));
            Set(d, "tutorialConfig", Config(folder + "Tutorial.txt"));
            d.miniGame = o.prefab != null ? o.prefab() : null;
            definitions.selfCareObjects.Add(d);
        }

        ProgressionDefinition progression = definitions.progressionDefinition;
        progression.altarProgression = new ProgressionDefinition.AltarProgression { ID = "Altar", altarObject = ButtonOf("Altar") };
        progression.calendarProgression = new ProgressionDefinition.CalendarProgression
        {
            ID = "Calendar",
            day1 = new ProgressionDefinition.CalendarProgression.Item { ID = "Moon", selfCareObject = ButtonOf("Moon") },
            day2 = new ProgressionDefinition.CalendarProgression.Item { ID = "Tarot", selfCareObject = ButtonOf("Tarot") }
        };
        progression.calendarProgression.items.Add(new ProgressionDefinition.CalendarProgression.Item { ID = "Crystal", selfCareObject = ButtonOf("Crystal") });
        ProgressionDefinition.ObjectCollectionProgression collection = new ProgressionDefinition.ObjectCollectionProgression { ID = "Collection", uses = 3 };
        collection.selfCareObjects.AddRange(new[] { ButtonOf("Candle"), ButtonOf("Books") });
        collection.items.Add(new ProgressionDefinition.ObjectCollectionProgression.Item { ID = "Painting", selfCareObject = ButtonOf("Painting") });
        progression.objectCollectionProgression.Add(collection);
        ProgressionDefinition.ObjectMessProgression mess = new ProgressionDefinition.ObjectMessProgression { ID = "Mess", selfCareObject = ButtonOf("Clothes") };
        mess.items.Add(new ProgressionDefinition.ObjectMessProgression.Item { ID = "Clothes", selfCareObject = ButtonOf("Clothes") });
        progression.objectMessProgression.Add(mess);
    }

    static GameObject ButtonOf(string name) { return objects[name].button; }

    /// <summary>A hidden debug page: the debug helpers of GameStateManager and the DebugMenu's reload and reset.</summary>
    static void DebugCanvas()
    {
        GameObject debug = Root(Canvas("Debug Canvas", 300), false);
        Backdrop("Debug Background", debug.transform, new Color(0f, 0f, 0f, 0.8f));
        DebugMenu menu = debug.AddComponent<DebugMenu>();
        string[] helpers = { "DEBUG_ADD_MOOD", "DEBUG_REMOVE_MOOD", "DEBUG_ADD_DAY", "DEBUG_ADD_ALTAR_THING", "DEBUG_RESET_ALTAR", "DEBUG_RESET_TAROT", "DEBUG_RESET_TUTORIALS", "DEBUG_RESET_SAVE" };
        for (int i = 0; i < helpers.Length; i++)
            Button(helpers[i], debug.transform, i % 2 == 0 ? -260 : 260, 600 - (i / 2) * 150, gameStateManager, helpers[i], label: helpers[i]);
        Button("Continue", debug.transform, -260, -300, menu, "Continue", label: "Continue");
        Button("Reset Save Game", debug.transform, 260, -300, menu, "ResetSaveGame", label: "Reset Save Game");
        Button("Close Debug", debug.transform, 0, -600, debug, "SetActive", false, "Close");
        Button("Debug Button", flow.topLevelUserInterfaceCanvas.transform, 440, -900, debug, "SetActive", true, "Debug");
    }
}
