/*
 * Drives the game from typed commands instead of a real device. A new Session resets the game
 * assembly's static fields, empties the engine, builds the scene and runs one frame. Execute
 * splits a line into words and dispatches it. Most input commands then advance one frame of
 * FrameTime, so the game reacts before the next command. Targets are located by Find and checked
 * by TapPoint, which raycasts to ensure no other canvas covers them; Show prints what is visible.
 * A command that cannot be done throws CommandError, which is printed without ending the run; once
 * Quit sets Ended, later commands are ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One run of the game, as one process of it on a device: the scene, the frames and the typed
/// commands of a user (see README). Output is what the screen shows and what a command could not do.
/// </summary>
public class Session
{
    /// <summary>
    /// Fixed step of 30 frames per second, used by the first frame, Step, Wait and the frames
    /// inside drag and move, so one second of waiting is 30 frames.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    /// <summary>
    /// Static, so it is filled once and shared by every later Session; each of them restores the
    /// values captured at that first fill.
    /// </summary>
    static Dictionary<FieldInfo, object> initialStatics;

    readonly TextWriter output;
    public bool Ended { get; private set; }
    /// <summary>
    /// Last screen point of the finger from touch or move; Move interpolates from here and Release
    /// lifts here.
    /// </summary>
    Vector2 fingerAt;

    /// <summary>A fresh process: the game's static state as at launch, the engine emptied, then the scene built.</summary>
    public Session(string dataFolder, TextWriter output, int? seed = null)
    {
        this.output = output;
        ResetStatics();
        Engine.Reset();
        Engine.errors.Clear();
        Debug.errors.Clear();
        Application.persistentDataPath = dataFolder;
        UnityEngine.Random.fixedSeed = seed;
        // With no seed, fixedSeed is null and InitState is not called.
        if (seed != null) UnityEngine.Random.InitState(seed.Value);
        // Any later scene load rebuilds this same scene, whatever name is asked for.
        Engine.sceneBuilder = name => Scene.Build();
        Scene.Build();
        Engine.Frame(FrameTime);
    }

    /// <summary>The game's statics hold what a process keeps (the loaded state, cached singletons); a new process starts them over.</summary>
    static void ResetStatics()
    {
        Assembly game = typeof(GameFlowManager).Assembly;
        // Only on the first call: each non-generic type's static constructor is forced to run, so
        // the snapshot holds its initialised values; constants and readonly fields are neither
        // captured nor restored.
        if (initialStatics == null)
        {
            initialStatics = new Dictionary<FieldInfo, object>();
            foreach (Type t in game.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
            }
        }
        // Runs on every Session, the first one included, where it writes back the values just
        // read.
        foreach (KeyValuePair<FieldInfo, object> pair in initialStatics) pair.Key.SetValue(null, pair.Value);
    }

    public void Wait(float seconds)
    {
        // Rounded to whole frames with at least one: wait 0.1 gives 3 frames and wait 0 still
        // gives 1.
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        // Stops early once a frame ends the session.
        for (int i = 0; i < frames && !Ended; i++) Step();
    }

    void Step()
    {
        Engine.Frame(FrameTime);
        // A quit requested by the game during the frame is handled like the user leaving.
        if (Application.QuitRequested) Quit();
    }

    /// <summary>Runs one typed command; returns false once the program has ended.</summary>
    public bool Execute(string line)
    {
        string[] words = Split(line);
        // Blank lines and any line after the end do nothing; the return still says whether the
        // program runs.
        if (words.Length == 0 || Ended) return !Ended;
        try
        {
            // Pointer and set commands are followed by one Step so the game sees the input. drag
            // and move also run frames of their own, key steps itself, wait runs its own frames
            // and pause does not step.
            switch (words[0])
            {
                case "show": Show(); break;
                case "click": Click(Find(Arg(words, 1))); Step(); break;
                case "drag": Drag(Find(Arg(words, 1)), Find(Arg(words, 2))); Step(); break;
                case "touch": Touch(Point(words)); Step(); break;
                case "move": Move(Point(words)); Step(); break;
                case "release": Release(); Step(); break;
                case "set": SetValue(Find(Arg(words, 1)), Arg(words, 2)); Step(); break;
                case "key": Key(Arg(words, 1)); break;
                case "wait": Wait(float.Parse(Arg(words, 1), CultureInfo.InvariantCulture)); break;
                case "pause": Engine.Pause(true); break;
                case "resume": Engine.Pause(false); Step(); break;
                case "quit": Quit(); break;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (CommandError e)
        {
            output.WriteLine(e.Message);
        }
        return !Ended;
    }

    /// <summary>What the OS does when the user leaves: the app is paused, then closed.</summary>
    public void Quit()
    {
        // A second Quit does nothing.
        if (Ended) return;
        // Paused before closing, the order in which the OS delivers the two.
        Engine.Pause(true);
        Engine.Quit();
        Ended = true;
    }

    /// <summary>
    /// A command that could not be carried out; Execute prints the message and the session goes on.
    /// </summary>
    class CommandError : Exception { public CommandError(string message) : base(message) { } }

    /// <summary>
    /// Splits on whitespace outside double quotes, dropping the quotes: click "Play Button" gives
    /// click and Play Button, and "" gives an empty word because a quote starts a word.
    /// </summary>
    static string[] Split(string line)
    {
        List<string> words = new List<string>();
        StringBuilder word = null;
        bool quoted = false;
        foreach (char c in line.Trim())
        {
            if (c == '"') { quoted = !quoted; if (word == null) word = new StringBuilder(); continue; }
            if (char.IsWhiteSpace(c) && !quoted)
            {
                if (word != null) words.Add(word.ToString());
                word = null;
                continue;
            }
            if (word == null) word = new StringBuilder();
            word.Append(c);
        }
        if (word != null) words.Add(word.ToString());
        return words.ToArray();
    }

    static string Arg(string[] words, int i)
    {
        if (i >= words.Length) throw new CommandError("missing argument for " + words[0]);
        return words[i];
    }

    // ---- finding things on screen

    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    /// <summary>How opaque the object is through its CanvasGroups (0 = not seen).</summary>
    static float Alpha(Transform t)
    {
        float alpha = 1f;
        for (; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.enabled) alpha *= g.alpha;
        }
        return alpha;
    }

    static string LabelOf(GameObject go)
    {
        Text text = go.GetComponentInChildren<Text>();
        return text != null ? text.text : null;
    }

    /// <summary>
    /// An active object by name, by path (a/b/c, the end of its path) or by the text it shows;
    /// NAME#N picks the N-th of several. Seen objects come first.
    /// </summary>
    public static GameObject Find(string name)
    {
        int index = 0;
        int hash = name.LastIndexOf('#');
        // Only a number after a # that is not the first character is read as an index: Item#2
        // picks the second Item, while #2 and Item#x are names as written.
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index)) name = name.Substring(0, hash);
        List<GameObject> active = Engine.AllGameObjects().Where(go => go.activeInHierarchy).ToList();
        // A path matches only at a slash boundary: Menu/Play matches Canvas/Menu/Play but not
        // Canvas/MainMenu/Play.
        List<GameObject> found = active.Where(go => go.name == name || ("/" + PathOf(go.transform)).EndsWith("/" + name)).ToList();
        if (found.Count == 0)
            found = active.Where(go => (go.GetComponent<Selectable>() != null) && LabelOf(go) == name).ToList();
        if (found.Count == 0) throw new CommandError("nothing named " + name + " on screen");
        // An explicit #N is 1-based and picks from the list whether the object is seen or not.
        if (index > 0)
        {
            if (index > found.Count) throw new CommandError("only " + found.Count + " objects named " + name);
            return found[index - 1];
        }
        // Without an index, the first match with alpha above 0.01 wins; the sort is stable, so
        // list order holds within each group and an unseen match is returned only when none is
        // seen.
        return found.OrderBy(go => Alpha(go.transform) > 0.01f ? 0 : 1).First();
    }

    static Vector2 ScreenPoint(GameObject go) { return RectTransformUtility.WorldToScreen(go.transform.position); }

    Vector2 Point(string[] words)
    {
        float x, y;
        // Two numbers are a raw screen point; otherwise the first word names an object, so touch
        // 10 abc looks for an object named 10.
        if (words.Length >= 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            return new Vector2(x, y);
        return ScreenPoint(Find(Arg(words, 1)));
    }

    static Canvas RootCanvas(Transform t)
    {
        Canvas root = null;
        // Keeps overwriting while climbing, so the result is the outermost Canvas above t.
        for (; t != null; t = t.parent) { Canvas c = t.GetComponent<Canvas>(); if (c != null) root = c; }
        return root;
    }

    /// <summary>
    /// The point where a tap reaches the object: one of its raycast targets that nothing from
    /// another canvas covers. Throws when the object cannot be tapped.
    /// </summary>
    static KeyValuePair<Vector2, GameObject> TapPoint(GameObject go)
    {
        // Only enabled graphics that take raycasts, on the object or its children.
        List<Graphic> targets = go.GetComponentsInChildren<Graphic>().Where(g => g.raycastTarget && g.enabled).ToList();
        if (targets.Count == 0) throw new CommandError(go.name + " does not take taps");
        string coveredBy = null;
        foreach (Graphic g in targets)
        {
            Vector2 p = ScreenPoint(g.gameObject);
            List<Graphic> hits = EventSystem.RaycastAll(p);
            // A target that is not hit at its own centre point is skipped without recording what
            // covers it.
            if (!hits.Contains(g)) continue;
            Graphic top = hits[0];
            // hits[0] is taken as the topmost hit; it blocks only if it is outside the object and
            // on another root canvas, so siblings on the same canvas never count as covering.
            if (top.transform.IsChildOf(go.transform) || RootCanvas(top.transform) == RootCanvas(go.transform))
                return new KeyValuePair<Vector2, GameObject>(p, g.gameObject);
            coveredBy = top.name;
        }
        throw new CommandError(coveredBy != null ? go.name + " is covered by " + coveredBy : go.name + " does not take taps");
    }

    void Click(GameObject go)
    {
        KeyValuePair<Vector2, GameObject> tap = TapPoint(go);
        Selectable selectable = go.GetComponent<Selectable>();
        // Only a warning: the tap is still sent so the game sees it.
        if (selectable != null && !selectable.IsInteractable()) output.WriteLine(go.name + " is not interactable");
        // Down and up at the same point on the found target, within the same frame.
        EventSystem.PointerDown(tap.Key, tap.Value);
        EventSystem.PointerUp(tap.Key, tap.Value);
    }

    void Drag(GameObject from, GameObject to)
    {
        KeyValuePair<Vector2, GameObject> start = TapPoint(from);
        Vector2 end = ScreenPoint(to);
        EventSystem.PointerDown(start.Key, start.Value);
        // Ten moves, each followed by a frame; from (0,0) to (100,0) the pointer passes 10, 20 and
        // so on up to 100, then lifts at the end point.
        for (int i = 1; i <= 10; i++)
        {
            EventSystem.PointerMove(Vector2.Lerp(start.Key, end, i / 10f));
            Engine.Frame(FrameTime);
        }
        EventSystem.PointerUp(end);
    }

    void Touch(Vector2 p)
    {
        fingerAt = p;
        Input.SetTouch(p);
        EventSystem.PointerDown(p);
    }

    void Move(Vector2 p)
    {
        // Needs a pointer already pressed, as Touch does.
        if (!EventSystem.IsPressing) throw new CommandError("no finger is down (touch first)");
        Vector2 from = fingerAt;
        // Five steps with frames between them but not after the last, since Execute steps once
        // afterwards.
        for (int i = 1; i <= 5; i++)
        {
            Vector2 at = Vector2.Lerp(from, p, i / 5f);
            Input.SetTouch(at);
            EventSystem.PointerMove(at);
            if (i < 5) Engine.Frame(FrameTime);
        }
        fingerAt = p;
    }

    void Release()
    {
        Input.ReleaseTouch();
        EventSystem.PointerUp(fingerAt);
    }

    void SetValue(GameObject go, string value)
    {
        Slider slider = go.GetComponent<Slider>();
        Dropdown dropdown = go.GetComponent<Dropdown>();
        InputField input = go.GetComponent<InputField>();
        // When several of these sit on one object, slider wins over dropdown and dropdown over
        // input field.
        Selectable control = (Selectable)slider ?? (Selectable)dropdown ?? input;
        if (control == null) throw new CommandError(go.name + " is not a slider, dropdown or input field");
        // Called only for its throw: the control must take taps and not be covered; the point is
        // unused.
        TapPoint(go);
        if (!control.IsInteractable()) throw new CommandError(go.name + " is not interactable");
        if (slider != null) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (dropdown != null) dropdown.value = int.Parse(value);
        else
        {
            input.text = value;
            // onEndEdit is invoked directly with the new text, so its listeners run as for a
            // finished edit.
            input.onEndEdit.Invoke(input.text);
        }
    }

    void Key(string key)
    {
        if (key != "escape") throw new CommandError("only the escape (back) key is known");
        // The key is down for exactly one frame, then released.
        Input.SetKey(KeyCode.Escape, true);
        Step();
        Input.SetKey(KeyCode.Escape, false);
    }

    // ---- the screen

    /// <summary>Every seen text and control, indented by depth, canvases in drawing order.</summary>
    public void Show()
    {
        // Only active root objects that carry a Canvas are listed.
        List<Transform> roots = Engine.AllGameObjects().Where(go => go.transform.parent == null && go.activeInHierarchy).Select(go => go.transform)
            .Where(t => t.GetComponent<Canvas>() != null).ToList();
        // Ascending sortingOrder, so the canvas drawn first is printed first.
        foreach (Transform root in roots.OrderBy(t => t.GetComponent<Canvas>().sortingOrder))
        {
            StringBuilder lines = new StringBuilder();
            Describe(root, 1, false, lines);
            // A canvas with nothing to show gets no header.
            if (lines.Length == 0) continue;
            output.WriteLine("[" + root.name + "]");
            output.Write(lines.ToString());
        }
    }

    static void Describe(Transform t, int depth, bool insideItem, StringBuilder lines)
    {
        // An inactive subtree, or one faded to alpha 0.01 or less, is skipped whole.
        if (!t.gameObject.activeInHierarchy || Alpha(t) <= 0.01f) return;
        string item = Item(t.gameObject);
        string at = Position(t.gameObject);
        // A tappable object with no other description is listed as object, except inside an item
        // already listed.
        if (item == null && !insideItem && at != "") item = "object " + t.name;
        if (item != null) lines.Append(new string(' ', depth * 2)).Append(item).Append(at).AppendLine(Lit(t.gameObject));
        // Children of a listed item are indented one level more and count as inside it; an
        // unlisted object passes its depth on unchanged.
        foreach (Transform child in t) Describe(child, item != null ? depth + 1 : depth, insideItem || item != null, lines);
    }

    /// <summary>
    /// " at X Y", the screen point of an object whose taps and drags the game's own scripts take
    /// (a pointer handler, or a script on a raycast target that is not a control); else "".
    /// </summary>
    static string Position(GameObject go)
    {
        Graphic target = go.GetComponent<Graphic>();
        bool control = go.GetComponent<Selectable>() != null;
        // Needs a raycast-target Graphic and a script from the game's assembly that is a pointer
        // handler, or any such script when the object is not a control.
        if (target == null || !target.raycastTarget || !go.GetComponents<MonoBehaviour>()
            .Any(c => c.GetType().Assembly == typeof(GameFlowManager).Assembly && (c is IEventSystemHandler || !control))) return "";
        Vector2 p = ScreenPoint(go);
        // Rounded to whole pixels: (120.6, 40.2) gives " at 121 40".
        return string.Format(CultureInfo.InvariantCulture, " at {0:0} {1:0}", p.x, p.y);
    }

    /// <summary>" (lit)" when a glow image of the object (a child named "... Glow") shows.</summary>
    static string Lit(GameObject go)
    {
        // The object's own Image counts too; a glow shows when colour alpha, renderer alpha and
        // CanvasGroup alpha multiply to more than 0.5.
        return go.GetComponentsInChildren<Image>().Any(i => i.name.Contains("Glow") && i.color.a * i.canvasRenderer.GetAlpha() * Alpha(i.transform) > 0.5f) ? " (lit)" : "";
    }

    static string Item(GameObject go)
    {
        Selectable s = go.GetComponent<Selectable>();
        string off = s != null && !s.IsInteractable() ? " (off)" : "";
        Slider slider = go.GetComponent<Slider>();
        if (slider != null) return "slider " + go.name + " = " + slider.value.ToString("0.00", CultureInfo.InvariantCulture) + off;
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) return "toggle " + go.name + " = " + (toggle.isOn ? "on" : "off") + off;
        Dropdown dropdown = go.GetComponent<Dropdown>();
        if (dropdown != null)
            return "dropdown " + go.name + " = " + dropdown.value + (dropdown.value < dropdown.options.Count ? " \"" + dropdown.options[dropdown.value].text + "\"" : "") + off;
        InputField input = go.GetComponent<InputField>();
        if (input != null) return "input " + go.name + " = \"" + input.text + "\"" + off;
        if (go.GetComponent<Button>() != null)
        {
            Text own = go.GetComponent<Text>();
            // Only a Text on the button itself is quoted, and only when not empty.
            return "button " + go.name + (own != null && own.text != "" ? " \"" + own.text + "\"" : "") + off;
        }
        Text text = go.GetComponent<Text>();
        // A plain text is listed only when not blank and with colour and renderer alpha together
        // above 0.01.
        if (text != null && text.text.Trim() != "" && text.color.a * text.canvasRenderer.GetAlpha() > 0.01f) return "\"" + text.text + "\"";
        return null;
    }
}
