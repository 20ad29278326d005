// Stand-in for the Unity engine: PlayerPrefs, kept in a file under Application.persistentDataPath (thread-safe).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object gate = new object();
        private static Dictionary<string, string[]> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json"); } }

        // Loads the file of the current data path (again if the path changed); call under the lock.
        private static Dictionary<string, string[]> Values()
        {
            string path = FilePath;
            if (values != null && loadedFrom == path) return values;
            values = new Dictionary<string, string[]>();
            loadedFrom = path;
            if (File.Exists(path))
            {
                try
                {
                    values = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)) ?? values;
                }
                catch (JsonException)
                {
                }
            }
            return values;
        }

        private static void Write(string key, string type, string value)
        {
            lock (gate)
            {
                Values()[key] = new[] { type, value };
                // Every set rewrites the whole file at once. Unity instead keeps changes in memory
                // until PlayerPrefs.Save is called or the application quits.
                Persist();
            }
        }

        private static string Read(string key, string type)
        {
            lock (gate)
            {
                return Values().TryGetValue(key, out string[] v) && v.Length == 2 && v[0] == type ? v[1] : null;
            }
        }

        private static void Persist()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values()));
        }

        public static void SetInt(string key, int value) { Write(key, "i", value.ToString(CultureInfo.InvariantCulture)); }


        public static void SetString(string key, string value) { Write(key, "s", value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            string v = Read(key, "i");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Read(key, "s") ?? defaultValue;
        }


        public static void DeleteAll()
        {
            lock (gate)
            {
                Values().Clear();
                Persist();
            }
        }

        // Engine.Reset: drop the in-memory copy; the next call reads the file of the current data path.
        internal static void Forget()
        {
            lock (gate)
            {
                values = null;
                loadedFrom = null;
            }
        }
    }
}
