// Stand-in for the Unity engine: Application (data path, log event, OpenURL and Quit printed).
using System;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath { get { return Engine.PersistentDataPath; } }

        /// <summary>
        /// Only prints; Unity hands the URL to the system.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[Application] OpenURL " + url);
        }

        /// <summary>
        /// Prints and sets Engine.QuitRequested, while Unity's Quit closes the player.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("[Application] Quit");
            Engine.QuitRequested = true;
        }

        private static readonly object consoleGate = new object();

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            string prefix = type == LogType.Log ? "" : "[" + type + "] ";
            lock (consoleGate) Console.WriteLine(prefix + condition);
            LogCallback handler = logMessageReceived;
            if (handler == null) return;
            // Handlers run on the main thread, as in the engine: a log from another thread reaches them next frame.
            if (!Engine.OnMainThread)
            {
                Engine.Post(() => Notify(handler, condition, stackTrace, type));
                return;
            }
            Notify(handler, condition, stackTrace, type);
        }

        private static void Notify(LogCallback handler, string condition, string stackTrace, LogType type)
        {
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                lock (consoleGate) Console.WriteLine("[Exception] in log handler: " + e.Message);
            }
        }

        internal static void ClearLogHandlers()
        {
            logMessageReceived = null;
        }
    }
}
