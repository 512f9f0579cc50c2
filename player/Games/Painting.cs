using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    /// <summary>
    /// The sliding puzzle: PaintingGame clones slot images, slots and tiles ("Tile y x", "Slot y x")
    /// into three parents that share one frame, tiles above slots. A tile is dragged into the empty
    /// slot next to it. The paintings are sprites in the definition.
    /// </summary>
    static GameObject PaintingPrefab()
    {
        PaintingGame painting;
        GameObject root = MiniGame("Painting Game", SelfCareMiniGameId.Painting, out painting);
        Image wall = Backdrop("Painting Wall", root.transform, Color.white);
        Image mood = Image("Mood Feedback", root.transform, 0, 0, Screen.width, Screen.height);
        Image boost = Image("Boost Mood Feedback", root.transform, 0, 0, Screen.width, Screen.height);
        wall.raycastTarget = mood.raycastTarget = boost.raycastTarget = false;
        Set(painting, "wall", wall);
        Set(painting, "moodFeedback", mood);
        Set(painting, "boostMoodFeedback", boost);

        GameObject board = Ui("Board", root.transform, 0, 0, 600, 600);
        GameObject slotImages = Ui("Slot Images", board.transform, 0, 0, 600, 600);
        GameObject slots = Ui("Slots", board.transform, 0, 0, 600, 600);
        GameObject tiles = Ui("Tiles", board.transform, 0, 0, 600, 600);
        Image slotImage = Image("Slot Image", slotImages.transform);
        slotImage.raycastTarget = false;
        slotImage.gameObject.SetActive(false);
        Image tile = Image("Tile", tiles.transform);
        tile.gameObject.AddComponent<PaintingTileController>().paintingGame = painting;
        tile.gameObject.SetActive(false);
        Image slot = Image("Slot", slots.transform);
        PaintingSlotController slotController = slot.gameObject.AddComponent<PaintingSlotController>();
        Set(slotController, "paintingGame", painting);
        slotController.targetTile = tile.gameObject;
        slot.gameObject.SetActive(false);
        Image finished = Image("Finished Piece", board.transform, 0, 0, 600, 600);
        finished.raycastTarget = false;

        Set(painting, "slotImageParent", slotImages);
        Set(painting, "slotImageTemplate", slotImage.gameObject);
        Set(painting, "slotParent", slots);
        Set(painting, "slotTemplate", slot.gameObject);
        Set(painting, "tileParent", tiles);
        Set(painting, "tileTemplate", tile.gameObject);
        Set(painting, "finishedPiece", finished.gameObject);
        Set(painting, "gridDimension", 600);
        Fill(painting, "tileMaterialSetting", "finalSuccessClip", "successClip");
        Set(painting, "finalSuccessVolume", 1f);
        painting.successVolume = 1f;

        string[] paintings = { "meadow", "seaside", "night_sky" };
        foreach (string id in paintings)
            definitions.interactionDefinitions.paintingGameDefinition.customization.Add(new PaintingGameDefinition.CustomizationDefinition { customizationID = id, painting = Sprite("Painting " + id, 12, 12) });
        GameItem("Painting", CustomizationItemType.PaintingPainting, "meadow", PurchaseType.Default, 0, "Meadow");
        GameItem("Painting", CustomizationItemType.PaintingPainting, "seaside", PurchaseType.Free, 1, "Seaside");
        GameItem("Painting", CustomizationItemType.PaintingPainting, "night_sky", PurchaseType.Purchasable, 2, "Night Sky");
        return root;
    }
}
