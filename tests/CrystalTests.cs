using System.Collections.Generic;
using System.Linq;
using Xunit;

public class CrystalTests
{
    /// <summary>Unlocked on the fourth calendar day: its melody, read by watching the crystals, played back succeeds and restarts.</summary>
    [Fact]
    public void RepeatedMelodySucceedsAndRestarts()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Crystal", "DEBUG_ADD_DAY", "DEBUG_ADD_DAY", "DEBUG_ADD_DAY", "DEBUG_ADD_DAY");
            foreach (int crystal in Listen(play)) play.Do("click \"Crystal " + crystal + "\"", "wait 0.7");
            play.WaitFor("Tap to continue");
            play.Do("click \"Voice Background\"", "wait 1");
            Assert.NotEmpty(Listen(play));

            Assert.Contains("Rose Crystals", play.CustomizationPage("Crystals"));
            play.CloseGame(2);
            Assert.DoesNotContain("Crystal 1", play.Screen());
            Assert.Contains("Crystal Button", play.Screen());
        }
    }

    /// <summary>The melody as it is seen: the crystal that starts to play, note by note, until none has played for a second.</summary>
    static List<int> Listen(Play play)
    {
        List<CrystalController> crystals = Enumerable.Range(1, 7).Select(i => Session.Find("Crystal " + i).GetComponent<CrystalController>()).ToList();
        List<int> melody = new List<int>();
        bool[] playing = new bool[7];
        for (int quiet = 0, frame = 0; (quiet < 30 || melody.Count == 0) && frame < 300; quiet++, frame++)
        {
            play.Do("wait 0.03");
            for (int i = 0; i < 7; i++)
            {
                bool now = crystals[i].state == CrystalController.State.PlaySuccess;
                if (now) quiet = 0;
                if (now && !playing[i]) melody.Add(i + 1);
                playing[i] = now;
            }
        }
        return melody;
    }
}
