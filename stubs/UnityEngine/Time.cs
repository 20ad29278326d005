// Stand-in for the Unity engine: Time, advanced by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        private static double scaledTime;
        private static double realTime;

        public static float time { get { return (float)scaledTime; } }
        internal static double timeAsDouble { get { return scaledTime; } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)realTime; } }
        internal static double realtimeSinceStartupAsDouble { get { return realTime; } }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            scaledTime += deltaTime;
            realTime += dt;
        }

        internal static void ResetClock()
        {
            scaledTime = 0;
            realTime = 0;
            deltaTime = 0;
            unscaledDeltaTime = 0;
            timeScale = 1f;
        }
    }
}
