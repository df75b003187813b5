// Stand-in of the engine's player (the host program that loads the app's scene and passes taps to it): the frame loop and the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The typed commands: what a user sees and does on the device's screen.</summary>
public class PlayerCommands
{
    public const int MaxLine = 200;
    readonly TextWriter output;

    public PlayerCommands(TextWriter output) { this.output = output; }

    /// <summary>Runs one command line (no frames run here). False after `quit` or once the app ended the player.</summary>
    public bool Run(string line)
    {
        line = (line ?? "").Trim();
        if (line.Length == 0 || line.StartsWith("#")) return Host.Running;
        string[] w = line.Split(new[] { ' ' }, 2);
        string cmd = w[0], rest = w.Length > 1 ? w[1].Trim() : "";
        try
        {
            switch (cmd)
            {
                case "show": output.Write(Show()); break;
                case "click": Report(Click(rest), rest); break;
                case "type": Report(TypeLine(rest), rest); break;
                case "slide": { string[] a = SplitLast(rest); Report(Slide(a[0], Num(a[1])), a[0]); break; }
                case "scroll": { string[] a = SplitLast(rest); Report(Scroll(a[0], Num(a[1])), a[0]); break; }
                case "key": Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
                case "pause": Host.Pause(true); break;
                case "resume": Host.Pause(false); break;
                case "wait": Host.RunFor(Num(rest)); break;
                case "send":
                    {
                        string[] a = rest.Split(new[] { ' ' }, 3);
                        if (a.Length < 2) { output.WriteLine("usage: send OBJECT METHOD [TEXT]"); break; }
                        if (!Send(a[0], a[1], a.Length > 2 ? a[2] : null)) output.WriteLine("no object: " + a[0]);
                        break;
                    }
                case "quit": Host.Quit(); return false;
                default: output.WriteLine("unknown command: " + cmd + " (show, click, type, slide, scroll, key, pause, resume, wait, send, quit)"); break;
            }
        }
        catch (Exception e)
        {
            // As the engine does with an exception in a handler: logged, the player goes on.
            Console.Error.WriteLine(e);
            output.WriteLine("! " + e.GetType().Name + ": " + e.Message);
        }
        return Host.Running;
    }

    void Report(bool done, string path) { if (!done) output.WriteLine("no match: " + path); }
    // PATH may hold spaces ("ListScroll View"): the value is the last word.
    static string[] SplitLast(string s)
    {
        int i = s.LastIndexOf(' ');
        return i < 0 ? new[] { s, "" } : new[] { s.Substring(0, i), s.Substring(i + 1) };
    }

    // `type PATH TEXT`: PATH is the shortest leading part that names a reachable InputField.
    bool TypeLine(string rest)
    {
        for (int i = rest.IndexOf(' '); i >= 0; i = rest.IndexOf(' ', i + 1))
            if (Find<InputField>(rest.Substring(0, i)) != null) return Type(rest.Substring(0, i), rest.Substring(i + 1));
        return Type(rest, "");
    }
    static float Num(string s) { return float.Parse(s.Trim(), CultureInfo.InvariantCulture); }

    // ---- what is on the screen ----

    /// <summary>Every visible node (active, not at zero scale, under no CanvasGroup at alpha 0), one a
    /// line, indented two spaces a level: name, `*` when it can be tapped, toggle [x]/[ ],
    /// input="text", slider=value, and its own Text in quotes.</summary>
    public string Show()
    {
        StringBuilder sb = new StringBuilder();
        foreach (Node n in Visible())
        {
            sb.Append(' ', 2 * n.Depth).Append(n.Go.name);
            if (n.Tappable && (Usable(n.Go.GetComponent<Button>()) || Usable(n.Go.GetComponent<Toggle>()))) sb.Append(" *");
            Toggle t = n.Go.GetComponent<Toggle>();
            if (t != null) sb.Append(t.isOn ? " [x]" : " [ ]");
            InputField f = n.Go.GetComponent<InputField>();
            if (f != null) sb.Append(" input=\"").Append(Clip(f.text)).Append('"');
            Slider s = n.Go.GetComponent<Slider>();
            if (s != null) sb.Append(" slider=").Append(s.value.ToString("0.###", CultureInfo.InvariantCulture));
            Text x = n.Go.GetComponent<Text>();
            if (x != null && x.enabled) sb.Append(" \"").Append(Clip(x.text)).Append('"');
            sb.Append('\n');
        }
        return sb.ToString();
    }

    static string Clip(string s)
    {
        s = (s ?? "").Replace("\r", "").Replace("\n", "\\n");
        return s.Length > MaxLine ? s.Substring(0, MaxLine) + "..." : s;
    }

    /// <summary>A visible node, in drawing order (depth first, later siblings drawn later).</summary>
    public class Node
    {
        public GameObject Go; public string Path; public int Depth;
        /// <summary>Every CanvasGroup from the root down to it blocks raycasts.</summary>
        public bool Tappable;
    }

    public static List<Node> Visible()
    {
        List<Node> list = new List<Node>();
        foreach (GameObject root in new List<GameObject>(Host.Roots)) Walk(root.transform, "", 0, true, list);
        return list;
    }

