/*
 * Runs scenes from text commands. Main sends an empty batch first, then each stdin line, to Run,
 * which captures everything written to Console during the batch and returns it as one string. The
 * first Run registers the scenes and loads "menu". Each line after that is split into tokens,
 * handled by Do, and followed by PrintTexts, which prints only the UI Text values that changed
 * since they were last printed. Find, Comp, Send and Menu look up objects, components and methods
 * by name through reflection. Show, Values and Fmt turn an object's components into one line each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using XboxCtrlrInput;

// The Unity player: reads command lines, steps frames, prints logs and changed texts.
public static class Program
{
    /// <summary>
    /// Set by the first Run, so scene registration and the menu load happen once per process,
    /// whether Run is reached from Main or called directly.
    /// </summary>
    static bool started;
    /// <summary>
    /// The last text printed for each Text. A Text not yet in the map counts as having shown the
    /// empty string, so the change pass never prints a Text that is still empty.
    /// </summary>
    static readonly Dictionary<Text, string> shownTexts = new Dictionary<Text, string>();

    public static void Main()
    {
        // The empty batch only runs the one-time startup and returns what loading the first scene
        // logged. Its texts are not printed, because the single blank line is skipped before
        // PrintTexts.
        Console.Write(Run(""));
        string line;
        while ((line = Console.ReadLine()) != null) Console.Write(Run(line));
    }

    public static string Run(string commands)
    {
        // Game logs written during the batch also go into w. The finally block puts the old writer
        // back even if startup throws.
        TextWriter old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try
        {
            if (!started)
            {
                started = true;
                Scenes.Register();
                EngineLoop.LoadScene("menu");
            }
            foreach (string line in commands.Split('\n'))
            {
                // Everything after the first '#' is dropped. A double-quoted run becomes one token
                // with its quotes trimmed; other tokens split on whitespace. Example: `send "A B"
                // Foo # x` gives [send, A B, Foo].
                string[] a = Regex.Matches(line.Split('#')[0], "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
                if (a.Length == 0) continue;
                // A failing command prints its message and the batch goes on. For reflection calls
                // the inner exception's message is used, not the wrapper's.
                try { Do(a); }
                catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
                // Runs after every non-blank command, failed ones included, so text changes made
                // by a command show right after it.
                PrintTexts(false);
            }
        }
        finally { Console.SetOut(old); }
        return w.ToString();
    }

    static void Do(string[] a)
    {
        // The arguments joined back with single spaces, so gui, click and show accept object names
        // that contain spaces.
        string rest = string.Join(" ", a.Skip(1));
        switch (a[0])
        {
            case "load": EngineLoop.LoadScene(a[1]); break;
            // "run 3" steps three frames. A count of zero or less steps none.
            case "run": for (int i = int.Parse(a[1]); i > 0; i--) EngineLoop.Frame(); break;
            case "key": foreach (string k in a.Skip(1)) Input.SetKey(Key(k), true); break;
            case "up": foreach (string k in a.Skip(1)) Input.SetKey(Key(k), false); break;
            case "tap":
                // tap holds the keys for exactly one frame and then releases them.
                foreach (string k in a.Skip(1)) Input.SetKey(Key(k), true);
                EngineLoop.Frame();
                foreach (string k in a.Skip(1)) Input.SetKey(Key(k), false);
                break;
            // The axis name is every token but the last, and the last token is the value. So `axis
            // Mouse X 0.5` needs no quotes.
            case "axis": Input.SetAxis(string.Join(" ", a.Skip(1).SkipLast(1)), Float(a[^1])); break;
            // Any state word other than "down" releases the button.
            case "mouse": Input.SetMouseButton(int.Parse(a[1]), a[2] == "down"); break;
            case "pad": Pad(int.Parse(a[1]), a[2], a.Length > 3 ? a[3] : null); break;
            case "gui": GUI.Click(rest); break;
            case "click": Find(rest).GetComponent<Button>().onClick.Invoke(); break;
            case "send": Send(Comp(a[1], a[2]), a[3], a.Length > 4 ? string.Join(" ", a.Skip(4)) : null); break;
            case "menu": Menu(Comp(a[1], a[2]), string.Join(" ", a.Skip(3))); break;
            case "show": Show(Find(rest)); break;
            case "texts": PrintTexts(true); break;
            default: Console.WriteLine("unknown command: " + a[0]); break;
        }
    }

    /// <summary>
    /// Key names match KeyCode names case-insensitively. An unknown name throws, and Run reports
    /// it.
    /// </summary>
    static KeyCode Key(string k) => Enum.Parse<KeyCode>(k, true);
    static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Pad(int pad, string what, string arg)
    {
        // The name is tried as a button, then as an axis, and only then as a d-pad direction,
        // which starts after the first four characters. For buttons and the d-pad, any arg except
        // "up", including none, presses.
        if (Enum.TryParse(what, true, out XboxButton b)) XCI.SetButton(pad, b, arg != "up");
        else if (Enum.TryParse(what, true, out XboxAxis x)) XCI.SetAxis(pad, x, Float(arg));
        else XCI.SetDPad(pad, Enum.Parse<XboxDPad>(what.Substring(4), true), arg != "up");
    }

    /// <summary>
    /// Depth-first, each node before its children.
    /// </summary>
    static IEnumerable<Transform> Tree(Transform t) => new[] { t }.Concat(t.Cast<Transform>().SelectMany(Tree));

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    // An object by name or by the tail of its path; active objects first, or with "[n]" the n-th match in scene order.
    public static GameObject Find(string path)
    {
        // A trailing "[n]" is a 1-based index into all matches.
        Match n = Regex.Match(path, @"^(.*)\[(\d+)\]$");
        string tail = n.Success ? n.Groups[1].Value : path;
        // Putting "/" in front of both sides makes the match cover whole name segments: "B/C"
        // matches "A/B/C" but not "A/XB/C".
        var all = EngineLoop.Roots().SelectMany(r => Tree(r.transform))
            .Where(t => ("/" + Path(t)).EndsWith("/" + tail)).Select(t => t.gameObject).ToList();
        // With an index, inactive objects count too. An index of 0 or one past the last match
        // throws.
        if (n.Success) return all.ElementAtOrDefault(int.Parse(n.Groups[2].Value) - 1) ?? throw new Exception("no object " + path);
        return all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault() ?? throw new Exception("no object " + path);
    }

    static Component Comp(string obj, string type)
    {
        GameObject go = Find(obj);
        // Passing true includes inactive components. The filter keeps only components on go
        // itself, and the first one whose simple type name matches wins.
        return go.transform.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.gameObject == go && c.GetType().Name == type)
            ?? throw new Exception("no " + type + " on " + obj);
    }

    static void Send(Component c, string method, string arg)
    {
        // Takes the first public method with that name and with one parameter if an argument was
        // given, none otherwise. Overloads with the same parameter count are not told apart.
        MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1))
            ?? throw new Exception("no method " + method);
        object[] args = arg == null ? null : new[] { Parse(arg, m.GetParameters()[0].ParameterType) };
        m.Invoke(c, args);
    }

    static object Parse(string s, Type t)
    {
        if (t.IsEnum) return Enum.Parse(t, s, true);
        // Enums parse case-insensitively. Other types use invariant-culture conversion, so "0.5"
        // parses the same on every locale.
        if (t != typeof(Color)) return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        // A colour is comma-separated floats, and alpha defaults to 1: "1,0,0" gives opaque red.
        float[] f = s.Split(',').Select(Float).ToArray();
        return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
    }

    static void Menu(Component c, string name)
    {
        // Finds, among public and non-public instance methods, the one whose ContextMenu attribute
        // has name as its first constructor argument. It is invoked with no arguments.
        MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(x => x.GetCustomAttributesData().Any(d => d.AttributeType.Name == "ContextMenu" && (string)d.ConstructorArguments[0].Value == name))
            ?? throw new Exception("no context menu " + name);
        m.Invoke(c, null);
    }

    static void Show(GameObject go)
    {
        Transform t = go.transform;
        Console.WriteLine($"{Path(t)} active={go.activeSelf} inHierarchy={go.activeInHierarchy} position={t.position} rotation={t.eulerAngles}");
        // Transform is left out because the header line already shows position and rotation.
        foreach (Component c in t.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go && !(c is Transform)))
        {
            Console.WriteLine($"  {c.GetType().Name}: {Values(c)}");
            if (c is Terrain terrain && terrain.terrainData) Console.WriteLine($"    TerrainData: {Values(terrain.terrainData)}");
        }
    }

    // Public fields; on the stand-in's components also the readable properties of plain values.
    static string Values(object o)
    {
        Type ty = o.GetType();
        var vals = ty.GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => f.Name + "=" + Fmt(f.GetValue(o)));
        // Properties are added only for components whose type comes from the same assembly as
        // Component. Only non-indexed value-type or string properties count, and those declared on
        // Component or Object themselves are skipped.
        if (o is Component && ty.Assembly == typeof(Component).Assembly)
            vals = vals.Concat(ty.GetProperties().Where(p => p.GetIndexParameters().Length == 0
                    && (p.PropertyType.IsValueType || p.PropertyType == typeof(string))
                    && p.DeclaringType != typeof(Component) && p.DeclaringType != typeof(UnityEngine.Object))
                .Select(p => p.Name + "=" + Fmt(p.GetValue(o))));
        return string.Join(", ", vals);
    }

    static string Fmt(object v)
    {
        switch (v)
        {
            case null: return "null";
            // Material is matched before the general Object case so its colour is shown. Unity's
            // implicit bool makes a destroyed object print "null".
            case Material m: return m ? m.name + " " + m.color : "null";
            case UnityEngine.Object o: return o ? o.name : "null";
            case string s: return "\"" + s + "\"";
            // "0.###" drops trailing zeros: 1.50 prints 1.5 and 2.0 prints 2.
            case float f: return f.ToString("0.###", CultureInfo.InvariantCulture);
            // Strings are caught by the case above first, even though they are enumerable. A list
            // of 10 shows its first 8 items, then ", … 10 items".
            case IEnumerable e:
                var items = e.Cast<object>().ToList();
                return "[" + string.Join(", ", items.Take(8).Select(Fmt)) + (items.Count > 8 ? $", … {items.Count} items" : "") + "]";
            default: return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }

    static void PrintTexts(bool all)
    {
        // ToList takes a snapshot of the texts first. Only enabled Texts on objects active in the
        // hierarchy are considered.
        foreach (Text t in EngineLoop.All<Text>().Where(t => t.enabled && t.gameObject.activeInHierarchy).ToList())
        {
            string s = t.text ?? "";
            // With all set, every visible text is printed and also recorded, so the next change
            // pass starts from these values.
            if (!all && s == (shownTexts.TryGetValue(t, out string old) ? old : "")) continue;
            shownTexts[t] = s;
            Console.WriteLine($"{Path(t.transform)}: {s}");
        }
    }
}
