/*
 * Builds the scene's menu canvases. Each canvas is created hidden, given a full-screen CanvasGroup
 * for its controls and a menu component, and has that component's fields filled by name through
 * Set. Its buttons are wired by method name to the menu or to flow, and the finished canvas is
 * stored on a field of flow. Menus builds the main, interaction, toggle, interaction
 * customization, info and purchase message canvases, then calls MainMenuPages and RoomShop.
 * RoomShop places the room's parts and registers their shop items through ShopItem, which
 * SpriteItem, ColourItem and GameItem wrap. Sorting orders stack the layers: pages 32, room
 * background 34, customization 35, info 40, purchase message 45.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

/// <summary>The menus GameFlowManager opens, with the components on the objects it looks them up on.</summary>
public static partial class Scene
{
    /// <summary>A menu canvas, built inactive (GameFlowManager shows it), with its group of controls.</summary>
    static GameObject MenuCanvas(string name, int sortingOrder, out CanvasGroup group)
    {
        GameObject canvas = Root(Canvas(name, sortingOrder, false), false);
        // The group's name is the canvas name without " Canvas", so "Main Menu Canvas" gets "Main
        // Menu Group"; it is sized from Screen.width and Screen.height once, when it is built, and
        // every control of the menu is parented to it.
        group = Ui(name.Replace(" Canvas", "") + " Group", canvas.transform, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        return canvas;
    }

    static void Menus()
    {
        // One variable is reused for every canvas: each MenuCanvas or Page call overwrites it, so
        // the Set and Button calls after a call must stay below it and above the next one.
        CanvasGroup group;
        GameObject main = MenuCanvas("Main Menu Canvas", 30, out group);
        MainMenu mainMenu = main.AddComponent<MainMenu>();
        Set(mainMenu, "menuBackground", menuBackground);
        Set(mainMenu, "mainMenuGroup", group);
        // pages and labels are parallel arrays and the loop indexes both by pages.Length, so they
        // must keep the same length and order; entry i's button calls flow's method pages[i].
        string[] pages = { "StartSkinOptions", "StartRoomOptions", "StartOtherOptions", "StartPrivacyOptions", "StartCredits" };
        string[] labels = { "Skin", "Room", "Options", "Privacy", "Credits" };
        // Rows go down 160 apart from 500: 500, 340, 180, 20 and -140, which leaves room above the
        // Exit button at -400 and the Close button at -700.
        for (int i = 0; i < pages.Length; i++) Button(labels[i] + " Button", group.transform, 0, 500 - i * 160, flow, pages[i], label: labels[i]);
        // The Exit button's GameObject, not its Button, is what mainMenu keeps in exitButton.
        Set(mainMenu, "exitButton", Button("Exit Button", group.transform, 0, -400, flow, "ExitApplication", label: "Exit").gameObject);
        Button("Close Button", group.transform, 0, -700, mainMenu, "CloseMainMenu", label: "Close");
        flow.mainMenuCanvas = main;

        GameObject interaction = MenuCanvas("Interaction Menu Canvas", 30, out group);
        InteractionMenu interactionMenu = interaction.AddComponent<InteractionMenu>();
        Set(interactionMenu, "menuBackground", menuBackground);
        Set(interactionMenu, "interactionMenuGroup", group);
        List<GameObject> customizationButtons = new List<GameObject>();
        // Each of the three buttons passes its index i (0, 1, 2) to ShowCustomization, and the
        // list keeps the same order, so a button's position in customizationButtons equals the
        // index it sends.
        for (int i = 0; i < 3; i++) customizationButtons.Add(TextButton("Customization " + i, group.transform, 0, 500 - i * 160, interactionMenu, "ShowCustomization", i).gameObject);
        Set(interactionMenu, "customizationButtons", customizationButtons);
        Button("Tutorial Button", group.transform, 0, -100, interactionMenu, "ShowTutorial", label: "How to play");
        Button("Back Button", group.transform, 0, -400, interactionMenu, "BackButton", label: "Back");
        Button("Close Interaction Button", group.transform, 0, -700, interactionMenu, "CloseInteraction", label: "Close");
        flow.interactionMenuCanvas = interaction;

        // Page adds a translucent backdrop; at sorting order 35 this canvas draws over the main
        // menu at 30.
        GameObject toggles = Page("Toggle Options Canvas", 35, out group);
        ToggleOptionsMenu toggleMenu = toggles.AddComponent<ToggleOptionsMenu>();
        Set(toggleMenu, "optionsMenuGroup", group);
        toggleMenu.title = Text("Toggle Title", group.transform, "", 0, 700);
        // The toggles share a ToggleGroup, so turning one on turns the one already on off.
        ToggleGroup toggleGroup = Ui("Toggles", group.transform).AddComponent<ToggleGroup>();
        List<Toggle> toggleList = new List<Toggle>();
        for (int i = 0; i < 3; i++)
        {
            Toggle toggle = Ui("Toggle " + i, toggleGroup.transform, 0, 400 - i * 160, 400, 100, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            toggle.group = toggleGroup;
            // The listener is bound with the constant index i, so OnToggle learns which of the
            // three toggles changed.
            toggle.onValueChanged.AddPersistentListener(toggleMenu, "OnToggle", i);
            Text("Label", toggle.transform, "", 0, 0, 400, 100);
            toggleList.Add(toggle);
        }
        // toggleList keeps creation order, so toggles[i] is the toggle whose listener sends i.
        Set(toggleMenu, "toggles", toggleList);
        Button("Close Button", group.transform, 0, -700, toggleMenu, "OnCloseButton", label: "Close");
        flow.toggleOptionsCanvas = toggles;

        GameObject customization = Page("Interaction Customization Options Canvas", 35, out group);
        InteractionCustomizationOptionsMenu customizationMenu = customization.AddComponent<InteractionCustomizationOptionsMenu>();
        // Boxes is evaluated first, so the four item boxes are created under the group before
        // PageControls adds the title, arrows and page number and stores the list.
        PageControls(customizationMenu, group, Boxes<InteractionCustomizationItemController>(group.transform));
        Button("Restore Button", group.transform, 0, -550, customizationMenu, "OnRestorePurchases", label: "Restore purchases");
        Button("Close Button", group.transform, 0, -700, customizationMenu, "OnCloseButton", label: "Close");
        flow.interactionCustomizationOptionsCanvas = customization;

        // At 40 the info canvas draws over the customization page at 35 that opens it.
        GameObject info = MenuCanvas("Interaction Customization Info Canvas", 40, out group);
        InteractionCustomizationInfoMenu infoMenu = info.AddComponent<InteractionCustomizationInfoMenu>();
        // The buy button calls the info menu's own OnClickItem, while the close button calls flow,
        // which decides whether the panel may close.
        InfoControls(infoMenu, group, infoMenu, "OnClickItem", flow, "TryCloseInteractionCustomizationInfo");
        flow.interactionCustomizationOptionsInfoCanvas = info;

        GameObject message = MenuCanvas("Purchase Message Canvas", 45, out group);
        PurchaseMessageController messageController = message.AddComponent<PurchaseMessageController>();
        // A 40% black backdrop covers the message's group; a Button added to it lets any tap on it
        // call TryClosePurchaseMessage.
        Image messageTap = Backdrop("Purchase Message Background", group.transform, new Color(0f, 0f, 0f, 0.4f));
        Wire(messageTap.gameObject.AddComponent<Button>(), messageController, "TryClosePurchaseMessage");
        Set(messageController, "group", group);
        Set(messageController, "text", Text("Purchase Message Text", group.transform, "", 0, 0, 900, 300));
        Set(messageController, "textColor", TextColor);
        // The end text is a fader 200 units below centre; both its GameObject and its TextFader
        // are stored, and its words are given separately as endTextText.
        TextFader messageEnd = Fader("Purchase Message End Text", group.transform, -200);
        Set(messageController, "endText", messageEnd.gameObject);
        Set(messageController, "endFader", messageEnd);
        Set(messageController, "endTextText", "Tap to continue");
        flow.purchaseMessageCanvas = message;

        // These come last so that everything Menus stores on flow is set before the main menu
        // pages and the room shop are built.
        MainMenuPages();
        RoomShop();
    }

    /// <summary>The four item boxes of a customization page, each opening its item's info.</summary>
    static List<GameObject> Boxes<T>(Transform parent) where T : Component
    {
        List<GameObject> boxes = new List<GameObject>();
        // Four boxes form a two-by-two grid: x alternates -250 and 250 by i % 2, and integer i / 2
        // picks the row, so boxes 0 and 1 sit at y 300 and boxes 2 and 3 at y -100.
        for (int i = 0; i < 4; i++)
        {
            Button box = Button("Box " + i, parent, i % 2 == 0 ? -250 : 250, 300 - (i / 2) * 400);
            T item = box.gameObject.AddComponent<T>();
            Set(item, "title", Text("Title", box.transform, "", 0, -80, 400, 60));
            Image picture = Image("Image", box.transform, 0, 40, 160, 160);
            // The picture and the selection overlay are not raycast targets, so taps on them reach
            // the box's Button.
            picture.raycastTarget = false;
            Set(item, "image", picture);
            GameObject selection = Ui("Selection", box.transform, 0, 0, 240, 240, typeof(Image));
            selection.GetComponent<Image>().raycastTarget = false;
            Set(item, "selection", selection);
            // A click on the box calls StartInfo on that box's own item component.
            Wire(box, item, "StartInfo");
            boxes.Add(box.gameObject);
        }
        return boxes;
    }

    /// <summary>An options page: a menu canvas whose backdrop keeps taps from the room and the Menu Button behind it.</summary>
    static GameObject Page(string name, int sortingOrder, out CanvasGroup group)
    {
        GameObject canvas = MenuCanvas(name, sortingOrder, out group);
        // The backdrop is named after the canvas without " Canvas" and is white at 60% opacity.
        Backdrop(name.Replace(" Canvas", "") + " Background", group.transform, new Color(1f, 1f, 1f, 0.6f));
        return canvas;
    }

    /// <summary>The main menu's pages: skin, room and its customization pages, other options and credits.</summary>
    static void MainMenuPages()
    {
        CanvasGroup group;
        GameObject skin = Page("Skin Options Canvas", 32, out group);
        SkinOptionsMenu skinMenu = skin.AddComponent<SkinOptionsMenu>();
        Set(skinMenu, "optionsMenuGroup", group);
        List<SkinSlider> sliders = new List<SkinSlider>();
        // One slider is made for each colour channel, in R, G, B order, which is also the order of
        // the list given to the menu.
        foreach (SkinSlider.SkinValueType channel in new[] { SkinSlider.SkinValueType.R, SkinSlider.SkinValueType.G, SkinSlider.SkinValueType.B })
        {
            // Rows are placed by the enum's integer value, 160 units lower per step from 500.
            Slider slider = Ui("Skin Slider " + channel, group.transform, 0, 500 - (int)channel * 160, 800, 80, typeof(Image), typeof(Slider)).GetComponent<Slider>();
            SkinSlider skinSlider = slider.gameObject.AddComponent<SkinSlider>();
            skinSlider.valueType = channel;
            // Slider changes go to the SkinSlider on the same object, which knows its channel from
            // valueType.
            slider.onValueChanged.AddPersistentListener(skinSlider, "OnValueChange");
            sliders.Add(skinSlider);
        }
        Set(skinMenu, "skinSliders", sliders);
        Color[] tones = { new Color(0.96f, 0.84f, 0.75f), new Color(0.87f, 0.67f, 0.52f), new Color(0.65f, 0.45f, 0.32f), new Color(0.4f, 0.26f, 0.18f) };
        for (int i = 0; i < tones.Length; i++)
        {
            // The four tone boxes sit in a row at y -100, 260 apart: x = -390, -130, 130, 390.
            Button box = Button("Skin Colour " + i, group.transform, -390 + i * 260, -100);
            Image tone = box.GetComponent<Image>();
            tone.color = tones[i];
            // The box's own Image is passed to the handler, so the clicked tone is read from that
            // Image's colour.
            Wire(box, skinMenu, "OnSkinColourBoxClicked", tone);
        }
        Button("Close Button", group.transform, 0, -700, skinMenu, "OnCloseButton", label: "Close");
        flow.skinOptionsCanvas = skin;

        GameObject roomOptions = Page("Room Options Canvas", 32, out group);
        RoomOptionsMenu roomMenu = roomOptions.AddComponent<RoomOptionsMenu>();
        Set(roomMenu, "optionsMenuGroup", group);
        // parts spell flow's method names, for example "StartDuvetCustomizationOptions", and
        // labels give the button text; the two arrays differ only in their last entry.
        string[] parts = { "Duvet", "Rug", "Walls", "Footware" };
        string[] labels = { "Duvet", "Rug", "Walls", "Footwear" };
        for (int i = 0; i < parts.Length; i++) Button(labels[i] + " Button", group.transform, 0, 400 - i * 160, flow, "Start" + parts[i] + "CustomizationOptions", label: labels[i]);
        Button("Close Button", group.transform, 0, -700, roomMenu, "OnCloseButton", label: "Close");
        flow.roomOptionsCanvas = roomOptions;
        // This separate background canvas at 34 lies above the pages at 32 and below the room
        // customization canvas at 35, which is built with MenuCanvas and so has no backdrop of its
        // own.
        GameObject roomBackground = Root(Canvas("Room Options Background Canvas", 34), false);
        Backdrop("Room Options Background", roomBackground.transform, new Color(1f, 1f, 1f, 0.6f));
        flow.roomOptionsBackgroundCanvas = roomBackground;

        GameObject customization = MenuCanvas("Room Customization Options Canvas", 35, out group);
        RoomCustomizationOptionsMenu customizationMenu = customization.AddComponent<RoomCustomizationOptionsMenu>();
        PageControls(customizationMenu, group, Boxes<RoomCustomizationItemController>(group.transform));
        Button("Close Button", group.transform, 0, -700, customizationMenu, "OnCloseButton", label: "Close");
        flow.roomCustomizationOptionsCanvas = customization;

        GameObject info = MenuCanvas("Room Customization Info Canvas", 40, out group);
        RoomCustomizationInfoMenu infoMenu = info.AddComponent<RoomCustomizationInfoMenu>();
        InfoControls(infoMenu, group, infoMenu, "OnClickItem", flow, "TryCloseRoomCustomizationInfo");
        flow.roomCustomizationInfoCanvas = info;

        GameObject other = Page("Other Options Canvas", 32, out group);
        OtherOptionsMenu otherMenu = other.AddComponent<OtherOptionsMenu>();
        Set(otherMenu, "optionsMenuGroup", group);
        // The button gets an empty label, and its child named "Text" is stored so that the menu
        // can write the sound state into it; the music button below is handled the same way.
        Set(otherMenu, "soundText", Button("Sound Button", group.transform, 0, 300, otherMenu, "OnSoundToggle", label: "").transform.Find("Text").GetComponent<Text>());
        Set(otherMenu, "musicText", Button("Music Button", group.transform, 0, 140, otherMenu, "OnMusicToggle", label: "").transform.Find("Text").GetComponent<Text>());
        // Restore purchases on this page calls the PurchaseManager found in the scene directly,
        // not a menu.
        Button("Restore Purchases Button", group.transform, 0, -100, FindManager<PurchaseManager>(), "RestorePurchases", label: "Restore purchases");
        Button("Close Button", group.transform, 0, -700, otherMenu, "OnCloseButton", label: "Close");
        flow.otherOptionsCanvas = other;

        GameObject creditsCanvas = Page("Credits Canvas", 32, out group);
        AboutMenu about = creditsCanvas.AddComponent<AboutMenu>();
        // A full-screen CanvasGroup for the credits sits inside the page's group, and the 900 by
        // 800 scroll that holds the credit lines is placed inside it.
        CanvasGroup credits = Ui("Credits", group.transform, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        GameObject scroll = Ui("Scroll Credits", credits.transform, 0, 0, 900, 800);
        string[] lines = { "Made with care", "Design and art", "Code", "Music and sound", "Thank you for playing" };
        // Credit lines are 150 units apart from 300 down to -300.
        for (int i = 0; i < lines.Length; i++) Text("Credit " + i, scroll.transform, lines[i], 0, 300 - i * 150);
        Image bar = Image("Social Media Bar", group.transform, 0, -520, 1000, 140);
        string[] sites = { "Instagram", "Twitter", "Facebook" };
        // The three buttons sit 300 apart (x -300, 0, 300) on the bar, and each passes flow an
        // address built from the lowercased site name.
        for (int i = 0; i < sites.Length; i++) Button(sites[i] + " Button", bar.transform, -300 + i * 300, 0, flow, "OnSocialMediaButtonClick", "http://social.example/" + sites[i].ToLower(), sites[i]);
        Set(about, "scrollCredits", scroll);
        Set(about, "aboutMenuGroup", group);
        Set(about, "credits", credits);
        Set(about, "socialMediaBar", bar);
        // The scroll is in world units: the defaults are an overlay canvas's pixels (100 px from the bottom, 100 px a
        // second, repeating at 4800 px), and a root canvas here holds 100 pixels a unit around the screen's centre.
        Set(about, "speed", 1f);
        // With Screen.height 1920 the half height is 960, so this gives (100 - 960) / 100 = -8.6;
        // the half height uses integer division, so an odd height is rounded down.
        Set(about, "startPosition", (100f - Screen.height / 2) / 100f);
        // For 1920 this is (4800 - 960) / 100 = 38.4.
        Set(about, "repeatAtPosition", (4800f - Screen.height / 2) / 100f);
        // For 1920, -1920 / 2 is -960 in integers, and dividing by 100f gives -9.6, one unit below
        // the start position.
        Set(about, "repeatPosition", -Screen.height / 2 / 100f);
        // This Close button sits at -750, lower than the -700 used on the other pages.
        Button("Close Button", group.transform, 0, -750, about, "OnCloseButton", label: "Close");
        flow.creditsCanvas = creditsCanvas;
    }

    /// <summary>
    /// The room's customizable parts (the walls are GameFlowManager.walls) and their shop items: for each a
    /// Default, a Free and a Purchasable item; the walls have five, for a second page.
    /// </summary>
    static void RoomShop()
    {
        Image duvet = RoomPart("Duvet", 0, -250, 500, 260);
        Image rug = RoomPart("Rug", 0, -760, 760, 200);
        Image footwear = RoomPart("Footwear", 320, -820, 200, 80);
        // The duvet and footwear sprites are read right after creation so that their Default items
        // put back the parts' original look.
        Sprite duvetSprite = duvet.sprite, footwearSprite = footwear.sprite;
        // The chained assignment tints the rug and keeps the same colour for its Default item.
        Color rugColour = rug.color = new Color(0.93f, 0.89f, 0.8f);
        SpriteItem("duvet_blank", CustomizationItemType.BedroomDuvet, PurchaseType.Default, 0, "Blank", duvet, duvetSprite);
        SpriteItem("duvet_stripes", CustomizationItemType.BedroomDuvet, PurchaseType.Free, 1, "Stripes", duvet, Sprite("Stripes Duvet"));
        SpriteItem("duvet_stars", CustomizationItemType.BedroomDuvet, PurchaseType.Purchasable, 2, "Stars", duvet, Sprite("Stars Duvet"));
        ColourItem("rug_cream", CustomizationItemType.BedroomRug, PurchaseType.Default, 0, "Cream", rug, rugColour);
        ColourItem("rug_sage", CustomizationItemType.BedroomRug, PurchaseType.Free, 1, "Sage", rug, new Color(0.7f, 0.78f, 0.65f));
        ColourItem("rug_rose", CustomizationItemType.BedroomRug, PurchaseType.Purchasable, 2, "Rose", rug, new Color(0.9f, 0.65f, 0.7f));
        // The walls' Default item uses whatever colour flow.walls has when RoomShop runs.
        ColourItem("walls_linen", CustomizationItemType.BedroomWalls, PurchaseType.Default, 0, "Linen", flow.walls, flow.walls.color);
        ColourItem("walls_mint", CustomizationItemType.BedroomWalls, PurchaseType.Free, 1, "Mint", flow.walls, new Color(0.8f, 0.92f, 0.85f));
        // Sort orders 0 to 4 give the walls five items; Mint, Sky and Lilac are Free, with Linen
        // the Default and Sunset Purchasable.
        ColourItem("walls_sky", CustomizationItemType.BedroomWalls, PurchaseType.Free, 2, "Sky", flow.walls, new Color(0.8f, 0.88f, 0.96f));
        ColourItem("walls_lilac", CustomizationItemType.BedroomWalls, PurchaseType.Free, 3, "Lilac", flow.walls, new Color(0.87f, 0.82f, 0.94f));
        ColourItem("walls_sunset", CustomizationItemType.BedroomWalls, PurchaseType.Purchasable, 4, "Sunset", flow.walls, new Color(0.98f, 0.78f, 0.62f));
        SpriteItem("footwear_slippers", CustomizationItemType.BedroomFootware, PurchaseType.Default, 0, "Slippers", footwear, footwearSprite);
        SpriteItem("footwear_socks", CustomizationItemType.BedroomFootware, PurchaseType.Free, 1, "Socks", footwear, Sprite("Socks"));
        SpriteItem("footwear_boots", CustomizationItemType.BedroomFootware, PurchaseType.Purchasable, 2, "Boots", footwear, Sprite("Boots"));
    }

    /// <summary>A picture in the room, behind its objects; it does not catch taps.</summary>
    static Image RoomPart(string name, float x, float y, float w, float h)
    {
        Image part = Image(name, room, x, y, w, h);
        part.raycastTarget = false;
        // Moving the part to first sibling under room draws it before, and so behind, the room's
        // other children.
        part.transform.SetAsFirstSibling();
        return part;
    }

    static void SpriteItem(string id, CustomizationItemType type, PurchaseType purchaseType, int sortOrder, string name, Image target, Sprite sprite)
    {
        // The item's image is set to the applied sprite, replacing the Sprite(name) that ShopItem
        // assigned.
        ShopItem(id, type, purchaseType, sortOrder, name, new CustomizationAction { type = CustomizationActionType.Sprite, target = target.gameObject, sprite = sprite }).image = sprite;
    }

    static void ColourItem(string id, CustomizationItemType type, PurchaseType purchaseType, int sortOrder, string name, Image target, Color color)
    {
        // The colour applied to the target is also stored as the item's shopTint.
        ShopItem(id, type, purchaseType, sortOrder, name, new CustomizationAction { type = CustomizationActionType.Color, target = target.gameObject, color = color }).shopTint = color;
    }

    /// <summary>The title, page arrows and page number of a customization page (room or interaction).</summary>
    static void PageControls(Component menu, CanvasGroup group, List<GameObject> boxes)
    {
        // Every field is set by name, so each name here must match a field on both menu types that
        // use these controls.
        Set(menu, "optionsMenuGroup", group);
        Set(menu, "title", Text("Title", group.transform, "", 0, 750));
        // The back and forward arrows sit at x -350 and 350 on row -350, with the page number
        // centred between them.
        Set(menu, "pageBack", Button("Page Back", group.transform, -350, -350, menu, "OnPageBackClicked", label: "<"));
        Set(menu, "pageForward", Button("Page Forward", group.transform, 350, -350, menu, "OnPageForwardClicked", label: ">"));
        Set(menu, "pageNumber", Text("Page Number", group.transform, "", 0, -350, 200, 80));
        Set(menu, "boxes", boxes);
        Set(menu, "comingSoon", Sprite("Coming Soon"));
    }

    /// <summary>An item's info panel (room or interaction): its picture and words, buy or apply, close, the maker's links.</summary>
    static void InfoControls(Component menu, CanvasGroup group, UnityEngine.Object buyTarget, string buy, UnityEngine.Object closeTarget, string close)
    {
        // The info backdrop is white at 95% opacity.
        Set(menu, "background", Backdrop("Info Background", group.transform, new Color(1f, 1f, 1f, 0.95f)));
        Set(menu, "title", Text("Info Title", group.transform, "", 0, 700));
        Image picture = Image("Info Image", group.transform, 0, 300, 400, 400);
        picture.raycastTarget = false;
        Set(menu, "image", picture);
        Set(menu, "description", Text("Info Description", group.transform, "", 0, -100, 900, 300));
        string[] links = { "instagram", "website", "twitter", "facebook" };
        // The four link buttons sit at x -390, -130, 130, 390 on row -400; they are built with no
        // target or method, and each is stored in the field named by its string.
        for (int i = 0; i < links.Length; i++) Set(menu, links[i], Button(links[i] + " Button", group.transform, -390 + i * 260, -400, label: links[i]));
        Button("Buy Button", group.transform, 0, -600, buyTarget, buy, label: "Get");
        Button("Close Button", group.transform, 0, -780, closeTarget, close, label: "Close");
    }

    /// <summary>A shop item: a customization that is free, the default, or bought from the store.</summary>
    static PurchasableItemDefinition ShopItem(string id, CustomizationItemType type, PurchaseType purchaseType, int sortOrder, string name, params CustomizationAction[] actions)
    {
        // The description defaults to the name, and the image is looked up by the name until a
        // caller replaces it.
        PurchasableItemDefinition item = new PurchasableItemDefinition { type = type, purchaseType = purchaseType, sortOrder = sortOrder, defaultName = name, defaultDescription = name, image = Sprite(name) };
        // The id is lowercased before it is stored, so "duvet_blank" stays the same, while ids
        // that GameItem builds from room object names lose their capitals.
        Set(item, "purchasableID", id.ToLower());
        item.actions.AddRange(actions);
        // Items are appended in call order; sortOrder is stored separately on each item.
        definitions.purchaseDefinition.purchasableItems.Add(item);
        return item;
    }

    /// <summary>A mini-game's customization: picks the entry customizationID of the game's definition for the room object.</summary>
    static PurchasableItemDefinition GameItem(string roomObject, CustomizationItemType type, string customizationID, PurchaseType purchaseType, int sortOrder, string name)
    {
        // The id joins the room object and the customization id with an underscore; "Lamp" and
        // "Blue" would give "lamp_blue" after ShopItem lowercases it. The action targets the
        // button returned by ButtonOf for that room object.
        return ShopItem(roomObject + "_" + customizationID, type, purchaseType, sortOrder, name,
            new CustomizationAction { type = CustomizationActionType.Interaction, target = ButtonOf(roomObject), customizationID = customizationID });
    }
}
