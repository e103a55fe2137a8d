// Stand-in for the Unity engine: Random (Range with Unity's int max-exclusive / float max-inclusive rules, value, seeding).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        static int currentSeed = Environment.TickCount;

        /// <summary>Restarts the sequence from the given seed (same seed, same numbers).</summary>
        public static void InitState(int seed) { currentSeed = seed; rng = new System.Random(seed); }

        [Obsolete("Use InitState")]
        public static int seed { get => currentSeed; set => InitState(value); }

        // [0, 1] with both ends reachable, as in Unity.
        public static float value => (float)((uint)rng.NextInt64(0, 1L << 32) / (double)uint.MaxValue);

        /// <summary>Float in [min, max], both inclusive.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>Int in [min, max): max is exclusive; equal bounds give min; if min &gt; max the result lies in (max, min].</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + rng.NextInt64((long)max - min));
            return (int)(min - rng.NextInt64((long)min - max));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * Math.PI * 2, radius = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }
}
