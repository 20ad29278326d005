// Stand-in for the JSONObject class that ships with the SocketIO package: a JSON parser and printer, plus the server's envelope fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public long i;
    public bool b;

    // Numbers: integers keep their exact value in i; other numbers print from num.
    bool isInteger;
    double num;

    public float n { get { return (float)num; } }
    public float f { get { return n; } }

    public JSONObject()
    {
        MakeObject();
    }

    /// <summary>
    /// maxDepth, storeExcessLevels and strict are ignored here and the whole text is parsed to any
    /// depth, whereas in the library maxDepth limits how deep parsing goes.
    /// </summary>
    public JSONObject(string json, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        JSONObject parsed = null;
        if (json != null)
        {
            try
            {
                int pos = 0;
                parsed = ParseValue(json, ref pos);
                SkipSpace(json, ref pos);
                if (pos != json.Length) parsed = null;
            }
            catch (Exception)
            {
                // Not JSON: the object stays null-typed, as the original does for bad text.
                parsed = null;
            }
        }
        if (parsed != null) Absorb(parsed);
    }

    public static JSONObject CreateStringObject(string value)
    {
        JSONObject o = new JSONObject(null);
        if (value != null)
        {
            o.type = Type.STRING;
            o.str = value;
        }
        return o;
    }

    static JSONObject Number(long value)
    {
        JSONObject o = new JSONObject(null);
        o.type = Type.NUMBER;
        o.isInteger = true;
        o.i = value;
        o.num = value;
        return o;
    }

    static JSONObject Number(double value)
    {
        JSONObject o = new JSONObject(null);
        o.type = Type.NUMBER;
        o.num = value;
        o.i = (long)value;
        return o;
    }

    static JSONObject Bool(bool value)
    {
        JSONObject o = new JSONObject(null);
        o.type = Type.BOOL;
        o.b = value;
        return o;
    }

    void MakeObject()
    {
        type = Type.OBJECT;
        list = new List<JSONObject>();
        keys = new List<string>();
    }

    void Absorb(JSONObject o)
    {
        type = o.type;
        list = o.list;
        keys = o.keys;
        str = o.str;
        i = o.i;
        b = o.b;
        isInteger = o.isInteger;
        num = o.num;
    }

    public static implicit operator bool(JSONObject o)
    {
        return !ReferenceEquals(o, null);
    }

    // ---- fields ----

    public void AddField(string name, JSONObject value)
    {
        if (type != Type.OBJECT) MakeObject();
        keys.Add(name);
        list.Add(value ?? new JSONObject(null));
    }

    public void AddField(string name, string value) { AddField(name, CreateStringObject(value)); }
    public void AddField(string name, int value) { AddField(name, Number((long)value)); }
    public void AddField(string name, long value) { AddField(name, Number(value)); }

    public void SetField(string name, string value)
    {
        int index = keys == null ? -1 : keys.IndexOf(name);
        if (index < 0) AddField(name, value);
        else list[index] = CreateStringObject(value);
    }

    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT) return null;
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public bool HasField(string name)
    {
        return type == Type.OBJECT && keys.Contains(name);
    }

    public JSONObject Copy()
    {
        return new JSONObject(ToString());
    }

    // ---- the server's envelope {"StatusCode":..,"Message":"..","Content":{..}} ----

    public int StatusCode
    {
        get
        {
            JSONObject o = GetField("StatusCode");
            return o == null ? 0 : (int)o.i;
        }
    }

    public string Message
    {
        get
        {
            JSONObject o = GetField("Message");
            return o == null ? null : o.MyStr;
        }
    }

    public JSONObject Content
    {
        get { return GetField("Content"); }
    }

    /// A string's value, or the text of any other value (numbers as printed).
    public string MyStr
    {
        get { return type == Type.STRING ? str : ToString(); }
    }

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> result = new Dictionary<string, object>();
        if (type != Type.OBJECT) return result;
        for (int k = 0; k < keys.Count; k++)
        {
            JSONObject v = list[k];
            result[keys[k]] = v.type == Type.OBJECT || v.type == Type.ARRAY ? v.ToString() : v.Value();
        }
        return result;
    }

    /// The value of a string, number (integers as long), bool or null.
    internal object Value()
    {
        switch (type)
        {
            case Type.STRING: return str;
            case Type.NUMBER: return isInteger ? (object)i : num;
            case Type.BOOL: return b;
            default: return null;
        }
    }

    // ---- printing ----

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Print(sb);
        return sb.ToString();
    }

    void Print(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING:
                Quote(sb, str);
                break;
            case Type.NUMBER:
                if (isInteger) sb.Append(i.ToString(CultureInfo.InvariantCulture));
                else sb.Append(num.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    Quote(sb, keys[k]);
                    sb.Append(':');
                    list[k].Print(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    list[k].Print(sb);
                }
                sb.Append(']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    static void Quote(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }

    // ---- parsing ----

    static void SkipSpace(string s, ref int pos)
    {
        while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
    }

    static JSONObject ParseValue(string s, ref int pos)
    {
        SkipSpace(s, ref pos);
        if (pos >= s.Length) throw new FormatException("unexpected end");
        char c = s[pos];
        if (c == '{')
        {
            JSONObject o = new JSONObject();
            pos++;
            SkipSpace(s, ref pos);
            if (s[pos] == '}') { pos++; return o; }
            while (true)
            {
                SkipSpace(s, ref pos);
                if (s[pos] != '"') throw new FormatException("key expected");
                string key = ParseString(s, ref pos);
                SkipSpace(s, ref pos);
                if (s[pos] != ':') throw new FormatException("':' expected");
                pos++;
                o.AddField(key, ParseValue(s, ref pos));
                SkipSpace(s, ref pos);
                if (s[pos] == ',') { pos++; continue; }
                if (s[pos] == '}') { pos++; return o; }
                throw new FormatException("',' or '}' expected");
            }
        }
        if (c == '[')
        {
            JSONObject a = new JSONObject(null);
            a.type = Type.ARRAY;
            a.list = new List<JSONObject>();
            pos++;
            SkipSpace(s, ref pos);
            if (s[pos] == ']') { pos++; return a; }
            while (true)
            {
                a.list.Add(ParseValue(s, ref pos));
                SkipSpace(s, ref pos);
                if (s[pos] == ',') { pos++; continue; }
                if (s[pos] == ']') { pos++; return a; }
                throw new FormatException("',' or ']' expected");
            }
        }
        if (c == '"') return CreateStringObject(ParseString(s, ref pos));
        if (Word(s, ref pos, "true")) return Bool(true);
        if (Word(s, ref pos, "false")) return Bool(false);
        if (Word(s, ref pos, "null")) return new JSONObject(null);

        int start = pos;
        while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0) pos++;
        string text = s.Substring(start, pos - start);
        long whole;
        if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole)) return Number(whole);
        double d;
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return Number(d);
        throw new FormatException("bad value at " + start);
    }

    static bool Word(string s, ref int pos, string word)
    {
        if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0) return false;
        pos += word.Length;
        return true;
    }

    static string ParseString(string s, ref int pos)
    {
        StringBuilder sb = new StringBuilder();
        pos++;
        while (true)
        {
            char c = s[pos++];
            if (c == '"') return sb.ToString();
            if (c != '\\') { sb.Append(c); continue; }
            char e = s[pos++];
            switch (e)
            {
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'u':
                    sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    pos += 4;
                    break;
                default: sb.Append(e); break;
            }
        }
    }
}
