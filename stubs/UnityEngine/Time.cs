// Stand-in for the Unity engine: Time, advanced by Engine.Step. No script scales time, so game time and
// real time are one clock.
namespace UnityEngine
{
    public static class Time
    {
        private static double now;

        public static float time { get { return (float)now; } }
        public static float realtimeSinceStartup { get { return (float)now; } }
        internal static double timeAsDouble { get { return now; } }

        internal static void Advance(float dt)
        {
            now += dt;
        }

        internal static void ResetClock()
        {
            now = 0;
        }
    }
}
