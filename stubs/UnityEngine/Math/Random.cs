// Stands in for UnityEngine.Random (Unity's seeded xorshift128 generator).
using System;

namespace UnityEngine
{
    public static partial class Random
    {
        static uint s0, s1, s2, s3;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // [0, 1], both ends inclusive
        public static float value
        {
            get { return (Next() & 0x7FFFFF) / 8388607f; }
        }

        // [min, max], both ends inclusive
        public static float Range(float min, float max)
        {
            float t = value;
            return min * (1f - t) + max * t;
        }

        // [min, max) when min < max; (max, min] when max < min; min when equal
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + Next() % (uint)(max - min));
            }
            if (min > max)
            {
                return (int)(min - Next() % (uint)(min - max));
            }
            return min;
        }
    }
}
