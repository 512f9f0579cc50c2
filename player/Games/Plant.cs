using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    /// <summary>
    /// The plant breathe game: the plant opens and closes with each breath over a swelling
    /// background; a tap on it (PlantBreatheGame.OnTap) tells the game the player is with it.
    /// </summary>
    static GameObject PlantPrefab()
    {
        PlantBreatheGame plant;
        GameObject root = MiniGame("Plant Breathe Game", SelfCareMiniGameId.PlantBreathe, out plant);
        Image background = Image("Background Image", root.transform, 0, 0, Screen.width, Screen.height);
        background.raycastTarget = false;
        Image boost = Image("Boost Image", root.transform, 0, 0, Screen.width, Screen.height);
        boost.raycastTarget = false;
        Button tap = Button("Breathing Image", root.transform, 0, 100, plant, "OnTap");
        ((RectTransform)tap.transform).sizeDelta = new Vector2(600, 600);
        Set(plant, "breathingImage", tap.gameObject);
        Set(plant, "backgroundImage", background.gameObject);
        Set(plant, "boostImage", boost.gameObject);
        Set(plant, "breatheInText", Text("Breathe In Text", root.transform, "Breathe in", 0, -500).gameObject);
        Set(plant, "holdBreathText", Text("Hold Breath Text", root.transform, "Hold", 0, -500).gameObject);
        Set(plant, "breatheOutText", Text("Breathe Out Text", root.transform, "Breathe out", 0, -500).gameObject);
        Set(plant, "textFadeInTime", 0.5f);
        Set(plant, "textFadeOutTime", 0.5f);
        Set(plant, "boostFadeInTime", 1f);
        Set(plant, "boostFadeOutTime", 2f);
        Set(plant, "backgroundImageScaleMin", 1f);
        Set(plant, "backgroundImageScaleMax", 1.2f);

        PlantBreatheGameDefinition definition = definitions.interactionDefinitions.plantBreatheGameDefinition;
        definition.patterns.Add(new PlantBreatheGameDefinition.PatternDefinition { name = "Calm", breatheInTime = 4f, holdBreathTime = 2f, breatheOutTime = 6f });
        definition.patterns.Add(new PlantBreatheGameDefinition.PatternDefinition { name = "Focus", breatheInTime = 4f, holdBreathTime = 4f, breatheOutTime = 4f });
        definition.patterns.Add(new PlantBreatheGameDefinition.PatternDefinition { name = "Sleep", breatheInTime = 4f, holdBreathTime = 7f, breatheOutTime = 8f });
        foreach (string id in new[] { "leaf", "flower", "lotus" })
        {
            PlantBreatheGameDefinition.CustomizationDefinition shape = new PlantBreatheGameDefinition.CustomizationDefinition { customizationID = id, background = Sprite(id + " Background"), boost = Sprite(id + " Boost") };
            for (int i = 0; i < 4; i++) shape.sprites.Add(Sprite(id + " " + i));
            definition.customization.Add(shape);
        }

        GameItem("Plant", CustomizationItemType.BreatheAnimation, "leaf", PurchaseType.Default, 0, "Leaf");
        GameItem("Plant", CustomizationItemType.BreatheAnimation, "flower", PurchaseType.Free, 1, "Flower");
        GameItem("Plant", CustomizationItemType.BreatheAnimation, "lotus", PurchaseType.Purchasable, 2, "Lotus");
        return root;
    }
}
