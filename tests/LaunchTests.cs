/*
 * Launch tests: on a first run the privacy dialog must be accepted before taps reach the room, and
 * config numbers written with a dot must parse the same when the current culture uses a decimal
 * comma.
 */
using System.IO;
using System.Reflection;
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
            // The privacy dialog still covers the room, so this tap is refused and the session
            // prints why instead of opening the journal.
            Assert.Contains("is covered by", play.Do("click \"Journal Button\""));
            play.Do("click \"Accept Button\"");
            string screen = play.WaitFor("This is your room.");
            Assert.DoesNotContain("Accept Button", screen);
            play.Do("wait 1", "click \"Tutorial Background\"");
            // A tap on the tutorial is heard: its click sound must be playing straight after.
            Assert.True(GameObject.Find("tutorialClick").GetComponent<AudioSource>().isPlaying);
            play.ToRoom();
            screen = play.Screen();
            Assert.Contains("Journal Button", screen);
            Assert.Contains("Mood Bar", screen);
            Assert.Contains("Menu Button", screen);
        }
    }

    /// <summary>The app's and a room object's configs read a dot decimal the same on a device whose locale writes a comma.</summary>
    [Fact]
    public void ConfigNumbersAreReadTheSameUnderACommaLocale()
    {
        Play.UnderCommaLocale(() =>
        {
            // The app config is given as text holding a dot decimal, which Initialize must read as
            // 0.5 even though the current culture writes decimals with a comma.
            SelfCareDefinition app = new SelfCareDefinition { mainConfig = new TextAsset("TutorialText=Hello\nTutorialArrowX=0.5") };
            app.Initialize();
            Assert.Equal(0.5f, app.tutorial.tutorialTexts[0].arrowPosition.x);
            SelfCareObjectDefinition candle = new SelfCareObjectDefinition();
            // mainConfig is a private field of SelfCareObjectDefinition, so it is set by
            // reflection before Initialize parses it.
            typeof(SelfCareObjectDefinition).GetField("mainConfig", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(candle, new TextAsset("TimeBetweenUses=0.5"));
            candle.Initialize();
            Assert.Equal(0.5f, candle.configValues.waitTimeBetweenUses);
        });
    }
}
