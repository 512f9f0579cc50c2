/*
 * Two journal tests, each on a fresh session: an answer typed and then closed from the menu must
 * be saved as one entry that survives a restart, and the Prompts page must hand back to a journal
 * whose close button still works.
 */
using Xunit;

public class JournalTests
{
    [Fact]
    public void JournalClosedFromTheMenuKeepsTheAnswerAndGoesBackToTheRoom()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Journal");
            play.Do("set Answer \"The sun came out\"");
            play.CloseGame();
            play.WaitFor("Tap to continue");
            play.Do("click \"Voice Background\"", "wait 1");
            Assert.DoesNotContain("Journal Game", play.Screen());
            Assert.Contains("button Journal Button\n", play.Screen());
            play.Do("click \"Journal Button\"", "wait 1");
            // The wait text is chosen by the current mood level, so any one line of that level's
            // text may be on screen.
            Assert.Contains(DefinitionManager.Instance.FindSelfCareObjectDefinition("Journal".GetHashCode()).configValues.waitText.GetText(GameState.Instance.state.CalculateCurrentMoodLevel()), line => play.Screen().Contains(line));

            play.Restart();
            // Assert.Single fails unless exactly one entry was saved, and a time above zero shows
            // the entry was stamped.
            JournalState.JournalEntry entry = Assert.Single(GameState.Instance.state.journalState.journalEntries);
            Assert.Equal("The sun came out", entry.message);
            Assert.True(entry.timeUtc > 0);
        }
    }

    [Fact]
    public void PromptsReturnsToTheJournalWhoseCloseButtonThenWorks()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Journal");
            play.Do("click \"Menu Button\"", "wait 1", "click Prompts", "wait 1", "set Questions 2");
            Assert.Contains("\"What would you like to let go of?\"", play.Screen());
            play.Do("click \"Close Journal\"", "wait 1");
            Assert.Contains("Voice Background", play.Screen());
        }
    }
}
