/*
 * Builds the clothes mini-game's templates: six inactive tile backgrounds, each with a shelf
 * strip, an inactive tile whose controller is linked to ClothesGame, an empty "Background Tiles"
 * container and a full-screen line renderer. The game then gets its clothing and tissue sprites,
 * tissue colours, row count and audio. Three wardrobes follow, each with three colour groups of
 * two tints, and each wardrobe gets a shop item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    /// <summary>
    /// The clothes board: ClothesGame builds its tiles (and their backgrounds under "Background
    /// Tiles") from the templates; a finger held down and moved over tiles of one colour traces
    /// a chain. The wardrobes are colour groups in the definition.
    /// </summary>
    static GameObject ClothesPrefab()
    {
        ClothesGame clothes;
        GameObject root = MiniGame("Clothes Game", SelfCareMiniGameId.Clothes, out clothes);
        Image mood = Image("Mood Feedback", root.transform, 0, 0, Screen.width, Screen.height);
        Image boost = Image("Boost Mood Feedback", root.transform, 0, 0, Screen.width, Screen.height);
        // The chained assignment turns raycasts off on both overlays at once.
        mood.raycastTarget = boost.raycastTarget = false;
        Set(clothes, "moodFeedback", mood);
        Set(clothes, "boostMoodFeedback", boost);
        // The container is created but not handed to the game here.
        Ui("Background Tiles", root.transform);

        // One background template per row, six in all, the same count as the rowCount set below.
        // They are added straight to the public template list.
        for (int row = 0; row < 6; row++)
        {
            Image back = Image("Clothes Tile Background " + row, root.transform, 0, 0, 120, 120);
            back.raycastTarget = false;
            back.gameObject.AddComponent<CanvasGroup>();
            back.gameObject.AddComponent<ClothesTileBackgroundController>();
            Image("Shelf", back.transform, 0, -50, 120, 20).raycastTarget = false;
            back.gameObject.SetActive(false);
            clothes.clothesTileBackgroundTemplates.Add(back.gameObject);
        }

        // The tile's own image takes the taps; its clothing child has raycasts off. The tile stays
        // inactive and is stored as clothesTileTemplate.
        Image tile = Image("Clothes Tile", root.transform, 0, 0, 110, 110);
        tile.gameObject.AddComponent<Animator>();
        Set(tile.gameObject.AddComponent<ClothesTileController>(), "clothesGame", clothes);
        Image("Clothes", tile.transform).raycastTarget = false;
        tile.gameObject.SetActive(false);
        clothes.clothesTileTemplate = tile.gameObject;

        // The line spans the screen with raycasts off, so it never blocks the tiles it is drawn
        // over.
        UILineRenderer line = Ui("Line", root.transform, 0, 0, Screen.width, Screen.height).AddComponent<UILineRenderer>();
        line.raycastTarget = false;
        line.gameObject.AddComponent<ImagePulse>();
        Set(clothes, "line", line);

        Set(clothes, "clothesImages", new List<Sprite> { Sprite("Shirt"), Sprite("Sock"), Sprite("Sweater") });
        Set(clothes, "tissueImages", new List<Sprite> { Sprite("Tissue"), Sprite("Crumpled Tissue") });
        ((ColorGroup)Get(clothes, "tissueColorGroup")).colors = new[] { new Color(0.95f, 0.95f, 0.95f), new Color(0.85f, 0.85f, 0.9f) };
        Set(clothes, "rowCount", 6);
        Set(clothes, "finalSuccessClip", new AudioClip("Clothes Success", 1f));
        Set(clothes, "finalSuccessVolume", 1f);
        Set(clothes, "activeClip", new AudioClip("Clothes Trace", 0.2f));
        Set(clothes, "activeVolume", 0.5f);

        string[] wardrobes = { "everyday", "pastel", "bold" };
        Color[][] tints = {
            new[] { new Color(0.3f, 0.4f, 0.8f), new Color(0.4f, 0.5f, 0.9f), new Color(0.8f, 0.3f, 0.3f), new Color(0.9f, 0.4f, 0.4f), new Color(0.3f, 0.7f, 0.4f), new Color(0.4f, 0.8f, 0.5f) },
            new[] { new Color(0.7f, 0.8f, 1f), new Color(0.8f, 0.85f, 1f), new Color(1f, 0.8f, 0.85f), new Color(1f, 0.85f, 0.9f), new Color(0.8f, 1f, 0.85f), new Color(0.85f, 1f, 0.9f) },
            new[] { new Color(0.1f, 0.1f, 0.6f), new Color(0.2f, 0.1f, 0.7f), new Color(0.7f, 0f, 0.1f), new Color(0.8f, 0.1f, 0.2f), new Color(0f, 0.5f, 0.2f), new Color(0.1f, 0.6f, 0.3f) }
        };
        // Group g takes tints 2g and 2g + 1 from its wardrobe row: blue gets entries 0 and 1, red
        // 2 and 3, green 4 and 5. For example, pastel red is (1, 0.8, 0.85) and (1, 0.85, 0.9).
        string[] groups = { "blue", "red", "green" };
        for (int i = 0; i < wardrobes.Length; i++)
        {
            ClothesGameDefinition.CustomizationDefinition wardrobe = new ClothesGameDefinition.CustomizationDefinition { customizationID = wardrobes[i] };
            for (int g = 0; g < groups.Length; g++)
                wardrobe.clothesColorGroups.Add(new ColorGroup { ID = groups[g], colors = new[] { tints[i][2 * g], tints[i][2 * g + 1] } });
            definitions.interactionDefinitions.clothesGameDefinition.customization.Add(wardrobe);
        }
        // Purchase types are written out per wardrobe: Default for everyday, Free for pastel,
        // Purchasable for bold.
        GameItem("Clothes", CustomizationItemType.ClothesWardrobe, "everyday", PurchaseType.Default, 0, "Everyday");
        GameItem("Clothes", CustomizationItemType.ClothesWardrobe, "pastel", PurchaseType.Free, 1, "Pastel");
        GameItem("Clothes", CustomizationItemType.ClothesWardrobe, "bold", PurchaseType.Purchasable, 2, "Bold");
        return root;
    }
}
