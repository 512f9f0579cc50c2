/*
 * Plays the cat game through Play's touches, finger moves and releases. One test strokes the body
 * over the fur and checks that fur objects appear, the mood lifts only after the stroke has gone
 * on a while, a purr plays and the menu closes the game. The other test checks that each part's
 * animator react flag follows the finger.
 */
using UnityEngine;
using Xunit;

public class CatTests
{
    [Fact]
    public void StrokingTheCatLiftsTheMoodAndTheMenuClosesIt()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Cat");
            float mood = GameState.Instance.state.GetMood();
            play.Do("touch \"Cat Body\"", "move \"Fur\"", "wait 1");
            Assert.NotEqual(0, Session.Find("Fur Holder").transform.childCount);
            // One second in, fur has appeared but the mood is unchanged, and five seconds later it
            // has risen.
            Assert.Equal(mood, GameState.Instance.state.GetMood());
            play.Do("wait 5");
            Assert.True(GameState.Instance.state.GetMood() > mood);
            Assert.Contains(Session.Find("interactionSoundsA").GetComponent<AudioSource>().oneShots, clip => clip.name == "purrSound");
            play.Do("release", "wait 1", "click \"Menu Button\"", "wait 0.5", "click \"Customization 0\"", "wait 1");
            Assert.Contains("Star | 0.99", play.Screen());
            play.Do("click \"Close Button\"", "wait 1", "click \"Menu Button\"", "wait 0.5", "click \"Close Interaction Button\"");
            Assert.DoesNotContain("Cat Game", play.WaitFor("Tap to continue"));
        }
    }

    [Fact]
    public void OnlyThePartsUnderTheFingerReact()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Cat");
            Animator whisker = Session.Find("Whisker Left 1").GetComponent<Animator>();
            Animator eye = Session.Find("Eye Left").GetComponent<Animator>();
            Assert.False(whisker.GetBool("react") || eye.GetBool("reactMainEye"));
            play.Do("touch \"Whisker Left 1\"", "wait 0.2");
            Assert.True(whisker.GetBool("react"));
            Assert.False(eye.GetBool("reactMainEye"));
            // Moving from the whisker to the eye clears the whisker's flag and sets the eye's,
            // with no release in between.
            play.Do("move \"Eye Left\"", "wait 0.2");
            Assert.False(whisker.GetBool("react"));
            Assert.True(eye.GetBool("reactMainEye"));
            play.Do("release", "wait 0.2");
            Assert.False(eye.GetBool("reactMainEye"));
        }
    }
}
