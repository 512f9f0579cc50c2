/*
 * Builds the bubbles kaleidoscope: one source particle system, six mirror systems, an attractor
 * carrying a FlockingInfluencer, and a rotation centre. Five FlockingAlgorithm components are
 * added to the root, one for each mood, each pointed at the same centre and attractor. Mood-keyed
 * petal values and a start clip go to BubblesGame. Three shape customizations, each with two named
 * materials, follow with their shop items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    /// <summary>
    /// The kaleidoscope, centred on the world origin (the attractor follows the touch's world
    /// point): the source petals that flock, six mirrored petal systems, the attractor that a touch
    /// moves, a rotation centre, and one flocking algorithm a mood.
    /// </summary>
    static GameObject BubblesPrefab()
    {
        BubblesGame game;
        GameObject root = MiniGame("Bubbles Game", SelfCareMiniGameId.Bubbles, out game);
        Transform kaleidoscope = Ui("Kaleidoscope", root.transform, 0, 0, Screen.width, Screen.height).transform;
        Text("Bubbles Title", root.transform, "Bubbles", 0, 800);

        ParticleSystem source = Ui("Source Petals", kaleidoscope).AddComponent<ParticleSystem>();
        // MainModule is a struct that writes through to its system, so setting startLifetime on
        // this copy still changes the source: petals live 6 seconds.
        ParticleSystem.MainModule main = source.main;
        main.startLifetime = 6f;
        Set(game, "sourcePetal", source);
        List<ParticleSystem> mirrors = new List<ParticleSystem>();
        for (int i = 0; i < 6; i++)
        {
            GameObject mirror = Ui("Petals " + i, kaleidoscope, 0, 0, 100, 100, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            mirrors.Add(mirror.GetComponent<ParticleSystem>());
        }
        Set(game, "syncPetals", mirrors);
        Set(game, "emitRate", 10f);
        // Values drop as the mood worsens: 40 for very good, then 32, 24 and 16, down to 12 for
        // very bad.
        Set(game, "petalResolutions", new MoodValueInt { veryGoodMoodValue = 40, goodMoodValue = 32, neutralMoodValue = 24, badMoodValue = 16, veryBadMoodValue = 12 });

        GameObject attractor = Ui("Attractor", kaleidoscope, 0, 0, 100, 100, typeof(FlockingInfluencer));
        Set(game, "attractor", attractor);
        Transform centre = Ui("Rotation Centre", kaleidoscope, 200, 100).transform;
        string[] moods = { "VeryGoodMood", "GoodMood", "NeutralMood", "BadMood", "VeryBadMood" };
        for (int i = 0; i < moods.Length; i++)
        {
            // All five algorithms sit on one root, so they are told apart only by the field each
            // is stored in. Rotation speed falls by 20 per mood index: 140 for VeryGoodMood, then
            // 120, 100 and 80, down to 60 for VeryBadMood.
            FlockingAlgorithm flocking = root.AddComponent<FlockingAlgorithm>();
            flocking.parameters.rotationCentreSpeed = 140f - 20f * i;
            flocking.parameters.separationWeight = 20f;
            flocking.parameters.maxForce = 2000f;
            flocking.rotationCentres.Add(centre);
            flocking.attractors.Add(attractor.GetComponent<FlockingInfluencer>());
            Set(game, "flocking_" + moods[i], flocking);
        }
        Fill(game, "startClip");

        List<BubblesGameDefinition.CustomizationDefinition> shapes = definitions.interactionDefinitions.bubblesGameDefinition.customization;
        string[] ids = { "Petals", "Bubbles", "Stars" };
        for (int i = 0; i < ids.Length; i++)
        {
            List<Material> materials = new List<Material>();
            // Materials are named e.g. "Stars 0" and "Stars 1". As in the other games, i is also
            // cast to PurchaseType for the shop item.
            for (int m = 0; m < 2; m++) materials.Add(new Material((Shader)null) { name = ids[i] + " " + m });
            shapes.Add(new BubblesGameDefinition.CustomizationDefinition { customizationID = ids[i], materials = materials });
            GameItem("Bubbles", CustomizationItemType.BubblesShape, ids[i], (PurchaseType)i, i, ids[i]);
        }
        return root;
    }
}
