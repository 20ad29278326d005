// Stand-in for the Unity engine: Screen, SleepTimeout, ScreenOrientation, Handheld, AudioListener.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation
    {
        LandscapeLeft = 3
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            // Only prints a line to the console, while Unity's Vibrate makes the device vibrate.
            Console.WriteLine("[Handheld] Vibrate");
        }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }
}
