using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The typed commands: call, tap, set, show, key, pause, resume, link, photo, quit (Program runs wait).
/// Each returns what it printed; texts of the active UI that a command changed are listed after it.
/// </summary>
public static partial class Host
{
    static readonly MethodInfo findAll = typeof(Engine).GetMethod("FindAll");

    /// <summary>Runs one typed command on the calling (main) thread and returns what it printed.</summary>
    public static string Execute(string commandLine)
    {
        StringBuilder outp = new StringBuilder();
        string line = (commandLine ?? string.Empty).Trim();
        if (line.Length == 0 || line.StartsWith("#")) return string.Empty;
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string cmd = w[0].ToLowerInvariant();
        Dictionary<Component, string> before = Snapshot();
        try
        {
            switch (cmd)
            {
                case "call": outp.AppendLine(Call(w)); break;
                case "tap": outp.AppendLine(Tap(w)); break;
                case "set": outp.AppendLine(Set(w, line)); break;
                case "show":
                    outp.Append(Show(w.Length > 1 ? w[1] : null));
                    return outp.ToString();
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                    Engine.PressKey(key);
                    Engine.Step(0);
                    outp.AppendLine("pressed " + key);
                    break;
                case "pause":
                case "resume":
                    Engine.SendApplicationPause(cmd == "pause");
                    outp.AppendLine(cmd == "pause" ? "application paused" : "application resumed");
                    break;
                case "link":
                    Firebase.DynamicLinks.DynamicLinks.Receive(w[1]);
                    outp.AppendLine("dynamic link received: " + w[1]);
                    break;
                case "photo":
                    string path = w.Length > 1 ? Rest(line, 1) : null;
                    NativeCamera.PhotoPath = path;
                    outp.AppendLine("picked photo: " + (path ?? "none (cancel)"));
                    break;
                case "quit":
                    return "quit" + Environment.NewLine;
                default:
                    return "unknown command: " + cmd + " (call, tap, set, show, key, pause, resume, link, photo, wait, quit)" + Environment.NewLine;
            }
        }
        catch (Exception e)
        {
            Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            outp.AppendLine("error: " + inner.GetType().Name + ": " + inner.Message);
        }
        outp.Append(Changes(before));
        return outp.ToString();
    }

