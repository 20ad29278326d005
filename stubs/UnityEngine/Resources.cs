// Stand-in for the Unity engine: Resources (TextAssets from files, prefabs from the host, placeholder art).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, System.Type type)
        {
            string key = Engine.NormalizePath(path);
            if (type == typeof(GameObject)) return Engine.GetPrefab(key);
            if (type == typeof(TextAsset)) return LoadText(key);
            // Any path gives a texture or sprite, whether or not a file exists there, where Unity
            // returns null for a path with no asset.
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                string cacheKey = type.Name + ":" + key;
                lock (placeholders)
                {
                    if (placeholders.TryGetValue(cacheKey, out Object o) && o) return o;
                    // The game's art is not part of the project: a blank texture named after the path.
                    Texture2D tex = new Texture2D(4, 4) { name = key };
                    o = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)) : tex;
                    o.name = key;
                    placeholders[cacheKey] = o;
                    return o;
                }
            }
            return null;
        }

        private static TextAsset LoadText(string key)
        {
            string full = Path.Combine(Engine.ResourcesPath, key);
            string dir = Path.GetDirectoryName(full);
            string file = null;
            foreach (string ext in new[] { ".json", ".txt", ".bytes" })
                if (File.Exists(full + ext)) { file = full + ext; break; }
            if (file == null && Directory.Exists(dir))
            {
                string[] any = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
                if (any.Length > 0) file = any[0];
            }
            if (file == null) return null;
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(key) };
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // This operation is already finished when returned, unlike Unity's, where the unload
            // completes over later frames.
            AsyncOperation op = new AsyncOperation();
            op.isDone = true;
            return op;
        }
    }
}
