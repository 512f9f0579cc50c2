/*
 * Tests unlock and progression rules by running the game in a Play session. Each test edits the
 * saved state, drives the game with scripted commands such as drag, click and wait, and then
 * checks GameState and the visible screen. Every session sits in a using block, so each one is
 * disposed when its test ends.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressionTests
{
    [Fact]
    public void ObjectsUnlockedBeforeAreNotUnlockedAgainByARestartingMiniGame()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            // Books gets two progression uses, and Altar Button and Painting Button are recorded
            // as unlocked with no feedback pending. The Single checks below can then detect a
            // second copy of either unlock.
            play.Edit(state =>
            {
                Play.SetMood(state, 79.5f);
                state.objectStates.Find(o => o.definitionID == "Books").progressionUses = 2;
                state.progressionState.altarState.selfCareObjects.Add(new ProgressionState.ProgressionObjectState { selfCareObject = "Altar Button", needsFeedback = false });
                state.progressionState.FindOrCreateObjectCollectionState("Collection").selfCareObjects.Add(new ProgressionState.ProgressionObjectState { selfCareObject = "Painting Button", needsFeedback = false });
            });
            play.Open("Books");
            // Each of the 24 letters (2 rows of 12) is dragged onto the slot with the same
            // indices, for example "Letter 1-3" onto "Slot 1-3".
            for (int row = 0; row < 2; row++)
                for (int i = 0; i < 12; i++) play.Do("drag \"Letter " + row + "-" + i + "\" \"Slot " + row + "-" + i + "\"");
            play.Do("wait 3");
            // Exactly one altar thing should come from the finished game, and each unlock list
            // must still hold only its one entry, so nothing was unlocked a second time.
            Assert.Single(GameState.Instance.state.altarState.altarThings);
            Assert.Single(GameState.Instance.progressionState.altarState.selfCareObjects);
            Assert.Single(GameState.Instance.progressionState.FindOrCreateObjectCollectionState("Collection").selfCareObjects);
        }
    }

    [Fact]
    public void AMiniGameEndsWhenNoThingCanBeFound()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Edit(state => Play.SetMood(state, 79.5f));
            // Turning off canBeFoundRandomly on every altar thing definition leaves the Journal
            // game nothing to find.
            DefinitionManager.Instance.interactionDefinitions.altarGameDefinition.thingDefinitions.ForEach(t => t.canBeFoundRandomly = false);
            play.Open("Journal");
            play.Do("click \"Close Journal\"", "wait 2");
            play.Dismiss();
            // With nothing found, the game must still end: the mood level is checked, the flow is
            // back in Room, and the Journal Game screen is gone.
            Assert.Equal(SelfCareState.MoodLevel.VeryGoodMood, GameState.Instance.state.CalculateCurrentMoodLevel());
            Assert.Equal(GameFlowManager.GameFlowState.Room, GameFlowManager.Instance.state);
            Assert.DoesNotContain("Journal Game", play.Screen());
        }
    }

    [Fact]
    public void TheFindThatUnlocksTheAltarClearsTheMessOfItsOwnObjectOnly()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Edit(state => Play.SetMood(state, 79.5f));
            play.Open("Journal", "DEBUG_ADD_DAY");
            play.Do("click \"Close Journal\"", "wait 2");
            play.Dismiss();
            // The find in the Journal game shows Altar Button and leaves exactly one mess state
            // with showMess set.
            Assert.Contains("Altar Button", play.Screen());
            Assert.True(GameState.Instance.progressionState.objectMessStates.Single().showMess);
        }
        // A fresh session checks the Clothes game. After its find, the single mess state is
        // cleared, and after a restart Clothes Button is not on screen.
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Edit(state => Play.SetMood(state, 79.5f));
            play.Open("Clothes", "DEBUG_ADD_DAY");
            ClothesTests.Trace(play);
            play.WaitFor("Found Thing Background");
            Assert.False(GameState.Instance.progressionState.objectMessStates.Single().showMess);
            play.Restart();
            Assert.DoesNotContain("Clothes Button", play.Screen());
        }
    }

    [Fact]
    public void ThingsFoundAfterARestartGetNewIDs()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            // The debug menu adds one altar thing before the restart and one after it.
            play.Do("click \"Debug Button\"", "click DEBUG_ADD_ALTAR_THING", "click \"Close Debug\"");
            play.Restart();
            play.Do("click \"Debug Button\"", "click DEBUG_ADD_ALTAR_THING", "click \"Close Debug\"");
            // The IDs run 0 then 1, so the ID counter carries across the restart instead of
            // starting again at 0.
            Assert.Equal(new[] { 0, 1 }, GameState.Instance.state.altarState.altarThings.Select(t => t.thingID));
        }
    }
}
