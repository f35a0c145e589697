// Stand-in for Unity's Random: a seedable xorshift128 generator; int Range excludes max, float Range includes both ends.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s0;
        private static uint s1;
        private static uint s2;
        private static uint s3;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        /// <summary>Restarts the sequence from the seed; the same seed gives the same numbers.</summary>
        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        private static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int from min (included) towards max (excluded); min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) { return min; }
            if (min < max)
            {
                ulong span = (ulong)((long)max - min);
                return (int)(min + (long)(NextUInt() % span));
            }
            ulong back = (ulong)((long)min - max);
            return (int)(min - (long)(NextUInt() % back));
        }

        /// <summary>A point inside (or on) the sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) { return p; }
                }
            }
        }

        /// <summary>A point inside (or on) the circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) { return p; }
                }
            }
        }
    }
}
