/*
 * Builds the candle mini-game: a single transparent 400x900 button that calls
 * CandleGame.OnInteract, with the glow container, wax and flame as its children, each handed to
 * the game, then registers three glows and three waxes, each with a shop item.
 */
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    /// <summary>
    /// The candle: a tap on it lights the flame (CandleGame.OnInteract), the glow grows behind it;
    /// glows and waxes are the game's customizations.
    /// </summary>
    static GameObject CandlePrefab()
    {
        CandleGame candle;
        GameObject root = MiniGame("Candle Game", SelfCareMiniGameId.Candle, out candle);
        // The button's own image is made transparent, so only its children show. The wax and flame
        // have raycasts off, so a tap anywhere in the 400x900 area reaches the button.
        Button tap = Button("Candle", root.transform, 0, -200, candle, "OnInteract");
        ((RectTransform)tap.transform).sizeDelta = new Vector2(400, 900);
        tap.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        // Later siblings draw on top, so the glow container, created first, sits behind the wax
        // and flame.
        GameObject glowContainer = Ui("Glow Container", tap.transform, 0, 250, 600, 600);
        Image wax = Image("Wax", tap.transform, 0, -150, 200, 500);
        wax.raycastTarget = false;
        GameObject flameContainer = Ui("Flame Container", tap.transform, 0, 100, 100, 100);
        Image flame = Image("Flame", flameContainer.transform, 0, 80, 80, 160);
        flame.raycastTarget = false;
        flame.gameObject.AddComponent<Animator>();
        Set(candle, "flameContainer", flameContainer);
        Set(candle, "flame", flame.gameObject);
        Set(candle, "glowContainer", glowContainer);
        Set(candle, "wax", wax.gameObject);

        CandleGameDefinition definition = definitions.interactionDefinitions.candleGameDefinition;
        // The glow objects hang under a separate root with no parent, not under the game, and each
        // glow definition references its own object.
        GameObject glows = Ui("Candle Glows", null);
        string[] glowIDs = { "warm", "soft", "golden" };
        Color[] glowEnds = { new Color(1f, 0.7f, 0.3f, 0.8f), new Color(1f, 0.9f, 0.8f, 0.6f), new Color(1f, 0.85f, 0.2f, 0.9f) };
        // glowStart keeps the end colour's RGB with alpha 0.1, e.g. warm runs from (1, 0.7, 0.3,
        // 0.1) to (1, 0.7, 0.3, 0.8).
        for (int i = 0; i < glowIDs.Length; i++)
        {
            Image glow = Image("Glow " + glowIDs[i], glows.transform, 0, 0, 600, 600);
            glow.raycastTarget = false;
            definition.glows.Add(new CandleGameDefinition.GlowCustomizationDefinition { customizationID = glowIDs[i], glow = glow.gameObject, glowStart = new Color(glowEnds[i].r, glowEnds[i].g, glowEnds[i].b, 0.1f), glowEnd = glowEnds[i] });
        }
        string[] waxIDs = { "white", "lavender", "rose" };
        foreach (string id in waxIDs) definition.waxes.Add(new CandleGameDefinition.WaxCustomizationDefinition { customizationID = id, wax = Sprite("Wax " + id) });

        // Both groups pair index 0 with Default, 1 with Free and 2 with Purchasable. The enum
        // members are written out here rather than cast from the index.
        GameItem("Candle", CustomizationItemType.CandleGlow, "warm", PurchaseType.Default, 0, "Warm Glow");
        GameItem("Candle", CustomizationItemType.CandleGlow, "soft", PurchaseType.Free, 1, "Soft Glow");
        GameItem("Candle", CustomizationItemType.CandleGlow, "golden", PurchaseType.Purchasable, 2, "Golden Glow");
        GameItem("Candle", CustomizationItemType.CandleWax, "white", PurchaseType.Default, 0, "White Wax");
        GameItem("Candle", CustomizationItemType.CandleWax, "lavender", PurchaseType.Free, 1, "Lavender Wax");
        GameItem("Candle", CustomizationItemType.CandleWax, "rose", PurchaseType.Purchasable, 2, "Rose Wax");
        return root;
    }
}
