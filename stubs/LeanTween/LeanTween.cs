// Stand-in for the LeanTween tweening library: real tweens over frames, only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
    easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
    easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce,
    easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic,
    easeSpring, easeShake, punch, once, clamp, pingPong, animationCurve
}

public static class LeanTween
{
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero;
        return Add(gameObject, time, t => from = t.position, (t, r) => t.position = from + (to - from) * r);
    }

    // A bezier path in groups of four: point, handle of the end point, handle of the start point, end point.
    public static LTDescr move(GameObject gameObject, Vector3[] path, float time)
    {
        if (path == null || path.Length < 4 || path.Length % 4 != 0)
            throw new ArgumentException("LeanTween.move: a bezier path needs four points per curve.");
        var curve = new LTPath(path.Length / 4, (i, u) => Bezier(path[4 * i], path[4 * i + 2], path[4 * i + 1], path[4 * i + 3], u));
        return AddPath(gameObject, time, curve);
    }

    // A Catmull-Rom spline through path[1..n-2]; the first and last points only shape the ends.
    public static LTDescr moveSpline(GameObject gameObject, Vector3[] path, float time)
    {
        if (path == null || path.Length < 4)
            throw new ArgumentException("LeanTween.moveSpline: a spline needs at least four points.");
        var curve = new LTPath(path.Length - 3, (i, u) => CatmullRom(path[i], path[i + 1], path[i + 2], path[i + 3], u));
        return AddPath(gameObject, time, curve);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero;
        return Add(gameObject, time, t => from = t.localScale, (t, r) => t.localScale = from + (to - from) * r);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        float from = 0f;
        return Add(gameObject, time, t => from = t.localScale.x, (t, r) =>
        {
            Vector3 s = t.localScale;
            s.x = from + (to - from) * r;
            t.localScale = s;
        });
    }

    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Quaternion from = Quaternion.identity;
        return Add(gameObject, time, t => from = t.localRotation, (t, r) => t.localRotation = from * Quaternion.AngleAxis(add * r, axis));
    }

    static LTDescr AddPath(GameObject gameObject, float time, LTPath curve)
    {
        LTDescr d = null;
        d = Add(gameObject, time, t => { }, (t, r) =>
        {
            Vector3 p = curve.At(r);
            if (d.orientToPath2d)
            {
                Vector3 dir = curve.At(Mathf.Min(r + 0.001f, 1f)) - curve.At(Mathf.Max(r - 0.001f, 0f));
                if (dir.sqrMagnitude > 0f)
                    t.rotation = Quaternion.AngleAxis(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg, d.axis);
            }
            t.position = p;
        });
        return d;
    }

    static LTDescr Add(GameObject gameObject, float time, Action<Transform> start, Action<Transform, float> apply)
    {
        if (gameObject == null) throw new ArgumentNullException(nameof(gameObject));
        var d = new LTDescr(gameObject, time, start, apply);
        LeanTweenRunner.Get().tweens.Add(d);
        return d;
    }

    static Vector3 Bezier(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float u)
    {
        float v = 1f - u;
        return a * (v * v * v) + b * (3f * v * v * u) + c * (3f * v * u * u) + d * (u * u * u);
    }

    static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u)
    {
        return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
    }
}

public class LTDescr
{
    internal readonly GameObject gameObject;
    internal bool orientToPath2d;
    internal Vector3 axis = Vector3.forward;
    readonly float time;
    readonly Action<Transform> start;
    readonly Action<Transform, float> apply;
    float passed;
    bool started;
    bool loopClamp;
    string ease = nameof(LeanTweenType.linear);
    bool finished;
    Action onComplete;

    internal LTDescr(GameObject gameObject, float time, Action<Transform> start, Action<Transform, float> apply)
    {
        this.gameObject = gameObject;
        this.time = time;
        this.start = start;
        this.apply = apply;
    }

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType.ToString(); return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setLoopClamp() { loopClamp = true; return this; }
    public LTDescr setOrientToPath2d(bool doesOrient2d) { orientToPath2d = doesOrient2d; return this; }
    public LTDescr setAxis(Vector3 axis) { this.axis = axis; return this; }

    // Advances by dt; true when the tween is over (finished, or dropped because its object was destroyed).
    internal bool Step(float dt)
    {
        if (gameObject == null) return true;
        Transform t = gameObject.transform;
        if (!started) { start(t); started = true; }
        passed += dt;
        float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        apply(t, Easing.Apply(ease, ratio));
        if (ratio < 1f) return false;
        if (loopClamp && time > 0f) { passed -= time; return false; }
        finished = true;
        return true;
    }

    internal void Complete() { if (finished) onComplete?.Invoke(); }
}

// A curve made of segments, each a function of 0..1, travelled at constant speed by arc length.
internal class LTPath
{
    const int Samples = 20;
    readonly int segments;
    readonly Func<int, float, Vector3> point;
    readonly float[] lengths;

    public LTPath(int segments, Func<int, float, Vector3> point)
    {
        this.segments = segments;
        this.point = point;
        lengths = new float[segments * Samples + 1];
        Vector3 prev = point(0, 0f);
        for (int k = 1; k < lengths.Length; k++)
        {
            Vector3 p = Sample(k);
            lengths[k] = lengths[k - 1] + (p - prev).magnitude;
            prev = p;
        }
    }

    Vector3 Sample(int k) => k >= segments * Samples ? point(segments - 1, 1f) : point(k / Samples, (k % Samples) / (float)Samples);

    public Vector3 At(float ratio)
    {
        float total = lengths[lengths.Length - 1];
        if (total <= 0f || ratio <= 0f) return ratio <= 0f ? point(0, 0f) : point(segments - 1, 1f);
        if (ratio >= 1f) return point(segments - 1, 1f);
        float target = ratio * total;
        int k = Array.BinarySearch(lengths, target);
        if (k < 0) k = ~k;
        k = Mathf.Clamp(k, 1, lengths.Length - 1);
        float span = lengths[k] - lengths[k - 1];
        float f = span > 0f ? (target - lengths[k - 1]) / span : 0f;
        float s = (k - 1 + f) / Samples;
        int seg = Mathf.Min((int)s, segments - 1);
        return point(seg, s - seg);
    }
}

internal class LeanTweenRunner : MonoBehaviour
{
    static LeanTweenRunner instance;
    internal readonly List<LTDescr> tweens = new List<LTDescr>();

    internal static LeanTweenRunner Get()
    {
        if (instance == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<LeanTweenRunner>();
        }
        return instance;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in tweens.ToArray())
            if (d.Step(dt)) { tweens.Remove(d); d.Complete(); }
    }
}
