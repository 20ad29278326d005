// Stand-in for the Unity engine: the messages sent to scripts (Awake, OnEnable, Start, Update, OnDisable, OnDestroy).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Finds an instance method by name on the runtime type or its bases, private ones included.
        internal static MethodInfo Find(Type type, string name, int paramCount)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name, paramCount), out MethodInfo found)) return found;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == paramCount)
                        {
                            found = m;
                            break;
                        }
                    }
                    if (found != null) break;
                }
                methods[(type, name, paramCount)] = found;
                return found;
            }
        }

        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        // A component was added to (or copied into) a GameObject.
        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.gameObject.isAsset) return;
            Engine.behaviours.Add(mb);
            WakeOrQueue(mb);
        }

        // While a scene is being built, a behaviour not yet awake waits until all its objects exist.
        private static void WakeOrQueue(MonoBehaviour mb)
        {
            if (Engine.building > 0 && !mb.awoken)
            {
                if (!Engine.pendingAwake.Contains(mb)) Engine.pendingAwake.Add(mb);
            }
            else Wake(mb);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enableSent && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enableSent = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableSent) return;
            mb.enableSent = false;
            Call(mb, "OnDisable");
        }

        internal static void Activated(GameObject go)
        {
            if (go.isAsset) return;
            foreach (MonoBehaviour mb in Behaviours(go, true)) WakeOrQueue(mb);
        }

        internal static void Deactivated(GameObject go)
        {
            if (go.isAsset) return;
            foreach (MonoBehaviour mb in Behaviours(go, false))
            {
                Disable(mb);
                mb.StopAllCoroutines();
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.gameObject == null || mb.gameObject.isAsset) return;
            if (!mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else Disable(mb);
        }

        // The MonoBehaviours of go and its descendants (only those active in the hierarchy if activeOnly).
        internal static List<MonoBehaviour> Behaviours(GameObject go, bool activeOnly)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            Collect(go.transform, activeOnly, list);
            return list;
        }

        private static void Collect(Transform t, bool activeOnly, List<MonoBehaviour> list)
        {
            if (activeOnly && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components.ToArray())
                if (c is MonoBehaviour mb) list.Add(mb);
            foreach (Transform child in t.children.ToArray())
                Collect(child, activeOnly, list);
        }
    }
}
