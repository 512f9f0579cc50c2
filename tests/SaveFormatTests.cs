using UnityEngine;
using Xunit;

public class SaveFormatTests
{
    [Fact]
    public void GameStateRoundTripsThroughJsonUtilityAndOldVersionsAreRefused()
    {
        GameState saved = new GameState();
        Play.SetMood(saved, 42.5f);
        AltarState.AltarThing thing = new AltarState.AltarThing { definitionID = "Altar_Shell" };
        thing.personalNotes[3] = "a note";
        saved.state.altarState.altarThings.Add(thing);
        saved.ver = saved.GetCurrentVersion();

        string json = JsonUtility.ToJson(saved, false);
        GameState loaded = new GameState();
        JsonUtility.FromJsonOverwrite(json, loaded);

        Assert.Equal(42.5f, loaded.state.GetMood());
        Assert.Equal(saved.GetCurrentVersion(), loaded.ver);
        Assert.Equal("a note", loaded.state.altarState.altarThings[0].personalNotes[3]);
        Assert.True(loaded.IsDataValid());

        loaded.ver = loaded.GetCurrentVersion() - 1;
        Assert.False(loaded.IsDataValid());
        Assert.ThrowsAny<System.Exception>(() => JsonUtility.FromJsonOverwrite(json.Substring(0, json.Length / 2), loaded));
        Assert.Equal(42.5f, loaded.state.GetMood());
    }
}
