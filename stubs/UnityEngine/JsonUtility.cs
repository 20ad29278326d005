// Stand-in for the Unity engine: JsonUtility (public and [SerializeField] fields, enums as numbers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                object target = Create(type);
                Fill(doc.RootElement, target);
                return target;
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                Fill(doc.RootElement, objectToOverwrite);
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            StringBuilder sb = new StringBuilder();
            Write(sb, obj);
            if (!prettyPrint) return sb.ToString();
            using (JsonDocument doc = JsonDocument.Parse(sb.ToString()))
                return JsonSerializer.Serialize(doc.RootElement, new JsonSerializerOptions { WriteIndented = true });
        }

        private static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            // Unity skips readonly fields and only serializes a nested class field whose type is
            // marked [Serializable]; this stub checks neither and includes any public or
            // [SerializeField] instance field not marked [NonSerialized].
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        private static void Fill(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (!e.TryGetProperty(f.Name, out JsonElement v)) continue;
                f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
            }
        }

        private static object Read(JsonElement v, Type type, object current)
        {
            if (type == typeof(string))
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText();
            if (type.IsEnum)
                return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, v.GetInt64()) : current;
            if (type == typeof(bool))
                return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (v.ValueKind == JsonValueKind.Number) return Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
                if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                    return Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
                return current;
            }
            if (typeof(Object).IsAssignableFrom(type)) return current;
            if (type.IsArray)
            {
                if (v.ValueKind != JsonValueKind.Array) return current;
                Type et = type.GetElementType();
                Array a = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray()) a.SetValue(Read(item, et, null), i++);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (v.ValueKind != JsonValueKind.Array) return current;
                Type et = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Read(item, et, null));
                return list;
            }
            if (v.ValueKind != JsonValueKind.Object) return current;
            object o = current ?? Create(type);
            Fill(v, o);
            return o;
        }

        private static void Write(StringBuilder sb, object value)
        {
            if (value == null)
            {
                sb.Append("null");
                return;
            }
            // A reference to a Unity Object is always written as instance ID 0, whereas Unity
            // writes the object's real instance ID.
            Type type = value.GetType();
            if (value is string s)
                sb.Append(JsonSerializer.Serialize(s));
            else if (value is bool b)
                sb.Append(b ? "true" : "false");
            else if (type.IsEnum)
                sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            else if (value is float fl)
                sb.Append(fl.ToString("R", CultureInfo.InvariantCulture));
            else if (value is double db)
                sb.Append(db.ToString("R", CultureInfo.InvariantCulture));
            else if (type.IsPrimitive || value is decimal)
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (value is Object)
                sb.Append("{\"instanceID\":0}");
            else if (value is IList list)
            {
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    Write(sb, list[i]);
                }
                sb.Append(']');
            }
            else
            {
                sb.Append('{');
                bool first = true;
                foreach (FieldInfo f in Fields(type))
                {
                    if (!first) sb.Append(',');
                    first = false;
                    sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
                    Write(sb, f.GetValue(value));
                }
                sb.Append('}');
            }
        }
    }
}
