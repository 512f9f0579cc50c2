using System;
using System.Globalization;
using System.IO;
using System.Reflection;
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
        TapThrough("Tutorial");
    }

    /// <summary>Taps through any tutorial or voice line on screen.</summary>
    public void Dismiss()
    {
        TapThrough("Tutorial", "Voice");
    }

    /// <summary>Taps the first of the backgrounds ("Tutorial", "Voice") on screen step by step, a second's wait either side, until none is.</summary>
    void TapThrough(params string[] backgrounds)
    {
        for (string shown = Shown(backgrounds); shown != null; shown = Shown(backgrounds))
            Do("wait 1", "click \"" + shown + " Background\"", "wait 1");
    }

    /// <summary>The first of the backgrounds the screen shows, or null.</summary>
    string Shown(string[] backgrounds)
    {
        string screen = Screen();
        return Array.Find(backgrounds, b => screen.Contains(b + " Background"));
    }

    /// <summary>From the room: the debug helpers' buttons (if any), then the room object's mini-game, tapping through what it says.</summary>
    public void Open(string roomObject, params string[] debugHelpers)
    {
        if (debugHelpers.Length > 0)
        {
            Do("click \"Debug Button\"");
            foreach (string helper in debugHelpers) Do("click " + helper);
            Do("click \"Close Debug\"", "wait 1");
        }
        Dismiss();
        Do("click \"" + roomObject + " Button\"", "wait 1");
        Dismiss();
    }

    /// <summary>From a mini-game: the menu's customization page (by name or label); returns its screen, then closes it.</summary>
    public string CustomizationPage(string page)
    {
        Do("click \"Menu Button\"", "wait 1", "click \"" + page + "\"", "wait 1");
        string screen = Screen();
        Do("click \"Interaction Customization Options Group/Close Button\"", "wait 1");
        return screen;
    }

    /// <summary>From a mini-game: the menu's close button, then the seconds' wait.</summary>
    public void CloseGame(float seconds = 1f)
    {
        Do("click \"Menu Button\"", "wait 1", "click \"Close Interaction Button\"", "wait " + seconds.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Sets the saved mood as it is kept (a private field), as a test's own setup.</summary>
    public static void SetMood(GameState state, float mood)
    {
        typeof(SelfCareState).GetField("mood", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(state.state, mood);
    }

    /// <summary>Runs the action on a device whose locale writes decimals with a comma.</summary>
    public static void UnderCommaLocale(Action action)
    {
        CultureInfo before = CultureInfo.CurrentCulture;
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try { action(); }
        finally { CultureInfo.CurrentCulture = before; }
    }

    public void Dispose()
    {
        Session.Quit();
        Directory.Delete(Data, true);
        Assert.Empty(Engine.errors);
    }
}
