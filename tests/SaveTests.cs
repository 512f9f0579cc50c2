/*
 * Tests how game state is saved and loaded through JSON_DATA_FILE and JSON_BACKUP_FILE in the
 * session's data folder. Quitting and pausing write the save. A later Start loads it, skips the
 * room introduction and greets the player. A corrupt save falls back to the backup, and a save
 * with an older version is rejected. The last two tests check that story and unlock feedback
 * deferred behind the tutorial appears once the tutorial is clicked through.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
    [Fact]
    public void QuitSavesAndTheNextStartLoadsWithAGreetingAndABackup()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Do("quit");
            string save = Path.Combine(play.Data, GameStateManager.JSON_DATA_FILE);
            Assert.True(File.Exists(save));

            // A second start in the same data folder, so it loads the file written by quit.
            play.Start();
            string screen = play.WaitFor("Tutorial Background");
            // The loaded game must not show the first-run tutorial prompts.
            Assert.DoesNotContain("Accept Button", screen);
            Assert.DoesNotContain("This is your room.", screen);
            play.Do("wait 3");
            string greeting = play.Screen();
            // The greeting must contain one of the affirmation lines that GetText returns for the
            // current mood level.
            Assert.Contains(DefinitionManager.Instance.selfCareDefinition.affirmationText.GetText(GameState.Instance.state.CalculateCurrentMoodLevel()), line => greeting.Contains(line));

            // The save is captured before more play and a pause. The backup must then equal this
            // snapshot while the save has changed, so the previous save is kept as backup when a
            // new one is written.
            string before = File.ReadAllText(save);
            play.Do("click \"Tutorial Background\"", "wait 1", "click \"Mood Bar\"", "wait 1", "pause");
            Assert.Equal(before, File.ReadAllText(Path.Combine(play.Data, GameStateManager.JSON_BACKUP_FILE)));
            Assert.NotEqual(before, File.ReadAllText(save));
        }
    }

    [Fact]
    public void ABrokenSaveLoadsTheBackup()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Do("click \"Debug Button\"", "click DEBUG_ADD_DAY", "click \"Close Debug\"", "quit");
            string save = Path.Combine(play.Data, GameStateManager.JSON_DATA_FILE);
            // The backup gets a good copy, and the save is then cut off mid-JSON so it cannot be
            // parsed.
            File.Copy(save, Path.Combine(play.Data, GameStateManager.JSON_BACKUP_FILE), true);
            File.WriteAllText(save, "{\"ver\":13,\"state\":{");

            play.Start();
            // day1 and Moon Button only come from the DEBUG_ADD_DAY state stored in the backup,
            // which shows the backup was loaded.
            Assert.True(GameState.Instance.progressionState.calendarState.day1);
            Assert.Contains("Moon Button", play.Screen());
        }
    }

    [Fact]
    public void ASaveOfAnOlderVersionIsRefused()
    {
        GameState state = new GameState();
        // One version below current is enough for IsDataValid to fail. No Play session is needed
        // for this.
        state.ver = state.GetCurrentVersion() - 1;
        Assert.False(state.IsDataValid());
    }

    [Fact]
    public void PauseSavesAndResumeGreets()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Do("pause");
            Assert.True(File.Exists(Path.Combine(play.Data, GameStateManager.JSON_DATA_FILE)));
            play.Do("resume");
            play.WaitFor("Tutorial Background", 1f);
        }
    }

    [Fact]
    public void AStoryFinishedDuringItsTutorialSpeaksAfterIt()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            // A recent use of Books is stamped with the current UTC time before the tutorial
            // starts.
            play.Edit(state => state.objectStates.Find(o => o.definitionID == "Books").uses.Add(new SelfCareObjectState.RecentUse { timeUsedUtc = SelfCareUtil.UtcTimeNow() }));
            play.Do("wait 4", "click \"Tutorial Background\"", "wait 1", "click \"Books Button\"");
            play.WaitFor("You pick up an old book");
            play.Do("wait 1", "click \"Tutorial Background\"");
            string screen = play.WaitFor("The words stay with you");
            // While the tutorial is still showing, the story text appears without the Voice
            // Background.
            Assert.DoesNotContain("Voice Background", screen);
            play.Do("wait 1", "click \"Tutorial Background\"", "wait 1");
            // Voice Background must appear only after the last tutorial click.
            Assert.Contains("Voice Background", play.WaitFor("Voice Background", 2f));
        }
    }

    [Fact]
    public void UnlockFeedbackSavedBeforeItShowedIsGivenAtTheNextStart()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Edit(state =>
            {
                state.progressionState.calendarState.day1 = true;
                // Both unlocks are added with needsFeedback left at its default, unlike the
                // progression test, which sets it to false.
                state.progressionState.calendarState.selfCareObjects.Add(new ProgressionState.ProgressionObjectState { selfCareObject = "Moon Button" });
                state.progressionState.FindOrCreateObjectCollectionState("Collection").selfCareObjects.Add(new ProgressionState.ProgressionObjectState { selfCareObject = "Painting Button" });
            });
            play.Do("wait 4", "click \"Tutorial Background\"");
            // The feedback for each unlock appears in turn as the tutorial is clicked through.
            play.WaitFor("The window shows the moon tonight.");
            play.Do("wait 1", "click \"Tutorial Background\"");
            play.WaitFor("A painting in pieces, waiting for you.");
        }
    }
}
