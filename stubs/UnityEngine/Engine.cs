// Stand-in for the Unity engine: the driver the host and the tests use (scenes, prefabs, the frame loop).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
            public float repeat;
        }

        internal static int assetMode;
        internal static int building;
        internal static int frameCount;
        internal static string activeScene = "";
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static string persistentDataPath;
        private static string resourcesPath;

        private static int mainThreadId = -1;

        // The thread that drives the engine (the first to call Build, LoadScene or Step).
        internal static bool OnMainThread
        {
            get { return mainThreadId == -1 || mainThreadId == Environment.CurrentManagedThreadId; }
        }

        private static void ClaimMainThread()
        {
            if (mainThreadId == -1) mainThreadId = Environment.CurrentManagedThreadId;
        }

        // Set when a script calls Application.Quit; the host decides what to do.
        public static bool QuitRequested { get; set; }

        /// <summary>
        /// When unset, the path is a folder under the system temporary directory, created on first
        /// read, rather than Unity's per-platform Application.persistentDataPath location.
        /// </summary>
        public static string PersistentDataPath
        {
            get
            {
                if (persistentDataPath == null)
                {
                    persistentDataPath = Path.Combine(Path.GetTempPath(), "cardgame-data");
                    Directory.CreateDirectory(persistentDataPath);
                }
                return persistentDataPath;
            }
            set
            {
                persistentDataPath = value;
                if (value != null) Directory.CreateDirectory(value);
            }
        }

        public static string ResourcesPath
        {
            get { return resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { resourcesPath = value; }
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void RegisterPrefab(string resourcePath, Func<GameObject> build)
        {
            string key = NormalizePath(resourcePath);
            prefabBuilders[key] = build;
            prefabs.Remove(key);
        }

        internal static string NormalizePath(string path)
        {
            return path.Replace('\\', '/').Trim('/');
        }

        // The prefab registered for a Resources path, built in asset mode on first use; null if none.
        internal static GameObject GetPrefab(string path)
        {
            string key = NormalizePath(path);
            if (prefabs.TryGetValue(key, out GameObject go) && go) return go;
            if (!prefabBuilders.TryGetValue(key, out Func<GameObject> build)) return null;
            assetMode++;
            try
            {
                go = build();
            }
            finally
            {
                assetMode--;
            }
            prefabs[key] = go;
            return go;
        }

        public static void Build(Action build)
        {
            ClaimMainThread();
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            if (building == 0) FlushAwake();
        }

        private static void FlushAwake()
        {
            while (pendingAwake.Count > 0)
            {
                MonoBehaviour[] list = pendingAwake.ToArray();
                pendingAwake.Clear();
                foreach (MonoBehaviour mb in list) Lifecycle.Wake(mb);
            }
        }

        /// <summary>
        /// The old scene's root objects are destroyed and the new scene is built before this call
        /// returns, whereas Unity's SceneManager.LoadScene finishes the load in the next frame.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
            activeScene = name;
            if (scenes.TryGetValue(name, out Action build)) Build(build);
            else Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered.");
        }

        public static void Post(Action a)
        {
            posted.Enqueue(a);
        }

        public static void Step(float deltaTime)
        {
            ClaimMainThread();
            frameCount++;
            Time.Advance(deltaTime);
            Input.BeginFrame();
            int n = posted.Count;
            for (int i = 0; i < n && posted.TryDequeue(out Action a); i++)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour mb in list)
            {
                if (mb.started || !Live(mb)) continue;
                mb.started = true;
                if (Lifecycle.Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
            }
            foreach (MonoBehaviour mb in list)
                if (mb.started && Live(mb)) Lifecycle.Call(mb, "Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.Stop();
                    continue;
                }
                if (co.lastFrame != frameCount && co.Ready()) co.Advance();
            }
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e)) continue;
                if (e.owner.destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (e.at > Time.timeAsDouble) continue;
                if (e.repeat < 0) invokes.Remove(e);
                else e.at += Math.Max(e.repeat, 0.0001f);
                MethodInfo m = Lifecycle.Find(e.owner.GetType(), e.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Lifecycle.Call(e.owner, e.method);
            }
            foreach (MonoBehaviour mb in list)
                if (mb.started && Live(mb)) Lifecycle.Call(mb, "LateUpdate");
            try
            {
                LeanTween.Update(deltaTime);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            foreach (var d in destroyQueue.ToArray())
            {
                if (d.at > Time.timeAsDouble) continue;
                destroyQueue.Remove(d);
                if (!d.obj.destroyed) DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        private static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            pendingAwake.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            while (posted.TryDequeue(out Action _)) { }
            prefabs.Clear();
            activeScene = "";
            frameCount = 0;
            building = 0;
            assetMode = 0;
            QuitRequested = false;
            mainThreadId = -1;
            Time.ResetClock();
            Input.Clear();
            Application.ClearLogHandlers();
            PlayerPrefs.Forget();
            LeanTween.cancelAll();
        }

        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        public static void SendApplicationPause(bool paused)
        {
            SendToAwake("OnApplicationPause", paused);
        }

        public static void SendApplicationQuit()
        {
            SendToAwake("OnApplicationQuit");
        }

        private static void SendToAwake(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.awoken) Lifecycle.Call(mb, message, args);
        }

        /// <summary>
        /// Unlike Unity's Object.FindObjectsOfType, which by default skips inactive objects, this
        /// also returns components on inactive GameObjects.
        /// </summary>
        public static IEnumerable<T> FindAll<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed)
                    foreach (Component c in go.components)
                        if (c is T t && !c.destroyed) list.Add(t);
            return list;
        }

        internal static void Register(GameObject go)
        {
            if (!go.isAsset) objects.Add(go);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            destroyQueue.Add((obj, Time.timeAsDouble + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Lifecycle.Deactivated(go);
                List<MonoBehaviour> all = Lifecycle.Behaviours(go, false);
                foreach (MonoBehaviour mb in all)
                    if (mb.awoken && !go.isAsset) Lifecycle.Call(mb, "OnDestroy");
                go.transform.DetachFromParent();
                MarkDestroyed(go.transform);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is ignored without any message here, whereas Unity logs
                // an error and says to destroy the GameObject instead.
                if (c is Transform || c.gameObject == null) return;
                if (c is MonoBehaviour mb)
                {
                    Lifecycle.Disable(mb);
                    if (mb.awoken) Lifecycle.Call(mb, "OnDestroy");
                    Unregister(mb);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        private static void MarkDestroyed(Transform t)
        {
            GameObject go = t.gameObject;
            foreach (Transform child in t.children.ToArray()) MarkDestroyed(child);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) Unregister(mb);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // A destroyed behaviour's coroutines and invokes end, and frames no longer reach it.
        private static void Unregister(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            invokes.RemoveAll(e => e.owner == mb);
            behaviours.Remove(mb);
        }
    }
}
