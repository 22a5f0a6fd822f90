// The typed commands of the start, one a line:
//   frames N                              run N frames
//   tap                                   mouse button down for one frame, then up
//   hold N                                mouse button down for N frames, then up
//   key <KeyCode>                         a key pressed for one frame (e.g. key Escape)
//   click <Component>[#i] <Method> [args] what a button's onClick would call on the i-th active component of that
//                                         type; args by parameter type: a number, a text, or a component named by
//                                         its type (active or not, also with #i)
//   show                                  the visible label texts of the active screens, and the player's coins,
//                                         diamonds and lives
//   quit
// tap, hold, key and click then run a few frames so the screen settles.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Commands
{
    public const int Settle = 30;

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) PlayerLoop.RunFrame();
    }

    // Runs one command line; false for quit.
    public static bool Run(string line, TextWriter output)
    {
        string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        try
        {
            switch (w[0])
            {
                case "frames": Frames(int.Parse(w[1])); return true;
                case "show": output.Write(Show()); return true;
                case "quit": return false;
                case "tap": Hold(1); break;
                case "hold": Hold(int.Parse(w[1])); break;
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                    Input.SetKey(key, true);
                    Frames(1);
                    Input.SetKey(key, false);
                    break;
                case "click": Click(w); break;
                default: output.WriteLine("unknown command: " + w[0]); return true;
            }
            Frames(Settle);
        }
        catch (Exception e)
        {
            e = e is TargetInvocationException ? e.InnerException : e;
            output.WriteLine("error: " + e.Message);
            Debug.log.WriteLine(e);
        }
        return true;
    }

    static void Hold(int n)
    {
        Input.SetMouseButton(0, true);
        Frames(n);
        Input.SetMouseButton(0, false);
    }

    static void Click(string[] w)
    {
        Component target = Find(w[1], true);
        int n = w.Length - 3;
        MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == w[2] && m.GetParameters().Count(p => !p.IsOptional) <= n && n <= m.GetParameters().Length)
            ?? throw new ArgumentException(target.GetType().Name + " has no " + w[2] + " taking " + n + " argument(s)");
        object[] args = method.GetParameters().Select((p, i) => i < n ? Arg(w[i + 3], p.ParameterType) : p.DefaultValue).ToArray();
        method.Invoke(target, args);
    }

    static object Arg(string s, Type type)
    {
        if (typeof(Component).IsAssignableFrom(type)) return Find(s, false);
        if (type.IsEnum) return Enum.Parse(type, s, true);
        return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }

    // "Type" or "Type#i": the i-th component (in hierarchy order) whose type, or a base type, has that name.
    static Component Find(string spec, bool activeOnly)
    {
        string[] p = spec.Split('#');
        int index = p.Length > 1 ? int.Parse(p[1]) : 0;
        return Scenes.roots.SelectMany(r => r.GetComponentsInChildren<Component>(true))
            .Where(c => Is(c.GetType(), p[0]) && (!activeOnly || c.gameObject.activeInHierarchy))
            .ElementAtOrDefault(index) ?? throw new ArgumentException("no " + (activeOnly ? "active " : "") + spec);
    }

    static bool Is(Type t, string name) => t != null && (t.Name == name || Is(t.BaseType, name));

    // Each active screen (a panel or the loader) with its enabled, non-empty labels (those of nested screens
    // go under them), then the player's counts.
    public static string Show()
    {
        var s = new StringBuilder();
        foreach (var root in Scenes.roots)
            foreach (var screen in root.GetComponentsInChildren<MonoBehaviour>().Where(b => (b is GameUI && !(b is MessageBox)) || b is LoadGame))
            {
                s.AppendLine("[" + screen.GetType().Name + "]");
                foreach (var label in screen.GetComponentsInChildren<UILabel>())
                    if (label.enabled && label.text.Length > 0 && Screen(label.transform) == screen)
                        s.AppendLine("  " + PathIn(label.transform, screen.transform) + ": " + label.text);
            }
        PlayerData me = GameData.playerData;
        if (me != null) s.AppendLine("coins " + me.coinCount + ", diamonds " + me.diamondCount + ", lives " + me.lifeCount);
        return s.ToString();
    }

    static MonoBehaviour Screen(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            MonoBehaviour m = t.GetComponent<GameUI>();
            if (m == null) m = t.GetComponent<LoadGame>();
            if (m != null) return m;
        }
        return null;
    }

    static string PathIn(Transform t, Transform screen) => t.parent == screen || t.parent == null ? t.name : PathIn(t.parent, screen) + "/" + t.name;
}
