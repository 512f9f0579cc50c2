using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    static readonly string[] TarotCards = { "Fool", "Star", "Sun", "Strength", "Temperance" };
    static readonly string[] TarotTitles = { "The Fool", "The Star", "The Sun", "Strength", "Temperance" };

    /// <summary>
    /// A table of face-down cards, copies of an inactive card template: drag them around, tap one to
    /// turn it over (today's reading); tap it again for its reading. Three decks to choose from.
    /// </summary>
    static GameObject TarotPrefab()
    {
        TarotGame game;
        GameObject root = MiniGame("Tarot Game", SelfCareMiniGameId.Tarot, out game);
        GameObject table = Ui("Tarot Table", root.transform, 0, 0, Screen.width, Screen.height);
        game.darkBackground = Backdrop("Dark Background", table.transform, Color.black).gameObject;
        game.darkBackground.GetComponent<Image>().raycastTarget = false;
        game.darkBackground.SetActive(false);

        GameObject card = Ui("Tarot Card", table.transform, 0, 0, 240, 400, typeof(Image), typeof(Button));
        TarotCardController controller = card.AddComponent<TarotCardController>();
        controller.tarotGame = game;
        controller.back = Image("Card Back", card.transform, 0, 0, 240, 400);
        controller.backOutline = Image("Card Back Outline", card.transform, 0, 0, 250, 410);
        controller.backImage = Image("Card Back Image", card.transform, 0, 0, 160, 160);
        controller.front = Image("Card Front", card.transform, 0, 0, 240, 400);
        controller.frontImage = Image("Card Front Image", card.transform, 0, 40, 200, 280);
        controller.frontText = Text("Card Title", card.transform, "", 0, -160, 240, 60);
        foreach (Image image in new[] { controller.back, controller.backOutline, controller.backImage, controller.front, controller.frontImage }) image.raycastTarget = false;
        Wire(card.GetComponent<Button>(), game, "OnClickCard", card);
        card.SetActive(false);
        game.cardTemplate = card;

        TarotGameDefinition definition = definitions.interactionDefinitions.tarotGameDefinition;
        string[] decks = { "Classic", "Night", "Gilded" };
        for (int d = 0; d < decks.Length; d++)
        {
            TarotGameDefinition.CustomizationDefinition deck = new TarotGameDefinition.CustomizationDefinition { customizationID = decks[d], cardBack = Sprite(decks[d] + " Back"), cardBackImage = Sprite(decks[d] + " Back Image") };
            for (int i = 0; i < TarotCards.Length; i++)
                deck.cardDefinitions.Add(new TarotCardDefinition { cardDefinitionID = "Tarot_" + TarotCards[i], cardTitle = TarotTitles[i], cardSprite = Sprite(decks[d] + " " + TarotCards[i]), config = Config("Tarot/" + TarotCards[i] + ".txt"), themes = new List<string>(), themesReversed = new List<string>() });
            definition.customization.Add(deck);
            GameItem("Tarot", CustomizationItemType.TarotDeck, decks[d], (PurchaseType)d, d, decks[d] + " deck");
        }
        return root;
    }
}
