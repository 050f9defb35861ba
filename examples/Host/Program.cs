// The engine's part for src/: builds a scene in code, runs the stand-in frame loop (1/60 s a frame, paced at 60
// frames a second of wall time) and reads a user's commands from standard input. See README.md for the commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Object = UnityEngine.Object;

/// <summary>
/// Command-line host: picks a scene, then reads one command per line from standard input, and each
/// command either drives input, messages or object fields or advances frames.
/// </summary>
static class Program
{
    /// <summary>
    /// One frame is 1/60 of a second. This value is both the delta passed to EngineLoop.Frame and
    /// the divisor that turns the seconds given to "wait" into a frame count.
    /// </summary>
    const float FrameTime = 1f / 60f;
    /// <summary>
    /// Numbers are parsed and printed with the invariant culture, so "0.5" means one half whatever
    /// the machine's locale.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static int Main(string[] args)
    {
        // Both a missing scene and an unknown scene return exit code 2. "--editor" may appear
        // anywhere among the arguments.
        if (args.Length == 0) { Console.WriteLine("usage: Host SCENE [--editor] [args]   scenes: empty, launcher, level, configurator"); return 2; }
        EngineLoop.editorMode = args.Contains("--editor");
        EngineLoop.RegisterScene("empty", () => { });
        Scenes.Register();
        if (!EngineLoop.HasScene(args[0])) { Console.WriteLine("unknown scene: " + args[0]); return 2; }
        EngineLoop.LoadScene(args[0]);
        string line;
        // The loop ends on a quit request from the engine, at end of input, or on a "quit" line.
        // Blank lines and lines starting with # are skipped without being echoed.
        while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            // A failing command only prints its error and the loop goes on. A
            // TargetInvocationException is unwrapped so the message of the failing invoked member
            // is shown.
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message); }
        }
        return 0;
    }

    static void Frames(int count)
    {
        var clock = Stopwatch.StartNew();
        for (int i = 0; i < count && !EngineLoop.quitRequested; i++)
        {
            EngineLoop.Frame(FrameTime);
            // After frame i, the wall time should have reached (i + 1) × 16.67 ms, and any lead is
            // slept away. For example, if 30 ms have passed after the third frame (i = 2), it
            // sleeps 20 ms. When behind, it does not sleep.
            int ahead = (int)((i + 1) * FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) System.Threading.Thread.Sleep(ahead);
        }
    }

    static void Run(string line)
    {
        // rest is the line from the first occurrence of the second word, searched after the
        // command word, so its inner spacing is kept. For example, "click Save  and Exit" gives
        // rest = "Save  and Exit".
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = w.Length > 1 ? line.Substring(line.IndexOf(w[1], w[0].Length, StringComparison.Ordinal)) : "";
        // Tail(from) removes words 1 to from-1 from the start of rest. For example, "type
        // ScaleInput 1.5 x" gives Tail(2) = "1.5 x".
        string Tail(int from) { string s = rest; for (int i = 1; i < from; i++) s = s.Substring(s.IndexOf(w[i], StringComparison.Ordinal) + w[i].Length).TrimStart(); return s; }
        switch (w[0])
        {
            // Seconds become a rounded frame count. For example, "wait 0.5" runs 30 frames.
            case "wait": Frames((int)Math.Round(float.Parse(w[1], Inv) / FrameTime)); break;
            case "frames": Frames(int.Parse(w[1])); break;
            case "key": Input.SetKey(Key(w[1]), true); break;
            case "unkey": Input.SetKey(Key(w[1]), false); break;
            // The key is held down for exactly one frame and then released.
            case "tap": Input.SetKey(Key(w[1]), true); Frames(1); Input.SetKey(Key(w[1]), false); break;
            case "mouse": Input.mousePosition = new Vector3(float.Parse(w[1], Inv), float.Parse(w[2], Inv), 0); break;
            case "button": Input.SetMouseButton(int.Parse(w[1]), true); break;
            case "unbutton": Input.SetMouseButton(int.Parse(w[1]), false); break;
            // Queued GUI clicks and field entries take effect only once a frame runs, so one frame
            // is run straight after queuing.
            case "click": GUI.QueueClick(rest); Frames(1); break;
            case "field": GUI.QueueField(int.Parse(w[1]), Tail(2)); Frames(1); break;
            case "press": Component<Button>(w[1]).Press(); break;
            case "toggle": Component<Toggle>(w[1]).Press(); break;
            case "select": Component<TMP_Dropdown>(w[1]).value = int.Parse(w[2]); break;
            case "type": Component<TMP_InputField>(w[1]).SubmitText(Tail(2)); break;
            // Every pointer-enter or pointer-exit handler on the object is called directly, each
            // with a new PointerEventData whose event system is null.
            case "hover": foreach (var h in Find(w[1]).GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData(null)); break;
            case "unhover": foreach (var h in Find(w[1]).GetComponents<IPointerExitHandler>()) h.OnPointerExit(new PointerEventData(null)); break;
            case "touch": case "untouch":
            {
                Collider a = Component<Collider>(w[1]), b = Component<Collider>(w[2]);
                // The velocity is used only when all three components follow the two object names.
                // Otherwise it is zero.
                Vector3 v = w.Length > 5 ? new Vector3(float.Parse(w[3], Inv), float.Parse(w[4], Inv), float.Parse(w[5], Inv)) : Vector3.zero;
                string message = w[0] == "touch" ? "OnCollisionEnter" : "OnCollisionExit";
                // Both objects receive the message, each with a Collision naming the other
                // collider, and the second one gets the velocity negated.
                a.gameObject.SendMessage(message, new Collision(b, v), SendMessageOptions.DontRequireReceiver);
                b.gameObject.SendMessage(message, new Collision(a, -v), SendMessageOptions.DontRequireReceiver);
                break;
            }
            case "enter": case "exit":
            {
                Collider trigger = Component<Collider>(w[1]), other = Component<Collider>(w[2]);
                string message = w[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit";
                trigger.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
                other.gameObject.SendMessage(message, trigger, SendMessageOptions.DontRequireReceiver);
                // After both trigger messages, EngineLoop is told whether the pair is now
                // together: true on enter, false on exit.
                EngineLoop.SetTriggerStay(trigger, other, w[0] == "enter");
                break;
            }
            case "send":
            {
                GameObject go = Find(w[1]);
                // The argument type comes from the first component method named w[2] that
                // EngineLoop.FindMethod finds. If no such method exists, or it does not take
                // exactly one parameter, the text is passed as a string. Without text after the
                // method name, null is sent.
                MethodInfo m = go.GetComponents<MonoBehaviour>().Select(c => EngineLoop.FindMethod(c.GetType(), w[2], true)).FirstOrDefault(x => x != null);
                Type argType = m != null && m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : typeof(string);
                go.SendMessage(w[2], w.Length > 3 ? Parse(argType, Tail(3)) : null);
                break;
            }
            // A new object is a root unless a parent path is given, and it keeps its local values
            // under that parent.
            case "new": { var go = new GameObject(w[1]); if (w.Length > 2) go.transform.SetParent(Find(w[2]).transform, false); break; }
            case "add": Find(w[1]).AddComponent(FindType(w[2])); break;
            // The value is Tail(3), so it may contain spaces.
            case "set": Set(Find(w[1]), w[2], Tail(3)); break;
            case "clip": Component<Animation>(w[1]).AddClip(new AnimationClip { name = w[2], length = float.Parse(w[3], Inv) }, w[2]); break;
            // The whole remainder is the path, so a name with spaces can be shown.
            case "show": Show(Find(rest)); break;
            case "list": foreach (GameObject root in EngineLoop.Roots) List(root, ""); break;
            case "screen": foreach (string control in GUI.lastFrame) Console.WriteLine(control); break;
            case "gizmos": foreach (string drawn in EngineLoop.DrawGizmos()) Console.WriteLine(drawn); break;
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
    }

    /// <summary>
    /// Key names are matched to KeyCode members ignoring case.
    /// </summary>
    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

    static IEnumerable<GameObject> All() { return EngineLoop.Roots.SelectMany(Subtree); }
    /// <summary>
    /// Walks depth-first in preorder: each object comes before its children, and children in
    /// transform order.
    /// </summary>
    static IEnumerable<GameObject> Subtree(GameObject g) { return new[] { g }.Concat(g.transform.Cast<Transform>().SelectMany(c => Subtree(c.gameObject))); }

    public static GameObject Find(string path)
    {
        // Objects active in the hierarchy are ranked first, and OrderBy is stable, so the tree
        // order is kept within each group. A path containing '/' matches the end of the full path
        // at a slash, with leading slashes ignored; a plain name must equal the object's name
        // exactly.
        GameObject found = All().OrderBy(g => g.activeInHierarchy ? 0 : 1)
            .FirstOrDefault(g => path.Contains('/') ? EngineLoop.PathOf(g).EndsWith("/" + path.TrimStart('/')) : g.name == path);
        if (found == null) throw new ArgumentException("no object " + path);
        return found;
    }

    static T Component<T>(string path) where T : class
    {
        T c = Find(path).GetComponent<T>();
        // Casting through object lets T be an interface. The implicit bool of UnityEngine.Object
        // also rejects a component that has been destroyed.
        if (c == null || !((object)c as Object)) throw new ArgumentException(path + " has no " + typeof(T).Name);
        return c;
    }

    static Type FindType(string name)
    {
        // Only Component types are searched, in the engine assembly and the game assembly, and the
        // first type whose short or full name matches wins.
        Type t = new[] { typeof(GameObject).Assembly, typeof(Launch).Assembly }.SelectMany(a => a.GetTypes())
            .FirstOrDefault(x => typeof(Component).IsAssignableFrom(x) && (x.Name == name || x.FullName == name));
        if (t == null) throw new ArgumentException("no component class " + name);
        return t;
    }

    static void Set(GameObject go, string target, string value)
    {
        // The split is at the last dot, so the type part may itself contain dots. A target with no
        // dot makes Substring throw, and Main prints that as an error.
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), memberName = target.Substring(dot + 1);
        object owner = typeName == "GameObject" ? go : (object)go.GetComponent(FindType(typeName));
        if (owner == null || !((Object)owner)) throw new ArgumentException(go.name + " has no " + typeName);
        // "GameObject.active" goes through SetActive rather than a field or property.
        if (owner is GameObject && memberName == "active") { go.SetActive(bool.Parse(value)); return; }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        // Starting at the owner's type and walking through its base types, each level tries a
        // field before a writable property of the same name.
        for (Type t = owner.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(memberName, flags);
            if (f != null) { f.SetValue(owner, Parse(f.FieldType, value)); return; }
            PropertyInfo p = t.GetProperty(memberName, flags);
            if (p != null && p.CanWrite) { p.SetValue(owner, Parse(p.PropertyType, value)); return; }
        }
        throw new ArgumentException(typeName + " has no member " + memberName);
    }

    public static object Parse(Type type, string text)
    {
        // Vector, rotation and colour values are comma lists, so "1, 2, 3" becomes (1, 2, 3). A
        // Quaternion is given as Euler angles, and a colour's alpha defaults to 1 when only three
        // numbers are given.
        float[] n() { return text.Split(',').Select(s => float.Parse(s.Trim(), Inv)).ToArray(); }
        if (type == typeof(string) || type == typeof(object)) return text;
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(bool)) return bool.Parse(text);
        if (type == typeof(Vector3)) { float[] v = n(); return new Vector3(v[0], v[1], v[2]); }
        if (type == typeof(Vector2)) { float[] v = n(); return new Vector2(v[0], v[1]); }
        if (type == typeof(Quaternion)) { float[] v = n(); return Quaternion.Euler(v[0], v[1], v[2]); }
        if (type == typeof(Color)) { float[] v = n(); return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f); }
        // Object and component values are paths looked up with Find, so a reference can point at
        // any object in the scene.
        if (typeof(GameObject).IsAssignableFrom(type)) return Find(text);
        if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponent(type);
        // Arrays and List<T> split on commas and parse each trimmed part as the element type,
        // calling Parse again for each.
        if (type.IsArray)
        {
            string[] parts = text.Split(',');
            Array array = Array.CreateInstance(type.GetElementType(), parts.Length);
            for (int i = 0; i < parts.Length; i++) array.SetValue(Parse(type.GetElementType(), parts[i].Trim()), i);
            return array;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)Activator.CreateInstance(type);
            foreach (string part in text.Split(',')) list.Add(Parse(type.GetGenericArguments()[0], part.Trim()));
            return list;
        }
        // Anything else goes through Convert.ChangeType, and a nullable type is converted to its
        // underlying type.
        return Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, Inv);
    }

    static void List(GameObject go, string indent)
    {
        // Skip(1) drops the first component, the Transform, from the listed names. Each child is
        // listed two spaces deeper than its parent.
        Console.WriteLine(indent + go.name + (go.activeSelf ? "" : " [inactive]") + " (" + string.Join(", ", go.GetComponents<Component>().Skip(1).Select(c => c.GetType().Name)) + ")");
        foreach (Transform child in go.transform) List(child.gameObject, indent + "  ");
    }

    static void Show(GameObject go)
    {
        Transform t = go.transform;
        Console.WriteLine(EngineLoop.PathOf(go) + " active=" + go.activeInHierarchy + " tag=" + go.tag);
        Console.WriteLine("  position " + t.position + " rotation " + t.eulerAngles + " scale " + t.localScale);
        // For each component, the loop walks up its type hierarchy and stops at Component,
        // Behaviour or MonoBehaviour, so only members declared from there down are printed.
        // Indexed properties are left out.
        foreach (Component c in go.GetComponents<Component>().Skip(1))
        {
            Console.WriteLine("  [" + c.GetType().Name + "]" + (c is Behaviour b ? " enabled=" + b.enabled : ""));
            for (Type type = c.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    Console.WriteLine("    " + f.Name + " = " + Format(() => f.GetValue(c)));
                foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (p.CanRead && p.GetIndexParameters().Length == 0) Console.WriteLine("    " + p.Name + " = " + Format(() => p.GetValue(c)));
            }
        }
    }

    static string Format(Func<object> read)
    {
        object v;
        // A getter that throws is shown as the name of its exception type in parentheses instead
        // of aborting the listing.
        try { v = read(); } catch (Exception e) { return "(" + (e.InnerException ?? e).GetType().Name + ")"; }
        // A Unity object is shown by its name, or "null" once it has been destroyed.
        if (v is Object o) return o ? o.name : "null";
        if (v == null) return "null";
        // The string check has to come before the IEnumerable check, because a string would
        // otherwise be listed as its characters.
        if (v is string s) return "\"" + s + "\"";
        // Floats keep up to three decimals. For example, 1.23456 is printed as "1.235".
        if (v is float f) return f.ToString("0.###", Inv);
        // Collections show at most their first 12 items, each formatted by the same rules.
        if (v is IEnumerable e2) return "[" + string.Join(", ", e2.Cast<object>().Take(12).Select(x => Format(() => x))) + "]";
        return Convert.ToString(v, Inv);
    }
}