    static void Walk(Transform tf, string parentPath, int depth, bool tappable, List<Node> list)
    {
        GameObject go = tf == null ? null : tf.gameObject;
        if (go == null || !go.activeSelf) return;
        Vector3 sc = tf.localScale;
        if (sc.x == 0 || sc.y == 0) return;
        CanvasGroup g = go.GetComponent<CanvasGroup>();
        if (g != null)
        {
            if (g.alpha <= 0) return;
            if (!g.blocksRaycasts) tappable = false;
        }
        string path = parentPath.Length == 0 ? go.name : parentPath + "/" + go.name;
        list.Add(new Node { Go = go, Path = path, Depth = depth, Tappable = tappable });
        for (int i = 0; i < tf.childCount; i++) Walk(tf.GetChild(i), path, depth + 1, tappable, list);
    }

    /// <summary>True when PATH names the end of the node's path on whole segments; a segment
    /// also matches its clone's name ("Item" matches "Item(Clone)").</summary>
    public static bool PathMatches(string nodePath, string path)
    {
        string[] have = nodePath.Split('/'), want = path.Trim('/').Split('/');
        if (want.Length > have.Length) return false;
        for (int i = 1; i <= want.Length; i++)
        {
            string h = have[have.Length - i], x = want[want.Length - i];
            if (h != x && h != x + "(Clone)") return false;
        }
        return true;
    }

    static bool Usable(Behaviour b)
    {
        if (b == null || !b.isActiveAndEnabled) return false;
        Selectable s = b as Selectable;
        return s == null || s.IsInteractable(); // interactable, and no CanvasGroup above turns it off
    }

    /// <summary>The component T a user can reach at PATH: on a tappable visible node, enabled and
    /// interactable; where several match, the one drawn last.</summary>
    public static T Find<T>(string path) where T : Behaviour
    {
        T found = null;
        foreach (Node n in Visible())
        {
            if (!n.Tappable || !PathMatches(n.Path, path)) continue;
            T c = n.Go.GetComponent<T>();
            if (Usable(c)) found = c;
        }
        return found;
    }

    // ---- what the user does ----

    /// <summary>Taps the node through its click entry (OnPointerClick): a Button invokes onClick, a
    /// Toggle flips (ToggleGroup rules apply). Among the matches the one drawn last. False when none.</summary>
    public bool Click(string path)
    {
        Node hit = null;
        foreach (Node n in Visible())
            if (n.Tappable && PathMatches(n.Path, path)
                && (Usable(n.Go.GetComponent<Button>()) || Usable(n.Go.GetComponent<Toggle>()))) hit = n;
        if (hit == null) return false;
        Button b = hit.Go.GetComponent<Button>();
        if (Usable(b)) b.OnPointerClick(null);
        else hit.Go.GetComponent<Toggle>().OnPointerClick(null);
        return true;
    }

    /// <summary>Sets the InputField's text (onValueChanged) and ends the edit (onEndEdit).</summary>
    public bool Type(string path, string text)
    {
        InputField f = Find<InputField>(path);
        if (f == null) return false;
        f.text = text;
        f.onEndEdit.Invoke(f.text);
        return true;
    }

    public bool Slide(string path, float value)
    {
        Slider s = Find<Slider>(path);
        if (s == null) return false;
        s.value = value;
        return true;
    }

    /// <summary>Sets ScrollRect.normalizedPosition.y; the ScrollRect reports the move through
    /// onValueChanged in the next frame's Update, as the engine does.</summary>
    public bool Scroll(string path, float y)
    {
        ScrollRect r = Find<ScrollRect>(path);
        if (r == null) return false;
        Vector2 p = r.normalizedPosition;
        p.y = y;
        r.normalizedPosition = p;
        return true;
    }

    /// <summary>The Android side's message: GameObject.Find(OBJECT).SendMessage(METHOD[, TEXT]).</summary>
    public bool Send(string objectName, string method, string text)
    {
        GameObject go = GameObject.Find(objectName);
        if (go == null) return false;
        if (text == null) go.SendMessage(method);
        else go.SendMessage(method, text);
        return true;
    }
}

public static class Player
{
    /// <summary>Loads the scene and runs the commands from stdin (UTF-8).</summary>
    public static int Main(string[] args)
    {
        UTF8Encoding utf8 = new UTF8Encoding(false);
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput(), utf8) { AutoFlush = true });
        Console.SetError(new StreamWriter(Console.OpenStandardError(), utf8) { AutoFlush = true });
        TextReader input = new StreamReader(Console.OpenStandardInput(), utf8);
        PlayerScene.Load();
        RunLines(input, Console.Out, Console.IsInputRedirected);
        return 0;
    }

    /// <summary>The loop: before each command the frames run until no request is in flight for
    /// several frames; a piped command is echoed as "> line" (a terminal gets the "> " prompt).
    /// Ends at end of input, `quit`, or when the app ends the player; end of input quits the app.
    /// The scene must be loaded already (PlayerScene.Load()).</summary>
    public static void RunLines(TextReader input, TextWriter output, bool echo)
    {
        PlayerCommands cmds = new PlayerCommands(output);
        while (Host.Running)
        {
            Host.RunUntilIdle();
            if (!Host.Running) break;
            if (!echo) { output.Write("> "); output.Flush(); }
            string line = input.ReadLine();
            if (line == null) { Host.Quit(); break; }
            if (echo) output.WriteLine("> " + line);
            if (!cmds.Run(line)) break;
        }
        output.Flush();
    }
}
