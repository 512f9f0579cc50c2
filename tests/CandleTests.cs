/*
 * Plays the candle game through Play's scripted clicks and waits and reads the mood from
 * GameState. One test buys a glow and sets the duration option, then checks the mood rises while
 * the candle is lit and again on closing. The other test checks that after about 101 seconds of
 * burning, further time adds no mood.
 */
using UnityEngine;
using Xunit;

public class CandleTests
{
    static float Mood { get { return GameState.Instance.state.GetMood(); } }

    [Fact]
    public void CandleLitPastALoopAndClosedFromTheMenuRaisesTheMood()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Candle");
            play.Do("click \"Menu Button\"", "wait 1", "click Glow", "wait 1");
            Assert.Contains("Golden Glow | ", play.Screen());
            play.Do("click \"Box 1\"", "wait 1", "click \"Buy Button\"", "wait 1", "click \"Interaction Customization Options Group/Close Button\"", "wait 1");
            play.Do("click \"Menu Button\"", "wait 1", "click Duration", "wait 1");
            // While the Duration page is open, the menu button reports that it is covered.
            Assert.Contains("Menu Button is covered", play.Do("click \"Menu Button\"", "wait 1"));
            play.Do("click \"Toggle 1\"", "click \"Toggle Options Group/Close Button\"", "wait 1");
            // Toggle 1 stores "2 Minutes" as the CandleDuration option in optionsState.
            Assert.Equal("2 Minutes", GameState.Instance.optionsState.options.Find(o => o.type == OptionsItemType.CandleDuration).option);

            float before = Mood;
            play.Do("click Candle", "wait 11");
            Assert.NotNull(GameObject.Find("Glow soft(Clone)"));
            float lit = Mood;
            Assert.True(lit > before);
            play.CloseGame();
            Assert.True(Mood > lit);
            Assert.DoesNotContain("Candle Game", play.WaitFor("button Candle Button\n"));
        }
    }

    [Fact]
    public void CandleStopsRaisingTheMoodAfterMaxLoopsOverTheWholeSession()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Candle");
            play.Do("click Candle", "wait 101");
            float capped = Mood;
            // Twenty more seconds must leave the capped mood exactly as it was.
            play.Do("wait 20");
            Assert.Equal(capped, Mood);
        }
    }
}
