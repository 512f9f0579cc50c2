using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    /// <summary>
    /// The shape to rub clear (the touch receiver over its blocker, both with the gradient
    /// material), the brush, one stencil a mood whose opaque pixels number what the game expects,
    /// and the "Overlay Effect Canvas" that flashes when the shape is clear.
    /// </summary>
    static GameObject MassagerPrefab()
    {
        MassagerGame game;
        GameObject root = MiniGame("Massager Game", SelfCareMiniGameId.Massager, out game);
        Image moodFeedback = Image("Mood Feedback", root.transform, 0, 0, Screen.width, Screen.height);
        Image boostMoodFeedback = Image("Boost Mood Feedback", root.transform, 0, 0, Screen.width, Screen.height);
        Image blocker = Image("Touch Blocker", root.transform);
        Image receiver = Image("Touch Receiver", root.transform);
        foreach (Image image in new[] { moodFeedback, boostMoodFeedback, blocker, receiver }) image.raycastTarget = false;
        blocker.material = new Material((Shader)null) { name = "Massager Gradient" };
        receiver.material = blocker.material;
        Set(game, "moodFeedback", moodFeedback);
        Set(game, "boostMoodFeedback", boostMoodFeedback);
        Set(game, "touchBlocker", blocker.gameObject);
        Set(game, "touchReceiver", receiver.gameObject);
        Text("Massager Title", root.transform, "Massager", 0, 800);

        int[] pixels = { 206519, 116402, 51857, 29258, 13053 };
        Texture2D[] shapes = new Texture2D[pixels.Length];
        for (int i = 0; i < pixels.Length; i++)
        {
            int side = Mathf.CeilToInt(Mathf.Sqrt(pixels[i]));
            shapes[i] = new Texture2D(side, side, TextureFormat.ARGB32, false) { name = "Massager Shape " + i };
            Color[] colors = new Color[side * side];
            for (int p = 0; p < pixels[i]; p++) colors[p] = Color.white;
            shapes[i].SetPixels(colors);
        }
        Set(game, "receiverShapes", shapes);
        Set(game, "brushTexture", Texture("Massager Brush", 120, 120));
        Set(game, "brushFactors", new MoodValue { veryGoodMoodValue = 1, goodMoodValue = 1, neutralMoodValue = 1, badMoodValue = 1, veryBadMoodValue = 1 });
        Set(game, "particleSizes", new MoodValue { veryGoodMoodValue = 0.5f, goodMoodValue = 0.5f, neutralMoodValue = 0.5f, badMoodValue = 0.5f, veryBadMoodValue = 0.5f });
        Set(game, "particleRates", new MoodValueInt { veryGoodMoodValue = 3, goodMoodValue = 3, neutralMoodValue = 2, badMoodValue = 2, veryBadMoodValue = 1 });
        Fill(game, "touchParticles", "activeClip", "successClip");

        GameObject overlay = Root(Canvas("Overlay Effect Canvas", 8, false));
        GameObject completion = Ui("Massager Completion", overlay.transform, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup));
        completion.GetComponent<CanvasGroup>().alpha = 0f;
        Backdrop("Massager Completion Flash", completion.transform, Color.white).raycastTarget = false;
        Set(overlay.AddComponent<OverlayEffects>(), "massagerCompletionCanvasGroup", completion.GetComponent<CanvasGroup>());

        MassagerGameDefinition definition = definitions.interactionDefinitions.massagerGameDefinition;
        string[] ids = { "Dusk", "Meadow", "Ocean" };
        Color[] tints = { new Color(0.9f, 0.6f, 0.5f), new Color(0.6f, 0.85f, 0.5f), new Color(0.4f, 0.6f, 0.9f) };
        for (int i = 0; i < ids.Length; i++)
        {
            Palette palette = new Palette();
            palette.gradients.Add(new Gradient { count = 3, A = tints[i], B = Color.white, C = tints[(i + 1) % 3] });
            MoodPalette moods = new MoodPalette { veryGoodMoodPalette = palette, goodMoodPalette = palette, neutralMoodPalette = palette, badMoodPalette = palette, veryBadMoodPalette = palette };
            definition.customization.Add(new MassagerGameDefinition.CustomizationDefinition { customizationID = ids[i], palette = moods, background = Sprite(ids[i] + " Background") });
            GameItem("Massager", CustomizationItemType.MassagerScene, ids[i], (PurchaseType)i, i, ids[i]);
        }
        return root;
    }
}
