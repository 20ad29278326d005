// Stand-in for the Unity engine: Input (keys pressed by the host through Engine.PressKey) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Only Escape is defined here, with Unity's value 27; Unity's KeyCode has many more keys.
        /// </summary>
        Escape = 27
    }

    public static class Input
    {
        private static readonly List<KeyCode> pending = new List<KeyCode>();
        private static readonly List<KeyCode> current = new List<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyUp(KeyCode key) { return current.Contains(key); }

        internal static void Press(KeyCode key)
        {
            lock (pending) pending.Add(key);
        }

        internal static void BeginFrame()
        {
            lock (pending)
            {
                current.Clear();
                current.AddRange(pending);
                pending.Clear();
            }
        }

        internal static void EndFrame()
        {
            current.Clear();
        }

        internal static void Clear()
        {
            lock (pending) pending.Clear();
            current.Clear();
        }
    }
}
