// Stand-in for the Unity engine: Mathf and Random.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
    }

    public static class Random
    {
        private static readonly System.Random rng = new System.Random();
        private static readonly object gate = new object();

        // Minimum inclusive, maximum exclusive, as Unity's integer overload.
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (gate) return rng.Next(min, max);
        }

        // Both ends inclusive, as Unity's float overload.
        public static float Range(float min, float max)
        {
            lock (gate) return min + (float)rng.NextDouble() * (max - min);
        }
    }
}