    static string Call(string[] w)
    {
        if (w.Length < 3) return "usage: call <Type> <Method> [args]";
        Component target = Find(w[1]);
        string[] args = w.Skip(3).ToArray();
        MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(x => x.Name == w[2] && !x.IsGenericMethodDefinition)
            .Where(x => x.GetParameters().Length >= args.Length && x.GetParameters().Skip(args.Length).All(p => p.IsOptional))
            .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
        if (m == null) return "no method " + w[2] + " with " + args.Length + " argument(s) on " + target.GetType().Name;
        ParameterInfo[] ps = m.GetParameters();
        object[] values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++) values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        object r = m.Invoke(m.IsStatic ? null : target, values);
        if (r is IEnumerator)
        {
            ((MonoBehaviour)target).StartCoroutine((IEnumerator)r);
            return "called " + target.GetType().Name + "." + m.Name + " (started as a coroutine)";
        }
        return "called " + target.GetType().Name + "." + m.Name + (m.ReturnType == typeof(void) ? string.Empty : " -> " + Describe(r));
    }

    static string Tap(string[] w)
    {
        if (w.Length < 3) return "usage: tap <Type> <field path>";
        object o = Path(Find(w[1]), w[2]);
        GameObject go = ObjectOf(o);
        if (go == null) return w[2] + " is empty";
        Button b = o as Button ?? go.GetComponent<Button>();
        Toggle t = o as Toggle ?? go.GetComponent<Toggle>();
        if (!go.activeInHierarchy) return w[2] + " is not shown; not tapped";
        if (b != null)
        {
            if (!b.interactable) return w[2] + " is not interactable";
            b.onClick.Invoke();
            return "tapped " + w[1] + "." + w[2];
        }
        if (t != null)
        {
            if (!t.interactable) return w[2] + " is not interactable";
            t.isOn = !t.isOn;
            return "toggled " + w[1] + "." + w[2] + " to " + t.isOn;
        }
        return w[2] + " holds no Button or Toggle";
    }

    static string Set(string[] w, string line)
    {
        if (w.Length < 3) return "usage: set <Type> <field path> <value>";
        // The value is the rest of the line, so it may hold spaces.
        string value = w.Length > 3 ? Rest(line, 3) : string.Empty;
        Component owner = Find(w[1]);
        object o = Path(owner, w[2]);
        GameObject go = ObjectOf(o);
        if (go != null)
        {
            TMP_InputField tin = o as TMP_InputField ?? go.GetComponent<TMP_InputField>();
            Toggle tg = o as Toggle ?? go.GetComponent<Toggle>();
            Slider sl = o as Slider ?? go.GetComponent<Slider>();
            Dropdown dd = o as Dropdown ?? go.GetComponent<Dropdown>();
            if (tin != null) tin.text = value;
            else if (tg != null) tg.isOn = (bool)Convert(value, typeof(bool));
            else if (sl != null) sl.value = (float)Convert(value, typeof(float));
            else if (dd != null) dd.value = (int)Convert(value, typeof(int));
            else return w[2] + " holds no input field, toggle, slider or dropdown";
            return "set " + w[1] + "." + w[2] + " = " + value;
        }
        // A plain field: set it on the object that holds it.
        int dot = w[2].LastIndexOf('.');
        object holder = dot < 0 ? owner : Path(owner, w[2].Substring(0, dot));
        string name = dot < 0 ? w[2] : w[2].Substring(dot + 1);
        SetField(holder, name, value);
        return "set " + w[1] + "." + w[2] + " = " + value;
    }

    /// <summary>The line after its first n words, trimmed.</summary>
    static string Rest(string line, int n)
    {
        int i = 0;
        for (int k = 0; k < n; k++)
        {
            while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
            while (i < line.Length && !char.IsWhiteSpace(line[i])) i++;
        }
        return line.Substring(i).Trim();
    }

    static GameObject ObjectOf(object o)
    {
        return o is GameObject ? (GameObject)o : o is Component ? ((Component)o).gameObject : null;
    }

    /// <summary>Texts of the active UI (under the live component of that type, if given).</summary>
    public static string Show(string typeName)
    {
        Transform root = null;
        if (typeName != null) root = Find(typeName).transform;
        return "scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ":" + Environment.NewLine + Listing(Texts(root), kv => true);
    }

    /// <summary>Texts of active UI objects under root (all when null), and the sprite of every shown card.</summary>
    static Dictionary<Component, string> Texts(Transform root)
    {
        Dictionary<Component, string> d = new Dictionary<Component, string>();
        foreach (Component c in new[] { typeof(TextMeshProUGUI), typeof(Text), typeof(TMP_InputField), typeof(CardObject) }.SelectMany(Live))
        {
            if (!c.gameObject.activeInHierarchy || Hidden(c.transform)) continue;
            if (root != null && !Below(c.transform, root)) continue;
            if (c is TextMeshProUGUI) d[c] = ((TextMeshProUGUI)c).text ?? string.Empty;
            else if (c is Text) d[c] = ((Text)c).text ?? string.Empty;
            else if (c is TMP_InputField) d[c] = "[input] " + ((TMP_InputField)c).text;
            else
            {
                Image img = c.GetComponent<Image>();
                // Face-down cards are left out: a new deck would list every one.
                string sprite = img != null && img.sprite != null ? img.sprite.name : "Close";
                d[c] = sprite.EndsWith("Close") ? string.Empty : "[card] " + sprite.Substring(sprite.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            }
        }
        return d;
    }

    /// <summary>The texts of the active UI now, to compare with later (Program's real-time wait).</summary>
    internal static Dictionary<Component, string> Snapshot()
    {
        return Texts(null);
    }

    /// <summary>Texts of the active UI that changed or appeared since the snapshot.</summary>
    internal static string Changes(Dictionary<Component, string> before)
    {
        return Listing(Texts(null), kv => !before.TryGetValue(kv.Key, out string old) || old != kv.Value);
    }

    /// <summary>One line per non-empty text that keep accepts, ordered by the object's path.</summary>
    static string Listing(Dictionary<Component, string> texts, Func<KeyValuePair<Component, string>, bool> keep)
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<Component, string> kv in texts.OrderBy(kv => PathOf(kv.Key.transform), StringComparer.Ordinal))
        {
            if (kv.Value.Length > 0 && keep(kv)) sb.AppendLine("  " + PathOf(kv.Key.transform) + ": " + kv.Value.Replace("\n", " | "));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Under a faded-out CanvasGroup (a toast, a chat bubble), or under a list that belongs to a
    /// popup that is closed (ShownWith).
    /// </summary>
    static bool Hidden(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.alpha <= 0) return true;
            GameObject popup;
            if (shownWith.TryGetValue(t, out popup) && (popup == null || !popup.activeInHierarchy)) return true;
        }
        return false;
    }

    static bool Below(Transform t, Transform root)
    {
        for (; t != null; t = t.parent) if (t == root) return true;
        return false;
    }

    static string PathOf(Transform t)
    {
        string p = t.name;
        for (t = t.parent; t != null; t = t.parent) p = t.name + "/" + p;
        return p;
    }

    static IEnumerable<Component> Live(Type t)
    {
        return ((IEnumerable)findAll.MakeGenericMethod(t).Invoke(null, null)).Cast<Component>().Where(c => c != null);
    }

    static Type TypeNamed(string name)
    {
        foreach (Assembly a in new[] { typeof(GeneralFunction).Assembly, typeof(GameObject).Assembly, typeof(Button).Assembly, typeof(TextMeshProUGUI).Assembly })
        {
            Type t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            if (t != null) return t;
        }
        throw new ArgumentException("no component type " + name);
    }

    /// <summary>
    /// The live component of that type, an active one first. "Type#n" picks the n-th live one
    /// (0-based, active ones first).
    /// </summary>
    static Component Find(string spec)
    {
        int n = 0;
        int hash = spec.IndexOf('#');
        if (hash >= 0)
        {
            n = int.Parse(spec.Substring(hash + 1), CultureInfo.InvariantCulture);
            spec = spec.Substring(0, hash);
        }
        List<Component> all = AllOf(TypeNamed(spec));
        if (all.Count <= n) throw new ArgumentException("no live " + spec + (hash >= 0 ? " #" + n : string.Empty));
        return all[n];
    }

    static List<Component> AllOf(Type t)
    {
        return Live(t).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ToList();
    }

    /// <summary>Follows a dotted path of fields, properties and list indices, e.g. "players.2.chalBtn".</summary>
    static object Path(object o, string path)
    {
        foreach (string part in path.Split('.'))
        {
            if (o == null) throw new ArgumentException(path + ": empty before " + part);
            int i;
            if (int.TryParse(part, out i)) o = ((IList)o)[i];
            else o = Field(o, part);
        }
        return o;
    }

    static object Convert(object value, Type t)
    {
        if (!(value is string)) return value;
        string s = (string)value;
        if (t == typeof(string)) return s;
        if (t.IsEnum) return int.TryParse(s, out int e) ? Enum.ToObject(t, e) : Enum.Parse(t, s, true);
        if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("on", StringComparison.OrdinalIgnoreCase);
        if (typeof(Component).IsAssignableFrom(t))
        {
            // A component argument: "#n" (the n-th live one of that type) or an object's name.
            List<Component> all = AllOf(t);
            if (s.StartsWith("#")) return all[int.Parse(s.Substring(1), CultureInfo.InvariantCulture)];
            Component c = all.FirstOrDefault(x => x.name == s);
            if (c == null) throw new ArgumentException("no live " + t.Name + " named " + s);
            return c;
        }
        if (t == typeof(object)) return s;
        return System.Convert.ChangeType(s, Nullable.GetUnderlyingType(t) ?? t, CultureInfo.InvariantCulture);
    }

    static string Describe(object r)
    {
        if (r == null) return "null";
        if (r is string) return "\"" + r + "\"";
        if (r is IList) return "[" + string.Join(", ", ((IList)r).Cast<object>().Select(Describe)) + "]";
        if (r is Component && (Component)r != null) return ((Component)r).GetType().Name + " " + ((Component)r).name;
        return System.Convert.ToString(r, CultureInfo.InvariantCulture);
    }
}
