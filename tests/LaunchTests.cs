using System.IO;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void FirstLaunchShowsPrivacyThenTheFirstTutorialThenTheRoom()
    {
        using (Play play = new Play())
        {
            play.Do("wait 0.5");
            Assert.Contains("Accept Button", play.Screen());
            Assert.Contains("is covered by", play.Do("click \"Journal Button\""));
            play.Do("click \"Accept Button\"");
            string screen = play.WaitFor("This is your room.");
            Assert.DoesNotContain("Accept Button", screen);
            play.Do("wait 1", "click \"Tutorial Background\"");
            Assert.True(GameObject.Find("tutorialClick").GetComponent<AudioSource>().isPlaying);
            play.ToRoom();
            screen = play.Screen();
            Assert.Contains("Journal Button", screen);
            Assert.Contains("Mood Bar", screen);
            Assert.Contains("Menu Button", screen);
        }
    }
}
