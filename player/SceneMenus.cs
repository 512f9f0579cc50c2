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
        group = Ui(name.Replace(" Canvas", "") + " Group", canvas.transform, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        return canvas;
    }

    static void Menus()
    {
        CanvasGroup group;
        GameObject main = MenuCanvas("Main Menu Canvas", 30, out group);
        MainMenu mainMenu = main.AddComponent<MainMenu>();
        Set(mainMenu, "menuBackground", menuBackground);
        Set(mainMenu, "mainMenuGroup", group);
        string[] pages = { "StartSkinOptions", "StartRoomOptions", "StartOtherOptions", "StartPrivacyOptions", "StartCredits" };
        string[] labels = { "Skin", "Room", "Options", "Privacy", "Credits" };
        for (int i = 0; i < pages.Length; i++) Button(labels[i] + " Button", group.transform, 0, 500 - i * 160, flow, pages[i], label: labels[i]);
        Set(mainMenu, "exitButton", Button("Exit Button", group.transform, 0, -400, flow, "ExitApplication", label: "Exit").gameObject);
        Button("Close Button", group.transform, 0, -700, mainMenu, "CloseMainMenu", label: "Close");
        flow.mainMenuCanvas = main;

        GameObject interaction = MenuCanvas("Interaction Menu Canvas", 30, out group);
        InteractionMenu interactionMenu = interaction.AddComponent<InteractionMenu>();
        Set(interactionMenu, "menuBackground", menuBackground);
        Set(interactionMenu, "interactionMenuGroup", group);
        List<GameObject> customizationButtons = new List<GameObject>();
        for (int i = 0; i < 3; i++) customizationButtons.Add(TextButton("Customization " + i, group.transform, 0, 500 - i * 160, interactionMenu, "ShowCustomization", i).gameObject);
        Set(interactionMenu, "customizationButtons", customizationButtons);
        Button("Tutorial Button", group.transform, 0, -100, interactionMenu, "ShowTutorial", label: "How to play");
        Button("Back Button", group.transform, 0, -400, interactionMenu, "BackButton", label: "Back");
        Button("Close Interaction Button", group.transform, 0, -700, interactionMenu, "CloseInteraction", label: "Close");
        flow.interactionMenuCanvas = interaction;

        GameObject toggles = MenuCanvas("Toggle Options Canvas", 35, out group);
        ToggleOptionsMenu toggleMenu = toggles.AddComponent<ToggleOptionsMenu>();
        Set(toggleMenu, "optionsMenuGroup", group);
        toggleMenu.title = Text("Toggle Title", group.transform, "", 0, 700);
        ToggleGroup toggleGroup = Ui("Toggles", group.transform).AddComponent<ToggleGroup>();
        List<Toggle> toggleList = new List<Toggle>();
        for (int i = 0; i < 3; i++)
        {
            Toggle toggle = Ui("Toggle " + i, toggleGroup.transform, 0, 400 - i * 160, 400, 100, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            toggle.group = toggleGroup;
            toggle.onValueChanged.AddPersistentListener(toggleMenu, "OnToggle", i);
            Text("Label", toggle.transform, "", 0, 0, 400, 100);
            toggleList.Add(toggle);
        }
        Set(toggleMenu, "toggles", toggleList);
        Button("Close Button", group.transform, 0, -700, toggleMenu, "OnCloseButton", label: "Close");
        flow.toggleOptionsCanvas = toggles;

        GameObject customization = MenuCanvas("Interaction Customization Options Canvas", 35, out group);
        InteractionCustomizationOptionsMenu customizationMenu = customization.AddComponent<InteractionCustomizationOptionsMenu>();
        List<GameObject> boxes = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            Button box = Button("Box " + i, group.transform, i % 2 == 0 ? -250 : 250, 300 - (i / 2) * 400);
            InteractionCustomizationItemController item = box.gameObject.AddComponent<InteractionCustomizationItemController>();
            item.title = Text("Title", box.transform, "", 0, -80, 400, 60);
            item.image = Image("Image", box.transform, 0, 40, 160, 160);
            item.image.raycastTarget = false;
            item.selection = Ui("Selection", box.transform, 0, 0, 240, 240, typeof(Image));
            item.selection.GetComponent<Image>().raycastTarget = false;
            Wire(box, item, "StartInfo");
            boxes.Add(box.gameObject);
        }
        PageControls(customizationMenu, group, boxes);
        Button("Restore Button", group.transform, 0, -550, customizationMenu, "OnRestorePurchases", label: "Restore purchases");
        Button("Close Button", group.transform, 0, -700, customizationMenu, "OnCloseButton", label: "Close");
        flow.interactionCustomizationOptionsCanvas = customization;

        GameObject info = MenuCanvas("Interaction Customization Info Canvas", 40, out group);
        InteractionCustomizationInfoMenu infoMenu = info.AddComponent<InteractionCustomizationInfoMenu>();
        InfoControls(infoMenu, group, infoMenu, "OnClickItem", flow, "TryCloseInteractionCustomizationInfo");
        flow.interactionCustomizationOptionsInfoCanvas = info;

        GameObject message = MenuCanvas("Purchase Message Canvas", 45, out group);
        PurchaseMessageController messageController = message.AddComponent<PurchaseMessageController>();
        Image messageTap = Backdrop("Purchase Message Background", group.transform, new Color(0f, 0f, 0f, 0.4f));
        Wire(messageTap.gameObject.AddComponent<Button>(), messageController, "TryClosePurchaseMessage");
        Set(messageController, "group", group);
        Set(messageController, "text", Text("Purchase Message Text", group.transform, "", 0, 0, 900, 300));
        Set(messageController, "textColor", TextColor);
        TextFader messageEnd = Fader("Purchase Message End Text", group.transform, -200);
        Set(messageController, "endText", messageEnd.gameObject);
        Set(messageController, "endFader", messageEnd);
        Set(messageController, "endTextText", "Tap to continue");
        flow.purchaseMessageCanvas = message;
    }

    /// <summary>The title, page arrows and page number of a customization page (room or interaction).</summary>
    static void PageControls(Component menu, CanvasGroup group, List<GameObject> boxes)
    {
        Set(menu, "optionsMenuGroup", group);
        Set(menu, "title", Text("Title", group.transform, "", 0, 750));
        Set(menu, "pageBack", Button("Page Back", group.transform, -350, -350, menu, "OnPageBackClicked", label: "<"));
        Set(menu, "pageForward", Button("Page Forward", group.transform, 350, -350, menu, "OnPageForwardClicked", label: ">"));
        Set(menu, "pageNumber", Text("Page Number", group.transform, "", 0, -350, 200, 80));
        Set(menu, "boxes", boxes);
        Set(menu, "comingSoon", Sprite("Coming Soon"));
    }

    /// <summary>An item's info panel (room or interaction): its picture and words, buy or apply, close, the maker's links.</summary>
    static void InfoControls(Component menu, CanvasGroup group, UnityEngine.Object buyTarget, string buy, UnityEngine.Object closeTarget, string close)
    {
        Set(menu, "background", Backdrop("Info Background", group.transform, new Color(1f, 1f, 1f, 0.95f)));
        Set(menu, "title", Text("Info Title", group.transform, "", 0, 700));
        Image picture = Image("Info Image", group.transform, 0, 300, 400, 400);
        picture.raycastTarget = false;
        Set(menu, "image", picture);
        Set(menu, "description", Text("Info Description", group.transform, "", 0, -100, 900, 300));
        string[] links = { "instagram", "website", "twitter", "facebook" };
        for (int i = 0; i < links.Length; i++) Set(menu, links[i], Button(links[i] + " Button", group.transform, -390 + i * 260, -400, label: links[i]));
        Button("Buy Button", group.transform, 0, -600, buyTarget, buy, label: "Get");
        Button("Close Button", group.transform, 0, -780, closeTarget, close, label: "Close");
    }

    /// <summary>A shop item: a customization that is free, the default, or bought from the store.</summary>
    static PurchasableItemDefinition ShopItem(string id, CustomizationItemType type, PurchaseType purchaseType, int sortOrder, string name, params CustomizationAction[] actions)
    {
        PurchasableItemDefinition item = new PurchasableItemDefinition { type = type, purchaseType = purchaseType, sortOrder = sortOrder, defaultName = name, defaultDescription = name, image = Sprite(name) };
        Set(item, "purchasableID", id.ToLower());
        item.actions.AddRange(actions);
        definitions.purchaseDefinition.purchasableItems.Add(item);
        return item;
    }

    /// <summary>A mini-game's customization: picks the entry customizationID of the game's definition for the room object.</summary>
    static PurchasableItemDefinition GameItem(string roomObject, CustomizationItemType type, string customizationID, PurchaseType purchaseType, int sortOrder, string name)
    {
        return ShopItem(roomObject + "_" + customizationID, type, purchaseType, sortOrder, name,
            new CustomizationAction { type = CustomizationActionType.Interaction, target = ButtonOf(roomObject), customizationID = customizationID });
    }
}
