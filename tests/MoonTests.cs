using System.IO;
using System.Linq;
using PartaGames.Social;
using UnityEngine;
using Xunit;

public class MoonTests
{
    /// <summary>Taps through any tutorial or voice line on screen.</summary>
    internal static void Dismiss(Play play)
    {
        for (string screen = play.Screen(); screen.Contains("Tutorial Background") || screen.Contains("Voice Background"); screen = play.Screen())
            play.Do("wait 1", "click \"" + (screen.Contains("Tutorial Background") ? "Tutorial" : "Voice") + " Background\"", "wait 1");
    }

    /// <summary>From the room: the debug helper's button, then the room object's mini-game.</summary>
    internal static void Open(Play play, string roomObject, params string[] debugHelpers)
    {
        play.Do("click \"Debug Button\"");
        foreach (string helper in debugHelpers) play.Do("click " + helper);
        play.Do("click \"Close Debug\"", "wait 1");
        Dismiss(play);
        play.Do("click \"" + roomObject + " Button\"", "wait 1");
        Dismiss(play);
    }

    static int Clouds() { return Engine.AllGameObjects().Count(go => go.activeInHierarchy && go.name == "Cloud(Clone)"); }

    [Fact]
    public void HeldCloudsClearToTheMoonItsStoneAndItsReading()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            Open(play, "Moon", "DEBUG_ADD_DAY");
            Assert.Equal(8, Clouds());
            for (int i = 0; i < 8; i++) play.Do("touch \"Cloud(Clone)\"", "wait 1.1", "release", "wait 1.5");
            Assert.Equal(0, Clouds());
            Assert.NotEqual(0, GameState.Instance.state.moonState.lastRevealTimeUtc);
            string phase = MoonGameDefinitionUtil.CalculatePhase();
            Assert.Contains(GameState.Instance.state.altarState.altarThings, t => t.definitionID == phase.Replace("Moon_", "Altar_Moonstone_"));

            play.Do("wait 5", "click \"Moon Disc\"", "wait 1");
            Assert.Contains(MoonGameDefinitionUtil.FindPhaseDefinition(phase.GetHashCode()).themes[0], play.Screen());
            NativeShare.shared.Clear();
            play.Do("click \"Share Button\"", "wait 0.5");
            Assert.Equal("The moon", NativeShare.shared.Single()[0]);
            Assert.True(File.Exists(Path.Combine(play.Data, "SelfCareScreenshot.PNG")));

            Dismiss(play);
            play.Do("click \"Menu Button\"", "wait 1", "click \"Close Interaction Button\"", "wait 1");
            Assert.DoesNotContain("Moon Disc", play.Screen());
        }
    }

    [Fact]
    public void AHemisphereChangeLeavesNoOldCloudsBehind()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            Open(play, "Moon", "DEBUG_ADD_DAY");
            play.Do("click \"Menu Button\"", "wait 1", "click Hemisphere", "wait 1", "click Northern",
                "click \"Toggle Options Canvas/Toggle Options Group/Close Button\"", "wait 1");
            Assert.Equal("Northern", MoonGame.GetHemisphereOption());
            Assert.True(Session.Find("Moon Disc").transform.localScale.x < 0);
            Assert.Equal(8, Clouds());
        }
    }
}
