using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    static readonly string[] MoonPhases = { "New", "WaxingCrescent", "FirstQuarter", "WaxingGibbous", "Full", "WaningGibbous", "LastQuarter", "WaningCrescent" };

    /// <summary>
    /// The night sky: stars, the moon (its button opens the phase's reading once shown) and the
    /// clouds, copies of an inactive template, that the player holds to clear.
    /// </summary>
    static GameObject MoonPrefab()
    {
        MoonGame game;
        GameObject root = MiniGame("Moon Game", SelfCareMiniGameId.Moon, out game);
        root.transform.Find("Moon Game Background").GetComponent<Image>().color = new Color(0.05f, 0.07f, 0.15f);
        GameObject stars = Ui("Stars", root.transform, 0, 0, Screen.width, Screen.height, typeof(ParticleSystem));
        game.stars = stars.AddComponent<ParticleSystemRenderer>();
        game.stars.material = new Material((Shader)null) { name = "Stars" };

        MoonController moon = Ui("Moon", root.transform, 0, 200, 400, 400).AddComponent<MoonController>();
        moon.glow = Image("Moon Glow", moon.transform, 0, 0, 400, 400);
        moon.bloom = Image("Moon Bloom", moon.transform, 0, 0, 400, 400);
        moon.moon = Button("Moon Disc", moon.transform, 0, 0);
        ((RectTransform)moon.moon.transform).sizeDelta = new Vector2(400, 400);
        Wire(moon.moon, game, "OnClickPhase", moon.moon.gameObject);
        moon.moon.interactable = false;
        moon.overlay = Image("Moon Overlay", moon.transform, 0, 0, 400, 400);
        foreach (Image image in new[] { moon.glow, moon.bloom, moon.moon.GetComponent<Image>(), moon.overlay }) image.raycastTarget = false;
        Set(game, "moon", moon);

        GameObject sky = Ui("Sky", root.transform, 0, 200, Screen.width, Screen.height);
        GameObject cloud = Ui("Cloud", sky.transform, 0, 0, 300, 160, typeof(Image));
        Set(cloud.AddComponent<CloudController>(), "moonGame", game);
        cloud.SetActive(false);
        Set(game, "cloudTemplate", cloud);
        for (int i = 0; i < 3; i++) ((List<Sprite>)Get(game, "cloudSprites")).Add(Sprite("Cloud " + i, 300, 160));

        MoonGameDefinition definition = definitions.interactionDefinitions.moonGameDefinition;
        definition.hemisphereDefinitions.Add(new MoonHemisphereDefinition { hemisphereDefinitionID = "Southern", title = "Southern" });
        definition.hemisphereDefinitions.Add(new MoonHemisphereDefinition { hemisphereDefinitionID = "Northern", xScale = -1f, title = "Northern" });
        foreach (string phase in MoonPhases)
        {
            definition.phaseDefinitions.Add(new MoonPhaseDefinition { phaseDefinitionID = "Moon_" + phase, phaseTitle = phase, config = Config("Moon/" + phase + ".txt") });
            definition.imageDefinitions.Add(new MoonImageDefinition { imageDefinitionID = "Moon_Image_" + phase, sprite = Sprite("Moon " + phase) });
        }
        return root;
    }
}
