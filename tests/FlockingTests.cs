using System.Linq;
using UnityEngine;
using Xunit;

public class FlockingTests
{
    /// <summary>Issue 3: a flock started in a huddle spreads to the separation radius and moves to an attractor.</summary>
    [Fact]
    public void IndividualsKeepApartAndFollowAnAttractor()
    {
        FlockingAlgorithm flock = new GameObject("Flock").AddComponent<FlockingAlgorithm>();
        FlockingInfluencer attractor = new GameObject("Attractor").AddComponent<FlockingInfluencer>();
        attractor.transform.localPosition = new Vector3(250, 0, 0);
        attractor.force = 4f;
        flock.attractors.Add(attractor);
        flock.Initialize();
        Vector2[] pos = Enumerable.Range(0, 8).Select(i => new Vector2(i % 3 * 5, i / 3 * 5)).ToArray();
        Vector2[] vel = new Vector2[8];
        foreach (Vector2 p in pos) flock.CreateIndividual(p, p, Vector2.zero);
        for (int frame = 0; frame < 300; frame++)
        {
            flock.UpdatePass1();
            for (int i = 0; i < 8; i++) flock.UpdatePass2(flock.GetIndividual(i), pos[i], pos[i], vel[i]);
            for (int i = 0; i < 8; i++)
            {
                flock.UpdatePass3(flock.GetIndividual(i));
                foreach (Vector2 force in flock.GetIndividual(i).GetForces()) vel[i] += force / 30f;
            }
            for (int i = 0; i < 8; i++) pos[i] += vel[i] / 30f;
        }
        float closest = pos.SelectMany((p, i) => pos.Skip(i + 1).Select(q => Vector2.Distance(p, q))).Min();
        Vector2 centre = new Vector2(pos.Average(p => p.x), pos.Average(p => p.y));
        Assert.True(closest > 40f, "closest " + closest);
        Assert.True(Vector2.Distance(centre, attractor.transform.localPosition) < 100f, "centre " + centre);
    }
}
