/*
 * One plant test: letting the breathing run raises the mood, then the Shapes and Pace menus change
 * the breathing image and save the Calm pattern, before the game is closed from its menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlantTests
{
    static float Mood { get { return GameState.Instance.state.GetMood(); } }

    [Fact]
    public void PlantBreatheThroughAFewBreathsWithItsShapeAndPaceThenClosedFromTheMenu()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Plant");
            float before = Mood;
            play.Do("wait 37");
            // The mood rises while the breathing runs, with no tap needed.
            Assert.True(Mood > before);
            play.Do("click \"Breathing Image\"", "wait 1");
            play.WaitFor("Well done.");
            play.Do("click \"Tutorial Background\"", "wait 1");

            play.Do("click \"Menu Button\"", "wait 1", "click Shapes", "wait 1");
            Assert.Contains("Lotus | ", play.Screen());
            play.Do("click \"Box 1\"", "wait 1", "click \"Buy Button\"", "wait 1", "click \"Interaction Customization Options Group/Close Button\"", "wait 1");
            // Choosing box 1 swaps the breathing sprite for one whose name starts with flower.
            Assert.StartsWith("flower", Session.Find("Breathing Image").GetComponent<Image>().sprite.name);
            play.Do("click \"Menu Button\"", "wait 1", "click Pace", "wait 1", "click \"Toggle 0\"", "click \"Toggle Options Group/Close Button\"", "wait 1");
            Assert.Equal("Calm", GameState.Instance.optionsState.options.Find(o => o.type == OptionsItemType.BreathePattern).option);

            play.Do("wait 13");
            play.CloseGame();
            // WaitFor returns the screen once the room's Plant Button line appears, and that
            // screen must no longer hold the game.
            Assert.DoesNotContain("Plant Breathe Game", play.WaitFor("button Plant Button\n"));
        }
    }
}
