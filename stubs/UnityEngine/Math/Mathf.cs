// Stand-in for Unity's Mathf: float maths helpers (degrees/radians, clamping, interpolation, angle wrapping).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) { return MathF.Sin(f); }
        public static float Cos(float f) { return MathF.Cos(f); }
        public static float Tan(float f) { return MathF.Tan(f); }
        public static float Asin(float f) { return MathF.Asin(f); }
        public static float Atan2(float y, float x) { return MathF.Atan2(y, x); }
        public static float Sqrt(float f) { return MathF.Sqrt(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float Pow(float f, float p) { return MathF.Pow(f, p); }
        public static float Log(float f) { return MathF.Log(f); }
        public static float Floor(float f) { return MathF.Floor(f); }
        /// <summary>Rounds half to even, as Unity does.</summary>
        public static float Round(float f) { return MathF.Round(f); }
        public static int FloorToInt(float f) { return (int)MathF.Floor(f); }
        public static int RoundToInt(float f) { return (int)MathF.Round(f); }
        /// <summary>1 for zero or positive, -1 for negative.</summary>
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min) { value = min; }
            else if (value > max) { value = max; }
            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min) { value = min; }
            else if (value > max) { value = max; }
            return value;
        }

        public static float Clamp01(float value)
        {
            if (value < 0f) { return 0f; }
            if (value > 1f) { return 1f; }
            return value;
        }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Abs(target - current) <= maxDelta) { return target; }
            return current + Sign(target - current) * maxDelta;
        }

        public static float MoveTowardsAngle(float current, float target, float maxDelta)
        {
            float deltaAngle = DeltaAngle(current, target);
            if (-maxDelta < deltaAngle && deltaAngle < maxDelta) { return target; }
            target = current + deltaAngle;
            return MoveTowards(current, target, maxDelta);
        }

        public static float Repeat(float t, float length)
        {
            return Clamp(t - Floor(t / length) * length, 0f, length);
        }

        /// <summary>Shortest signed difference from current to target in degrees, in [-180, 180].</summary>
        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            if (delta > 180f) { delta -= 360f; }
            return delta;
        }

        public static bool Approximately(float a, float b)
        {
            return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), Epsilon * 8f);
        }
    }
}
