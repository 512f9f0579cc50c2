/*
 * Moon tests: holding each of the eight clouds clears them, records a reveal time, adds the
 * moonstone for the current phase to the altar and leads to that phase's reading and a share;
 * changing hemisphere mirrors the moon disc and keeps eight clouds.
 */
using System.IO;
using System.Linq;
using PartaGames.Social;
using UnityEngine;
using Xunit;

public class MoonTests
{
    /// <summary>
    /// Only active objects named Cloud(Clone) are counted, so cleared clouds drop out of the count.
    /// </summary>
    static int Clouds() { return Engine.AllGameObjects().Count(go => go.activeInHierarchy && go.name == "Cloud(Clone)"); }

    [Fact]
    public void HeldCloudsClearToTheMoonItsStoneAndItsReading()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Moon", "DEBUG_ADD_DAY");
            Assert.Equal(8, Clouds());
            // Each cloud is held for 1.1 seconds and then given 1.5 seconds to clear before the
            // next touch.
            for (int i = 0; i < 8; i++) play.Do("touch \"Cloud(Clone)\"", "wait 1.1", "release", "wait 1.5");
            Assert.Equal(0, Clouds());
            Assert.NotEqual(0, GameState.Instance.state.moonState.lastRevealTimeUtc);
            string phase = MoonGameDefinitionUtil.CalculatePhase();
            // The altar item's id is the phase id with its Moon_ prefix swapped for
            // Altar_Moonstone_.
            Assert.Contains(GameState.Instance.state.altarState.altarThings, t => t.definitionID == phase.Replace("Moon_", "Altar_Moonstone_"));

            play.Do("wait 5", "click \"Moon Disc\"", "wait 1");
            Assert.Contains(MoonGameDefinitionUtil.FindPhaseDefinition(phase.GetHashCode()).themes[0], play.Screen());
            NativeShare.shared.Clear();
            play.Do("click \"Share Button\"", "wait 0.5");
            Assert.Equal("The moon", NativeShare.shared.Single()[0]);
            // Sharing also writes the screenshot into the session's data folder.
            Assert.True(File.Exists(Path.Combine(play.Data, "SelfCareScreenshot.PNG")));

            play.Dismiss();
            play.CloseGame();
            Assert.DoesNotContain("Moon Disc", play.Screen());
        }
    }

    [Fact]
    public void AHemisphereChangeLeavesNoOldCloudsBehind()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Moon", "DEBUG_ADD_DAY");
            play.Do("click \"Menu Button\"", "wait 1", "click Hemisphere", "wait 1", "click Northern",
                "click \"Toggle Options Canvas/Toggle Options Group/Close Button\"", "wait 1");
            Assert.Equal("Northern", MoonGame.GetHemisphereOption());
            // A negative x scale mirrors the disc for the Northern option.
            Assert.True(Session.Find("Moon Disc").transform.localScale.x < 0);
            Assert.Equal(8, Clouds());
        }
    }
}
