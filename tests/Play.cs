using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The player as a user runs it: a session on a data folder of its own, typed commands in, the
/// screen out. Restart closes the app and starts it again on the same folder.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly string Data;
    StringWriter output;
    public Session Session { get; private set; }

    public Play()
    {
        Data = Path.Combine(Path.GetTempPath(), "selfcare-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Data);
        Start();
    }

    public void Start()
    {
        output = new StringWriter();
        Session = new Session(Data, output, 1);
    }

    public void Restart()
    {
        Session.Quit();
        Start();
    }

    /// <summary>Closes the app, changes its save as a test's own setup, and starts it again.</summary>
    public void Edit(Action<GameState> change)
    {
        Do("quit");
        string save = Path.Combine(Data, GameStateManager.JSON_DATA_FILE);
        GameState state = new GameState();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(save), state);
        change(state);
        File.WriteAllText(save, JsonUtility.ToJson(state));
        Start();
    }

    /// <summary>Runs the commands; returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (string c in commands) Session.Execute(c);
        return output.ToString().Substring(from);
    }

    public string Screen() { return Do("show"); }

    /// <summary>Waits (a tenth of a second at a time) until the screen shows the text.</summary>
    public string WaitFor(string text, float seconds = 10f)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            string screen = Screen();
            if (screen.Contains(text)) return screen;
            Do("wait 0.1");
        }
        throw new Xunit.Sdk.XunitException("never showed \"" + text + "\":\n" + Screen());
    }

    /// <summary>A first launch: accept the privacy dialog and tap through the first tutorial to the room.</summary>
    public void ToRoom()
    {
        Do("wait 0.5", "click \"Accept Button\"", "wait 0.5");
        TapThroughTutorial();
    }

    /// <summary>Taps the tutorial on screen step by step until it closes.</summary>
    public void TapThroughTutorial()
    {
        while (Screen().Contains("Tutorial Background")) Do("wait 1", "click \"Tutorial Background\"", "wait 1");
    }

    public void Dispose()
    {
        Session.Quit();
        Directory.Delete(Data, true);
        Assert.Empty(Engine.errors);
    }
}
