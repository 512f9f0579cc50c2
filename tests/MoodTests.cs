/*
 * Mood and calendar tests: each case quits the app, rewrites the save through Play.Edit to set the
 * mood, the last play time or the last calendar time, and checks what the restarted game makes of
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MoodTests
{
    [Fact]
    public void TimeAwayLowersTheMoodAndAnHourAwayRerollsIt()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Edit(state =>
            {
                Play.SetMood(state, 60f);
                state.state.lastTimePlayedUtc = SelfCareUtil.UtcTimeNow() - 30 * 60;
            });
            // Half an hour away brings a saved mood of 60 down to 35, checked to one decimal
            // place.
            Assert.Equal(35f, GameState.Instance.state.GetMood(), 1);

            play.Edit(state =>
            {
                Play.SetMood(state, 60f);
                state.state.lastTimePlayedUtc = SelfCareUtil.UtcTimeNow() - 61 * 60;
            });
            // Past an hour the mood is not simply lowered from 60 but rerolled, landing between 1
            // and 10.
            Assert.InRange(GameState.Instance.state.GetMood(), 1f, 10f);
        }
    }

    [Fact]
    public void ANewCalendarDayUnlocksTheNextObjectButTheSameDayDoesNot()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            // A calendar time of now is the same day, so day1 stays unset and no Moon Button is
            // shown.
            play.Edit(state => state.progressionState.lastCalendarTimeUtc = SelfCareUtil.UtcTimeNow());
            Assert.False(GameState.Instance.progressionState.calendarState.day1);
            Assert.DoesNotContain("Moon Button", play.Screen());

            // Moving the calendar time back 24 hours counts as a new day, which sets day1 and
            // shows the Moon Button and its tutorial.
            play.Edit(state => state.progressionState.lastCalendarTimeUtc = SelfCareUtil.UtcTimeNow() - 24 * 3600);
            Assert.True(GameState.Instance.progressionState.calendarState.day1);
            Assert.Contains("Moon Button", play.Screen());
            play.Do("wait 4", "click \"Tutorial Background\"");
            play.WaitFor("The window shows the moon tonight.");
        }
    }

    [Fact]
    public void TheMoodBarLineMatchesTheMoodWithItsVariablesFilled()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Edit(state => Play.SetMood(state, 95f));
            play.Do("wait 4", "click \"Tutorial Background\"", "wait 1", "click \"Mood Bar\"", "wait 1");
            SelfCareDefinition selfCare = DefinitionManager.Instance.selfCareDefinition;
            // Every very-good-mood line is expanded with each possible value of the first variable
            // in place of [friend], since the line on screen has one of them filled in.
            IEnumerable<string> lines = selfCare.affirmationText.veryGoodMoodText.SelectMany(line => selfCare.variables[0].possibleValues.Select(v => line.Replace("[friend]", v)));
            string screen = play.Screen();
            Assert.Contains(lines, line => screen.Contains("\"" + line + "\""));
            Assert.DoesNotContain("[friend]", screen);
        }
    }
}
