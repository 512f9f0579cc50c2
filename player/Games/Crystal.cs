/*
 * Builds the crystal mini-game: a background with one glow image, and seven crystal buttons laid
 * out left to right, each with a CrystalController and wired to CrystalGame.PlayCrystal with its
 * own object. A melody button, two feedback canvas groups and the success particles and sound
 * follow, then three crystal packs with shop items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    /// <summary>
    /// Seven crystals in note order, each a button that plays it (PlayCrystal(crystal)), with its
    /// glow and sounds; the glowing background behind them and a button that plays the melody again.
    /// </summary>
    static GameObject CrystalPrefab()
    {
        CrystalGame game;
        GameObject root = MiniGame("Crystal Game", SelfCareMiniGameId.Crystal, out game);
        GameObject background = Ui("Crystal Background", root.transform, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup), typeof(CrystalBackgroundController));
        Image backgroundGlow = Image("Crystal Background Glow", background.transform, 0, 0, Screen.width, Screen.height);
        backgroundGlow.raycastTarget = false;
        Set(background.GetComponent<CrystalBackgroundController>(), "glowImages", new List<Image> { backgroundGlow });
        Set(game, "background", background.GetComponent<CanvasGroup>());

        List<GameObject> crystals = new List<GameObject>();
        // Crystals sit 140 apart from x -420 to 420 (i = 6 gives -420 + 840) and are labelled 1 to
        // 7.
        for (int i = 0; i < 7; i++)
        {
            Button button = Button("Crystal " + (i + 1), root.transform, -420 + i * 140, 0, label: (i + 1).ToString());
            ((RectTransform)button.transform).sizeDelta = new Vector2(120, 300);
            CrystalController crystal = button.gameObject.AddComponent<CrystalController>();
            crystal.crystalGameObject = root;
            crystal.background = Image("Crystal Shape", button.transform, 0, 0, 120, 300).gameObject;
            crystal.glow = Image("Crystal Glow", button.transform, 0, 0, 120, 300).gameObject;
            // The shape and glow images ignore raycasts, so the crystal's button gets the tap.
            crystal.background.GetComponent<Image>().raycastTarget = false;
            crystal.glow.GetComponent<Image>().raycastTarget = false;
            // i / 6f runs from 0 to 1, taking the glow from (1, 0.6, 0.6) at crystal 1 to (0.6,
            // 0.6, 1) at crystal 7; crystal 4 (i = 3) gets (0.8, 0.6, 0.8).
            Set(crystal, "glowColor", Color.Lerp(new Color(1f, 0.6f, 0.6f), new Color(0.6f, 0.6f, 1f), i / 6f));
            // Each crystal gets its own numbered note clip, while every fail clip is built under
            // the same name.
            Set(crystal, "successClip", new AudioClip("Crystal Note " + (i + 1), 0.6f));
            Set(crystal, "successVolume", 1f);
            Set(crystal, "failClip", new AudioClip("Crystal Fail", 0.6f));
            Set(crystal, "failVolume", 1f);
            // The button's own object is the argument, so PlayCrystal learns which crystal was
            // tapped.
            Wire(button, game, "PlayCrystal", button.gameObject);
            crystals.Add(button.gameObject);
        }
        Set(game, "crystals", crystals);
        // This button calls StartPlayMelody on the game.
        Button("Play Melody", root.transform, 0, -500, game, "StartPlayMelody", label: "Listen again");

        Set(game, "moodFeedback", Ui("Mood Feedback", root.transform, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup)).GetComponent<CanvasGroup>());
        Set(game, "boostMoodFeedback", Ui("Boost Mood Feedback", root.transform, 0, 0, Screen.width, Screen.height, typeof(CanvasGroup)).GetComponent<CanvasGroup>());
        Fill(game, "particles", "finalSuccessClip");
        Set(game, "finalSuccessVolume", 1f);

        List<CrystalsGameDefinition.CustomizationDefinition> packs = definitions.interactionDefinitions.crystalsGameDefinition.customization;
        string[] ids = { "Clear", "Rose", "Amethyst" };
        for (int i = 0; i < ids.Length; i++)
        {
            // counterRotate is true only for i == 2, the Amethyst pack.
            packs.Add(new CrystalsGameDefinition.CustomizationDefinition { customizationID = ids[i], crystal = Sprite(ids[i] + " Crystal"), glow = Sprite(ids[i] + " Glow"), counterRotate = i == 2 });
            GameItem("Crystal", CustomizationItemType.CrystalsPack, ids[i], (PurchaseType)i, i, ids[i] + " Crystals");
        }
        return root;
    }
}
