// Stand-in engine (not the real engine): math types the game's scripts use.
using System;

namespace UnityEngine
{
    // The engine's global random generator, backed by System.Random.
    public static class Random
    {
        static int sSeed = Environment.TickCount;
        static System.Random sRng = new System.Random(sSeed);

        public static int seed
        {
            get { return sSeed; }
            set { sSeed = value; sRng = new System.Random(value); }
        }

        // Uniform in [0, 1], both ends included.
        public static float value { get { return (float)(sRng.Next() / (double)(int.MaxValue - 1)); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max is excluded; when max < min the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + (long)(sRng.NextDouble() * ((long)max - min)));
            if (min > max) return (int)(min - (long)(sRng.NextDouble() * ((long)min - max)));
            return min;
        }
    }
}
