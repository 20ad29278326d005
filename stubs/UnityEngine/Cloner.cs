// Stand-in for the Unity engine: Instantiate's deep copy of a GameObject hierarchy and its components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent)
        {
            if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            // The scripts instantiate GameObjects and components only.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;

            // Objects first (so references can be remapped), then fields, then wake-up.
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject copy = CopyObjects(source, parent, map, pairs);
            copy.name = source.name + "(Clone)";
            Transform t = copy.transform;
            if (parent == null)
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            foreach (var (from, to) in pairs)
            {
                for (Type type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                    CopyFields(type, from, to, map, 0);
                if (from is Behaviour b) ((Behaviour)to).SetEnabledSilently(b.enabled);
            }
            foreach (var (from, to) in pairs)
                Lifecycle.Added(to);
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(source.name);
            if (!source.activeSelf) go.SetActiveSilently(false);
            map[source] = go;
            Transform from = source.transform;
            Transform to = go.transform;
            map[from] = to;
            if (parent != null) to.AttachTo(parent);
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(go);
                go.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in from.children.ToArray())
                CopyObjects(child.gameObject, to, map, pairs);
            return go;
        }

        // The game's scripts copy their public and [SerializeField] fields, as the engine serializes them (other
        // fields keep what the new instance's initializers gave); the engine's own components (the stand-ins in
        // this assembly) copy their whole state except readonly fields.
        private static void CopyFields(Type type, object from, object to, Dictionary<Object, Object> map, int depth)
        {
            bool engineType = type.Assembly == typeof(Cloner).Assembly;
            foreach (FieldInfo f in type.GetFields(All))
            {
                if (f.IsNotSerialized || f.IsLiteral) continue;
                object value = f.GetValue(from);
                object fresh = f.GetValue(to);
                // Event fields are handled here even when private or readonly; Unity copies no
                // listener added with AddListener, while this copies those whose target lies
                // inside the copy.
                if (value is UnityEventBase ev && fresh is UnityEventBase freshEvent)
                {
                    CopyListeners(ev, freshEvent, map);
                    continue;
                }
                if (f.IsInitOnly || !(engineType || f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                f.SetValue(to, CopyValue(value, fresh, map, depth, engineType));
            }
        }

        private static object CopyValue(object value, object fresh, Dictionary<Object, Object> map, int depth, bool engineType)
        {
            // Null stays null here; Unity's serializer gives a null serialized array or list an
            // empty one and a null [Serializable] class field a new instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is UnityEventBase ev)
            {
                UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(ev.GetType(), true);
                CopyListeners(ev, copy, map);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string) return value;
            if (depth > 8) return fresh;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), null, map, depth + 1, engineType), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, null, map, depth + 1, engineType));
                return copy;
            }
            // Only classes outside any namespace are deep-copied this way; Unity also serializes
            // [Serializable] classes that live in a namespace.
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace == null && !type.IsAbstract && !(value is Delegate))
            {
                object copy = fresh != null && fresh.GetType() == type ? fresh : RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    CopyFields(t, value, copy, map, depth + 1);
                return copy;
            }
            // Not serializable by the engine: the engine's components share it, the game's scripts keep their own.
            return engineType ? value : fresh;
        }

        // Listeners bound to an object inside the copy are bound to its copy (as the editor's persistent
        // listeners are); other listeners are not copied.
        private static void CopyListeners(UnityEventBase from, UnityEventBase to, Dictionary<Object, Object> map)
        {
            foreach (Delegate d in from.listeners)
                if (d.Target is Object target && map.TryGetValue(target, out Object mapped))
                    to.listeners.Add(Delegate.CreateDelegate(d.GetType(), mapped, d.Method));
        }
    }
}
