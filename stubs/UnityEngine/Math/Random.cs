// Stand-in for UnityEngine.Random (Unity engine): own implementation of the members the game calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Game-wide pseudo-random numbers. Backed by a seeded System.Random so that every run of the
    /// stand-in produces the same sequence; <see cref="InitState"/> restarts it from a given seed.
    /// Not thread-safe, like the engine's (game scripts run on one thread).
    /// </summary>
    public static class Random
    {
        /// <summary>Seed used when the game has not called <see cref="InitState"/>.</summary>
        public const int DefaultSeed = 12345;

        private static System.Random s_Rng = new System.Random(DefaultSeed);

        /// <summary>Restarts the sequence from <paramref name="seed"/>.</summary>
        public static void InitState(int seed)
        {
            s_Rng = new System.Random(seed);
        }

        /// <summary>
        /// Integer in [min, max): the maximum is excluded. Returns min when min == max; when max &lt; min
        /// the result lies in (max, min].
        /// </summary>
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            if (min < max)
                return (int)s_Rng.NextInt64(min, max);
            return (int)(min - s_Rng.NextInt64(0, (long)min - max));
        }

        /// <summary>Float between min and max, both ends included (either order works).</summary>
        public static float Range(float min, float max)
        {
            float t = UnitInclusive();
            float result = min + (max - min) * t;
            // Guard against rounding carrying the value just outside the range.
            float lo = Math.Min(min, max), hi = Math.Max(min, max);
            return result < lo ? lo : (result > hi ? hi : result);
        }

        private static float UnitInclusive()
        {
            const int steps = 1 << 24; // float has 24 significant bits
            return s_Rng.Next(steps + 1) / (float)steps;
        }
    }
}
