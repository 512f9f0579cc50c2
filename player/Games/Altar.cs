/*
 * Builds the altar mini-game's object tree in code and adds its content to the shared definitions.
 * MiniGame creates the root and game, then the method adds two feedback overlays, two shelf
 * buttons, an inactive thing template, a full-screen detail panel and a full-screen grid of
 * things, handing each piece to the game, its detail view or its grid by field name. Three
 * backdrop customizations with shop items follow, then one thing definition for each moon phase,
 * tarot card and entry of AltarRandomThings, each built by AltarThing. The definition lists are
 * appended to, so each call adds another full set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    /// <summary>
    /// Config names for the plain things: each name becomes the id "Altar_" + name and reads
    /// "Altar/" + name + ".txt", e.g. "Altar_Feather" with "Altar/Feather.txt".
    /// </summary>
    static readonly string[] AltarRandomThings = { "Feather", "Shell", "Acorn", "Pebble" };

    /// <summary>
    /// Shelves with the found things on them (copies of an inactive thing template): drag a thing to
    /// move it, tap it for its detail view (prompt, note, flip, remove), tap a shelf for the things
    /// that are off the altar. Also the altar things themselves, with the moonstones and tarot cards.
    /// </summary>
    static GameObject AltarPrefab()
    {
        AltarGame game;
        GameObject root = MiniGame("Altar Game", SelfCareMiniGameId.Altar, out game);
        Set(game, "background", root.transform.Find("Altar Game Background").GetComponent<Image>());
        // Both overlays start fully transparent with raycasts off, so they never take taps meant
        // for the shelves or things beneath. Each is stored under the same field name it is
        // created with.
        foreach (string feedback in new[] { "moodFeedback", "boostMoodFeedback" })
        {
            Image image = Backdrop(feedback, root.transform, new Color(1f, 1f, 1f, 0f));
            image.raycastTarget = false;
            Set(game, feedback, image);
        }

        Transform things = Ui("Altar Things", root.transform, 0, 0, Screen.width, Screen.height).transform;
        List<GameObject> shelves = new List<GameObject>();
        // Two shelves step down from y 150 by 250: shelf 0 at 150, shelf 1 at -100. The loop index
        // is wired as the click argument, so OnShelfButtonClick receives 0 or 1.
        for (int i = 0; i < 2; i++)
        {
            GameObject shelf = Ui("Altar Shelf " + i, things, 0, 150 - i * 250, 700, 30, typeof(Image), typeof(Button));
            Wire(shelf.GetComponent<Button>(), game, "OnShelfButtonClick", i);
            shelves.Add(shelf);
        }
        Set(game, "shelves", shelves);
        // The template is a transparent 80x80 button. Its child image has raycasts off, so the
        // parent button gets the tap, and the thing's own object is the argument passed to
        // OnClickThing. It is left inactive and given to the game as a template.
        GameObject thing = Ui("Altar Thing", things, 0, 0, 80, 80, typeof(Image), typeof(Button));
        thing.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        AltarThingController controller = thing.AddComponent<AltarThingController>();
        controller.altarGame = game;
        Image thingImage = Image("Altar Thing Image", thing.transform, 0, 0, 80, 80);
        thingImage.raycastTarget = false;
        Set(controller, "thingImage", thingImage);
        Wire(thing.GetComponent<Button>(), game, "OnClickThing", thing);
        thing.SetActive(false);
        Set(game, "thingTemplate", thing);

        // The detail panel covers the screen; its CanvasGroup and Image come with it, and the view
        // component is what the game keeps.
        GameObject detail = Ui("Altar Thing Detail", root.transform, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup), typeof(Image));
        AltarThingDetailView view = detail.AddComponent<AltarThingDetailView>();
        Set(view, "thingName", Text("Thing Name", detail.transform, "", 0, 750));
        Image preview = Image("Thing Preview", detail.transform, 0, 450, 300, 300);
        preview.raycastTarget = false;
        Set(view, "thingSprite", preview);
        Set(view, "tarotText", Text("Tarot Text", detail.transform, "", 0, 250));
        Dropdown prompt = Ui("Prompt Dropdown", detail.transform, 0, 120, 700, 90, typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>();
        // Options in index order: 0 Meaning, 1 A memory, 2 An intention. Dropdown.onValueChanged
        // carries the chosen index.
        prompt.options.AddRange(new[] { new Dropdown.OptionData("Meaning"), new Dropdown.OptionData("A memory"), new Dropdown.OptionData("An intention") });
        prompt.onValueChanged.AddPersistentListener(view, "OnPromptChange");
        Set(view, "promptDropdown", prompt);
        InputField note = Ui("Note Input", detail.transform, 0, -100, 900, 300, typeof(Image), typeof(InputField)).GetComponent<InputField>();
        // onEndEdit fires when editing ends, not on each keystroke, so OnEditNote sees the
        // finished note.
        note.onEndEdit.AddPersistentListener(view, "OnEditNote");
        Set(view, "noteInputField", note);
        Set(view, "resetMeaning", Button("Reset Meaning", detail.transform, 380, -300, view, "OnUndoNoteButtonClick", label: "Reset").gameObject);
        // Flip and Turn share the position (-300, -450) and the OnFlipButtonClick handler; if both
        // were active they would overlap. The two arrows below are children of Turn.
        Set(view, "flipButton", Button("Flip Button", detail.transform, -300, -450, view, "OnFlipButtonClick", label: "Flip").gameObject);
        Button reverse = Button("Reverse Button", detail.transform, -300, -450, view, "OnFlipButtonClick", label: "Turn");
        Set(view, "reverseButton", reverse.gameObject);
        foreach (string arrow in new[] { "reverseReverseArrow", "reverseCorrectArrow" })
        {
            Image image = Image(arrow, reverse.transform, 0, 60, 40, 40);
            image.raycastTarget = false;
            Set(view, arrow, image.gameObject);
        }
        // Remove and Done are not stored on the view; they only call its handlers.
        Button("Remove Button", detail.transform, 0, -450, view, "OnRemoveButtonClick", label: "Remove");
        Button("Close Detail", detail.transform, 300, -450, view, "OnCloseButtonClick", label: "Done");
        // The panel is built inactive and kept only through its view component.
        detail.SetActive(false);
        Set(game, "detailView", view);

        // The grid's full-screen backing is itself a button wired to OnCloseButtonClick, so a tap
        // on any bare part of the backing closes it, just like the Close button.
        GameObject grid = Ui("Altar Thing Grid", root.transform, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup), typeof(Image), typeof(Button));
        AltarThingGrid thingGrid = grid.AddComponent<AltarThingGrid>();
        Wire(grid.GetComponent<Button>(), thingGrid, "OnCloseButtonClick");
        Set(thingGrid, "thingsText", Text("Things Text", grid.transform, "Put a thing back on the altar", 0, 700));
        ScrollRect scroll = Ui("Things Scroll View", grid.transform, 0, 100, 900, 1000, typeof(ScrollRect)).GetComponent<ScrollRect>();
        GameObject content = Ui("Things Content", scroll.transform, 0, 0, 900, 1000, typeof(GridLayoutGroup));
        // A ScrollRect only moves the RectTransform set as its content, so the grid layout object
        // must be assigned here for the list to scroll.
        scroll.content = (RectTransform)content.transform;
        Set(thingGrid, "scrollView", scroll);
        Set(thingGrid, "scrollableContent", content);
        Set(thingGrid, "CloseButton", Button("Close Grid", grid.transform, 0, -700, thingGrid, "OnCloseButtonClick", label: "Close").gameObject);
        Set(thingGrid, "emptyInvText", Text("Empty Text", grid.transform, "All your things are on the altar.", 0, 0).gameObject);
        // The grid element's image ignores raycasts so its button gets the tap; the element is
        // inactive and stored as the grid's template.
        GameObject element = Ui("Grid Thing", grid.transform, 0, 0, 200, 200, typeof(Image), typeof(Button));
        AltarThingGridElement gridElement = element.AddComponent<AltarThingGridElement>();
        Image elementImage = Image("Grid Thing Image", element.transform, 0, 0, 160, 160);
        elementImage.raycastTarget = false;
        Set(gridElement, "button", element.GetComponent<Button>());
        Set(gridElement, "image", elementImage);
        Wire(element.GetComponent<Button>(), gridElement, "OnThingButtonClick");
        element.SetActive(false);
        Set(thingGrid, "thingTemplate", gridElement);
        grid.SetActive(false);
        Set(game, "thingGrid", thingGrid);

        // Each backdrop index i becomes customization i and shop item i. i is passed both cast to
        // PurchaseType and as the next argument, so Wood, Linen and Velvet get (PurchaseType)0, 1
        // and 2.
        AltarGameDefinition definition = definitions.interactionDefinitions.altarGameDefinition;
        string[] backdrops = { "Wood", "Linen", "Velvet" };
        for (int i = 0; i < backdrops.Length; i++)
        {
            definition.customization.Add(new AltarGameDefinition.CustomizationDefinition { customizationID = backdrops[i], background = Sprite(backdrops[i] + " Backdrop") });
            GameItem("Altar", CustomizationItemType.AltarBackground, backdrops[i], (PurchaseType)i, i, backdrops[i] + " backdrop");
        }
        // Moonstone ids use "Altar_Moonstone_" with "Moonstone_" configs, e.g. phase P gives
        // "Altar_Moonstone_P" reading "Altar/Moonstone_P.txt". Tarot ids and configs are both
        // "Tarot_" + card.
        foreach (string phase in MoonPhases) AltarThing("Altar_Moonstone_" + phase, "Moonstone_" + phase);
        foreach (string card in TarotCards) AltarThing("Tarot_" + card, "Tarot_" + card);
        foreach (string name in AltarRandomThings) AltarThing("Altar_" + name, name);
        return root;
    }

    /// <summary>A thing that can be found for the altar; its name, type, meanings and texts are in its config.</summary>
    static void AltarThing(string id, string config)
    {
        // Sprite gets the full id with 80, 80, the size of the thing template, while the config
        // path uses the separate config name under the Altar folder.
        definitions.interactionDefinitions.altarGameDefinition.thingDefinitions.Add(new AltarThingDefinition { thingDefinitionID = id, sprite = Sprite(id, 80, 80), config = Config("Altar/" + config + ".txt") });
    }
}
