/*
 * Builds the cat mini-game as UI objects with 2D physics. The root gets a polygon collider, and
 * each touchable part is made by CatReaction, which adds a collider and a CatReactionCollider
 * linked back to the game with a reactor kind and an index. A small toucher with its own collider
 * and a Rigidbody2D is built inactive and given to the game. Animators for the eyes, tongue, paws
 * and whiskers, a parting-fur object, particles and mood-keyed values go to the game as well. Eye,
 * collar and trinket customizations come last, each with a shop item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    /// <summary>
    /// The cat: a trigger over the whole cat on the game's object, and a toucher (a small trigger on a
    /// body) that follows the finger; the parts it can touch (eyes, whiskers, paws, tongue, fur) have
    /// reaction triggers of their own.
    /// </summary>
    static GameObject CatPrefab()
    {
        CatGame cat;
        GameObject root = MiniGame("Cat Game", SelfCareMiniGameId.Cat, out cat);
        Transform t = root.transform;
        root.AddComponent<PolygonCollider2D>().SetPath(0, Box(350, 550));

        Image moodFeedback = Image("Mood Feedback", t, 0, 0, Screen.width, Screen.height);
        moodFeedback.raycastTarget = false;
        // Only the mood overlay gets an ImagePulse; both overlays ignore raycasts.
        moodFeedback.gameObject.AddComponent<ImagePulse>();
        Image boostMoodFeedback = Image("Boost Mood Feedback", t, 0, 0, Screen.width, Screen.height);
        boostMoodFeedback.raycastTarget = false;
        Set(cat, "moodFeedback", moodFeedback);
        Set(cat, "boostMoodFeedback", boostMoodFeedback);

        Image body = Image("Cat Body", t, 0, -250, 600, 500);
        // The fur trigger is a child of the body, so it moves with it; its reactorId is 0.
        CatReaction("Fur", body.transform, 0, -50, 300, 150, cat, CatReactor.PartingFur, 0);
        List<HeartBeatSyncController> paws = new List<HeartBeatSyncController>();
        // side is -1 for left and 1 for right. It mirrors x, putting the paws at -150 and 150, and
        // picks the name and the reactor.
        foreach (int side in new[] { -1, 1 })
        {
            Image paw = Image(side < 0 ? "Paw Left" : "Paw Right", body.transform, side * 150, -230, 120, 80);
            paw.gameObject.AddComponent<Animator>();
            // Each paw carries an Animator and a HeartBeatSyncController; the controllers are
            // collected into the paws array in left-then-right order.
            paws.Add(paw.gameObject.AddComponent<HeartBeatSyncController>());
            CatReaction(paw.name + " Reaction", paw.transform, 0, 0, 60, 40, cat, side < 0 ? CatReactor.PawLeft : CatReactor.PawRight, 0);
        }
        Set(cat, "paws", paws.ToArray());

        RectTransform collar = (RectTransform)Ui("Cat Collar", t, 0, 20, 300, 60).transform;
        Set(cat, "catCollar", collar);
        Set(cat, "collar", Image("Collar", collar, 0, 0, 300, 60));
        Set(cat, "trinket", Image("Trinket", collar, 0, -40, 60, 60));

        RectTransform head = Image("Cat Head", t, 0, 250, 500, 400).rectTransform;
        Set(cat, "catHead", head);
        // CatReaction returns the reaction's Transform, so the Animator and then an Image are
        // added to that same object: each eye's picture and its trigger are one object.
        Animator eyeLeft = CatReaction("Eye Left", head, -110, 40, 80, 60, cat, CatReactor.EyeLeft, 0).gameObject.AddComponent<Animator>();
        Animator eyeRight = CatReaction("Eye Right", head, 110, 40, 80, 60, cat, CatReactor.EyeRight, 0).gameObject.AddComponent<Animator>();
        eyeLeft.gameObject.AddComponent<Image>();
        eyeRight.gameObject.AddComponent<Image>();
        Set(cat, "eyeLeft", eyeLeft);
        Set(cat, "eyeRight", eyeRight);
        // The middle eye trigger spans between the two eyes and gets no Animator or Image, only
        // the trigger.
        CatReaction("Eye Mid", head, 0, 40, 100, 60, cat, CatReactor.EyeMid, 0);
        Image tongue = Image("Tongue", head, 0, -120, 60, 60);
        CatReaction("Tongue Reaction", tongue.transform, 0, 0, 60, 60, cat, CatReactor.Tongue, 0);
        Set(cat, "tongue", tongue.gameObject.AddComponent<Animator>());

        // The whiskers get their own container with the head's position and size (0, 250,
        // 500x400), and it is assigned to a public field rather than through Set.
        RectTransform whiskers = (RectTransform)Ui("Cat Whiskers", t, 0, 250, 500, 400).transform;
        cat.catWhiskersParent = whiskers;
        foreach (int side in new[] { -1, 1 })
        {
            Animator[] sideWhiskers = new Animator[3];
            for (int i = 0; i < sideWhiskers.Length; i++)
            {
                string name = (side < 0 ? "Whisker Left " : "Whisker Right ") + i;
                // Each side's whiskers sit at x ±230 and step down at y -40, -80 and -120. The
                // index i is passed as the reactorId, so each side's three whiskers report 0 (top)
                // to 2 (bottom).
                sideWhiskers[i] = CatReaction(name, whiskers, side * 230, -40 - i * 40, 100, 30, cat, side < 0 ? CatReactor.WhiskerLeft : CatReactor.WhiskerRight, i).gameObject.AddComponent<Animator>();
            }
            Set(cat, side < 0 ? "whiskersLeft" : "whiskersRight", sideWhiskers);
        }

        // 2D contacts between colliders need a Rigidbody2D on at least one of them; the toucher
        // supplies it. It starts inactive.
        GameObject toucher = Ui("Cat Toucher", t, 0, 0, 20, 20);
        toucher.AddComponent<PolygonCollider2D>().SetPath(0, Box(10, 10));
        toucher.AddComponent<Rigidbody2D>();
        toucher.SetActive(false);
        Set(cat, "catToucher", toucher);
        Set(cat, "furParticleHolder", Ui("Fur Holder", t, 0, 0, Screen.width, Screen.height));
        // The parting fur is built with no parent and given to the game as a one-element array of
        // its controller. Its two halves, at x -30 and 30, each carry an Animator.
        GameObject fur = Ui("Parting Fur", null, 0, 0, 120, 120);
        Animator[] furSprites = { Image("Fur Left", fur.transform, -30, 0, 60, 120).gameObject.AddComponent<Animator>(), Image("Fur Right", fur.transform, 30, 0, 60, 120).gameObject.AddComponent<Animator>() };
        Set(fur.AddComponent<CatPartingFurController>(), "sprites", furSprites);
        Set(cat, "partingFurs", new[] { fur.GetComponent<CatPartingFurController>() });
        Set(cat, "particles", Ui("Particles", t).AddComponent<ParticleSystem>());
        Fill(cat, "furSound", "purrSound");

        // Values run from very good to very bad: heartbeat factor 0.6 to 1.4, purr volume 1 down
        // to 0.6, purr decay 0.5 to 2.
        Set(cat, "heartbeatFactorPerMood", new MoodValue { veryGoodMoodValue = 0.6f, goodMoodValue = 0.8f, neutralMoodValue = 1f, badMoodValue = 1.2f, veryBadMoodValue = 1.4f });
        Set(cat, "purrVolume", new MoodValue { veryGoodMoodValue = 1f, goodMoodValue = 0.9f, neutralMoodValue = 0.8f, badMoodValue = 0.7f, veryBadMoodValue = 0.6f });
        Set(cat, "purrDecay", new MoodValue { veryGoodMoodValue = 0.5f, goodMoodValue = 0.75f, neutralMoodValue = 1f, badMoodValue = 1.5f, veryBadMoodValue = 2f });

        CatGameDefinition def = definitions.interactionDefinitions.catGameDefinition;
        def.eyes.Add(new CatGameDefinition.EyeCustomizationDefinition { customizationID = "green", color = new Color(0.4f, 0.8f, 0.3f) });
        def.eyes.Add(new CatGameDefinition.EyeCustomizationDefinition { customizationID = "blue", color = new Color(0.3f, 0.5f, 0.9f) });
        def.eyes.Add(new CatGameDefinition.EyeCustomizationDefinition { customizationID = "gold", color = new Color(0.9f, 0.75f, 0.2f) });
        def.collars.Add(new CatGameDefinition.CollarCustomizationDefinition { customizationID = "red", color = new Color(0.8f, 0.2f, 0.2f) });
        def.collars.Add(new CatGameDefinition.CollarCustomizationDefinition { customizationID = "teal", color = new Color(0.2f, 0.6f, 0.6f) });
        def.collars.Add(new CatGameDefinition.CollarCustomizationDefinition { customizationID = "velvet", color = new Color(0.5f, 0.1f, 0.4f) });
        def.trinkets.Add(new CatGameDefinition.TrinketCustomizationDefinition { customizationID = "bell", trinket = Sprite("Bell"), color = new Color(0.9f, 0.8f, 0.3f) });
        def.trinkets.Add(new CatGameDefinition.TrinketCustomizationDefinition { customizationID = "heart", trinket = Sprite("Heart"), color = new Color(0.9f, 0.4f, 0.5f) });
        def.trinkets.Add(new CatGameDefinition.TrinketCustomizationDefinition { customizationID = "star", trinket = Sprite("Star"), color = new Color(0.95f, 0.95f, 0.6f) });
        // names, types and ids line up by index in groups of three. i / 3 picks the type (0–2
        // eyes, 3–5 collars, 6–8 trinkets) and i % 3 gives both the purchase type and the next
        // argument, e.g. i = 5 gives CatCollar, "velvet", (PurchaseType)2.
        string[] names = { "Green eyes", "Blue eyes", "Gold eyes", "Red collar", "Teal collar", "Velvet collar", "Bell", "Heart", "Star" };
        CustomizationItemType[] types = { CustomizationItemType.CatEyes, CustomizationItemType.CatCollar, CustomizationItemType.CatTrinket };
        string[] ids = { "green", "blue", "gold", "red", "teal", "velvet", "bell", "heart", "star" };
        for (int i = 0; i < ids.Length; i++) GameItem("Cat", types[i / 3], ids[i], (PurchaseType)(i % 3), i % 3, names[i]);
        return root;
    }

    /// <summary>A part of the cat that reacts to the toucher: a trigger with a CatReactionCollider.</summary>
    static Transform CatReaction(string name, Transform parent, float x, float y, float w, float h, CatGame cat, CatReactor reactor, int reactorId)
    {
        GameObject go = Ui(name, parent, x, y, w, h);
        // The collider path is Box of half the object's width and height, e.g. the 80x60 eyes pass
        // 40 and 30.
        go.AddComponent<PolygonCollider2D>().SetPath(0, Box(w / 2, h / 2));
        CatReactionCollider reaction = go.AddComponent<CatReactionCollider>();
        // The reaction is linked to the game and keeps its reactor kind and index.
        Set(reaction, "game", cat);
        Set(reaction, "reactor", reactor);
        Set(reaction, "reactorId", reactorId);
        return go.transform;
    }
}
