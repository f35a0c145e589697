// Stand-in for GoKit's easing equations: maps linear progress 0..1 to eased progress (Back
// curves overshoot below 0 or above 1).
using System;

public static class GoEase
{
    private const float BackOvershoot = 1.70158f;

    /// <summary>
    /// Eased progress for linear progress t in 0..1.
    /// </summary>
    public static float Evaluate(GoEaseType type, float t)
    {
        // Has only the Sine, Quad, Cubic and Back curves; GoKit also has Quart, Quint, Expo, Circ,
        // Elastic and Bounce ones.
        switch (type)
        {
            case GoEaseType.SineIn:
                return 1f - (float)Math.Cos(t * Math.PI / 2.0);
            case GoEaseType.SineOut:
                return (float)Math.Sin(t * Math.PI / 2.0);
            case GoEaseType.SineInOut:
                return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
            case GoEaseType.QuadIn:
                return t * t;
            case GoEaseType.QuadOut:
                return 1f - (1f - t) * (1f - t);
            case GoEaseType.QuadInOut:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case GoEaseType.CubicIn:
                return t * t * t;
            case GoEaseType.CubicOut:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case GoEaseType.CubicInOut:
                return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            case GoEaseType.BackIn:
                return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
            case GoEaseType.BackOut:
            {
                float u = t - 1f;
                return u * u * ((BackOvershoot + 1f) * u + BackOvershoot) + 1f;
            }
            case GoEaseType.BackInOut:
            {
                float s = BackOvershoot * 1.525f;
                float u = t * 2f;
                if (u < 1f)
                {
                    return 0.5f * (u * u * ((s + 1f) * u - s));
                }
                u -= 2f;
                return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
            }
            default:
                return t;
        }
    }
}
