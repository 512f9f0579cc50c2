/*
 * Plays the books game to completion, and also checks a melody config against a spaced-out copy of
 * itself. The first test drags each letter to its same-numbered slot, then reads the mood, the
 * shown phrase, a customization price and the game's closing from Play's screen text. The second
 * test reaches a private config field by reflection and compares the two parses as JSON.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class BooksTests
{
    [Fact]
    public void LettersDraggedToTheirSlotsCompleteThePhraseAndTheGameRestarts()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Books");
            float mood = GameState.Instance.state.GetMood();
            string phrase = Letters(play.Screen());
            // There are two rows of twelve, and letter r-i goes to slot r-i, so there are 24 drags
            // in all.
            for (int row = 0; row < 2; row++)
                for (int i = 0; i < 12; i++) play.Do("drag \"Letter " + row + "-" + i + "\" \"Slot " + row + "-" + i + "\"");
            play.Do("wait 1");
            // The mood is still unchanged one second after the last letter, and it rises only by
            // the time the continue prompt shows.
            Assert.Equal(mood, GameState.Instance.state.GetMood());
            play.WaitFor("Tap to continue");
            Assert.True(GameState.Instance.state.GetMood() > mood);
            Assert.NotEqual(phrase, Letters(play.Do("click \"Voice Background\"", "wait 1.5", "show")));
            play.Do("click \"Menu Button\"", "wait 0.5", "click \"Customization 0\"", "wait 1");
            Assert.Contains("Star words | 0.99", play.Screen());
            play.Do("click \"Close Button\"", "wait 1", "click \"Menu Button\"", "wait 0.5", "click \"Close Interaction Button\"", "wait 1.5");
            Assert.DoesNotContain("Books Game", play.Screen());
        }
    }

    /// <summary>The melody config with its spaces doubled, at the line ends and around '=' gives the same default melodies.</summary>
    [Fact]
    public void MelodyConfigWithStraySpacesGivesTheSameMelodies()
    {
        using (new Play())
        {
            MelodyDefinition loaded = DefinitionManager.Instance.melodyDefinition, spaced = new MelodyDefinition();
            FieldInfo config = typeof(MelodyDefinition).GetField("melodyConfig", BindingFlags.Instance | BindingFlags.NonPublic);
            string text = ((TextAsset)config.GetValue(loaded)).text;
            // For the line "a=b c\n" the three replacements give "a=b  c\n", then "a = b  c\n",
            // then "a = b  c \n".
            config.SetValue(spaced, new TextAsset(text.Replace(" ", "  ").Replace("=", " = ").Replace("\n", " \n")));
            spaced.Initialize();
            Assert.NotEmpty(loaded.defaultMelodies.neutralMoodMelodies);
            Assert.Equal(JsonUtility.ToJson(loaded.defaultMelodies), JsonUtility.ToJson(spaced.defaultMelodies));
        }
    }

    /// <summary>The letters the game shows, in screen order.</summary>
    static string Letters(string screen)
    {
        // This cuts from the "[Books Game" entry to the next "[", searching from index 1 so the
        // entry's own bracket is skipped.
        string rest = screen.Substring(screen.IndexOf("[Books Game"));
        return rest.Substring(0, rest.IndexOf("[", 1));
    }
}
