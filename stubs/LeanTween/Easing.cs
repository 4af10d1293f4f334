// Stand-in for the easing equations that LeanTween and iTween share: a ratio 0..1 mapped by the ease's name.
using System;
using UnityEngine;

internal static class Easing
{
    public static bool IsKnown(string name) => Get(name) != null;

    public static float Apply(string name, float t) => (Get(name) ?? Linear)(t);

    static float Linear(float t) => t;

    static Func<float, float> Get(string name)
    {
        switch (name.ToLowerInvariant())
        {
            // LeanTween uses once, clamp and pingPong as loop types, and animationCurve for an
            // ease that follows a curve given to setEase; here each of these names eases linearly.
            case "linear": case "notused": case "once": case "clamp": case "pingpong": case "animationcurve": return Linear;
            case "easeinquad": return t => In(t, 2);
            case "easeoutquad": return t => Out(t, 2);
            case "easeinoutquad": return t => InOut(t, 2);
            case "easeincubic": return t => In(t, 3);
            case "easeoutcubic": return t => Out(t, 3);
            case "easeinoutcubic": return t => InOut(t, 3);
            case "easeinquart": return t => In(t, 4);
            case "easeoutquart": return t => Out(t, 4);
            case "easeinoutquart": return t => InOut(t, 4);
            case "easeinquint": return t => In(t, 5);
            case "easeoutquint": return t => Out(t, 5);
            case "easeinoutquint": return t => InOut(t, 5);
            case "easeinsine": return t => 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case "easeoutsine": return t => Mathf.Sin(t * Mathf.PI / 2f);
            case "easeinoutsine": return t => -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            case "easeinexpo": return t => t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case "easeoutexpo": return t => t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case "easeinoutexpo": return t => t <= 0f ? 0f : t >= 1f ? 1f
                : t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
            case "easeincirc": return t => 1f - Mathf.Sqrt(1f - t * t);
            case "easeoutcirc": return t => Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            case "easeinoutcirc": return t => t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t))
                : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
            case "easeinbounce": return t => 1f - BounceOut(1f - t);
            case "easeoutbounce": return BounceOut;
            case "easeinoutbounce": return t => t < 0.5f ? 0.5f * (1f - BounceOut(1f - 2f * t)) : 0.5f * BounceOut(2f * t - 1f) + 0.5f;
            case "easeinback": return t => t * t * (2.70158f * t - 1.70158f);
            case "easeoutback": return t => { t -= 1f; return t * t * (2.70158f * t + 1.70158f) + 1f; };
            case "easeinoutback": return t =>
            {
                const float s = 1.70158f * 1.525f;
                t *= 2f;
                if (t < 1f) return 0.5f * t * t * ((s + 1f) * t - s);
                t -= 2f;
                return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
            };
            case "easeinelastic": return t => t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
            case "easeoutelastic": return t => t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f) + 1f;
            case "easeinoutelastic": return t =>
            {
                if (t <= 0f || t >= 1f) return t;
                t = 2f * t - 1f;
                float w = Mathf.Sin((t - 0.1125f) * 2f * Mathf.PI / 0.45f);
                return t < 0f ? -0.5f * Mathf.Pow(2f, 10f * t) * w : 0.5f * Mathf.Pow(2f, -10f * t) * w + 1f;
            };
            case "easespring": case "spring": return t =>
                (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            case "easeshake": return t => t < 0.25f ? 4f * t : t < 0.75f ? 1f - 4f * (t - 0.25f) : -1f + 4f * (t - 0.75f);
            case "punch": return t => Mathf.Sin(t * Mathf.PI * 4.5f) * (1f - t);
            default: return null;
        }
    }

    static float In(float t, int n) => Mathf.Pow(t, n);
    static float Out(float t, int n) => 1f - Mathf.Pow(1f - t, n);
    static float InOut(float t, int n) => t < 0.5f ? Mathf.Pow(2f, n - 1) * Mathf.Pow(t, n) : 1f - Mathf.Pow(2f - 2f * t, n) / 2f;

    static float BounceOut(float t)
    {
        const float k = 7.5625f;
        if (t < 1f / 2.75f) return k * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return k * t * t + 0.984375f;
    }
}
