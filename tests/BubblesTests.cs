using System.Linq;
using UnityEngine;
using Xunit;

public class BubblesTests
{
    /// <summary>The petals' mean distance from a point of the kaleidoscope, in canvas pixels from its centre.</summary>
    static float MeanDistance(Vector2 point)
    {
        ParticleSystem.Particle[] petals = new ParticleSystem.Particle[100];
        int n = Session.Find("Source Petals").GetComponent<ParticleSystem>().GetParticles(petals);
        return petals.Take(n).Average(p => Vector2.Distance(p.position, point));
    }

    /// <summary>
    /// Held, the petals gather at the finger (the kaleidoscope sits on the world origin, where the
    /// attractor takes the touch's world point); the touched cycle finishes, restarts, and the menu
    /// opens the shapes and closes the game.
    /// </summary>
    [Fact]
    public void TouchedCycleGathersPetalsFinishesAndRestarts()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Bubbles");
            Vector2 finger = new Vector2(300, 100);
            play.Do("wait 1");
            float before = MeanDistance(finger);
            play.Do("touch 840 1060", "wait 2.5");
            Assert.True(MeanDistance(finger) < before / 2, before + " -> " + MeanDistance(finger));
            play.Do("release");
            play.WaitFor("Tap to continue");
            play.Do("click \"Voice Background\"", "wait 1");
            Assert.True(Session.Find("Source Petals").GetComponent<ParticleSystem>().particleCount > 0);

            Assert.Contains("Stars", play.CustomizationPage("Customization 0"));
            play.CloseGame(2);
            Assert.DoesNotContain("Bubbles Game", play.Screen());
            Assert.Contains("Bubbles Button", play.Screen());
        }
    }

    /// <summary>A mood level change in mid-cycle keeps the cycle's flock and resolution: the touched cycle still ends.</summary>
    [Fact]
    public void MoodChangeInMidCycleStillEndsTheCycle()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Bubbles");
            SelfCareState.MoodLevel level = GameState.Instance.state.CalculateCurrentMoodLevel();
            play.Do("wait 1", "click \"Debug Button\"", "click DEBUG_ADD_MOOD", "click DEBUG_ADD_MOOD", "click DEBUG_ADD_MOOD", "click \"Close Debug\"");
            Assert.NotEqual(level, GameState.Instance.state.CalculateCurrentMoodLevel());
            play.Do("touch 840 1060", "wait 0.5", "release");
            play.WaitFor("Tap to continue");
        }
    }
}
