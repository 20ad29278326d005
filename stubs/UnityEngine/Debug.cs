// Stand-in for the Unity engine: Debug (log lines on standard output, raising Application.logMessageReceived).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert, with value 1, which this stub leaves out.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }

        public static void LogWarning(object message) { Write(message, LogType.Warning); }

        public static void LogError(object message) { Write(message, LogType.Error); }

        public static void LogException(Exception exception)
        {
            Application.Raise(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, exception.StackTrace ?? "", LogType.Exception);
        }

        private static void Write(object message, LogType type)
        {
            Application.Raise(message == null ? "Null" : message.ToString(), type == LogType.Log ? "" : Environment.StackTrace, type);
        }
    }
}
