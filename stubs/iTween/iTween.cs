// Stand-in for the iTween tweening library: real tweens over frames read from a Hashtable, only the calls and keys the game uses.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class iTween
{
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs an even number of arguments.");
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2) table.Add(args[i], args[i + 1]);
        return table;
    }

    // Keys read: "position", "time" (default 1 s), "easetype" (by name, default easeOutExpo); world space.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var a = new Args(args);
        Vector3 to = a.Get("position", Vector3.zero), from = Vector3.zero;
        iTweenRunner.Add(new iTweenRunner.Tween(target, "move", a, t => from = t.position, (t, r) => t.position = from + (to - from) * r));
    }

    // Keys read: "scale", "time", "easetype"; local scale.
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        var a = new Args(args);
        Vector3 to = a.Get("scale", Vector3.one), from = Vector3.zero;
        iTweenRunner.Add(new iTweenRunner.Tween(target, "scale", a, t => from = t.localScale, (t, r) => t.localScale = from + (to - from) * r));
    }

    // Keys read: "amount" (in whole turns per axis), "time", "easetype"; rotates in the object's own space.
    public static void RotateBy(GameObject target, Hashtable args)
    {
        var a = new Args(args);
        Vector3 degrees = a.Get("amount", Vector3.zero) * 360f, applied = Vector3.zero;
        iTweenRunner.Add(new iTweenRunner.Tween(target, "rotate", a, t => { }, (t, r) =>
        {
            Vector3 now = degrees * r;
            t.localRotation = t.localRotation * Quaternion.Euler(now - applied);
            applied = now;
        }));
    }

    internal class Args
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Args(Hashtable args)
        {
            foreach (DictionaryEntry e in args) values[e.Key.ToString()] = e.Value;
            Time = values.TryGetValue("time", out object time) ? Convert.ToSingle(time) : 1f;
            Ease = values.TryGetValue("easetype", out object ease) ? ease.ToString() : "easeOutExpo";
            if (!Easing.IsKnown(Ease)) throw new ArgumentException("iTween: unknown easetype " + Ease);
        }

        public float Time { get; }
        public string Ease { get; }
        public T Get<T>(string key, T fallback) => values.TryGetValue(key, out object v) ? (T)v : fallback;
    }
}

internal class iTweenRunner : MonoBehaviour
{
    static iTweenRunner instance;
    readonly List<Tween> tweens = new List<Tween>();

    internal class Tween
    {
        public readonly GameObject target;
        public readonly string kind;
        readonly iTween.Args args;
        readonly Action<Transform> start;
        readonly Action<Transform, float> apply;
        float passed;
        bool started;

        public Tween(GameObject target, string kind, iTween.Args args, Action<Transform> start, Action<Transform, float> apply)
        {
            this.target = target;
            this.kind = kind;
            this.args = args;
            this.start = start;
            this.apply = apply;
        }

        // True when finished or when its object is gone.
        public bool Step(float dt)
        {
            if (target == null) return true;
            Transform t = target.transform;
            if (!started) { start(t); started = true; }
            passed += dt;
            float ratio = args.Time > 0f ? Mathf.Clamp01(passed / args.Time) : 1f;
            apply(t, Easing.Apply(args.Ease, ratio));
            return ratio >= 1f;
        }
    }

    // A new tween of the same kind on the same object replaces the running one, as iTween does.
    internal static void Add(Tween tween)
    {
        if (tween.target == null) throw new ArgumentNullException("target");
        if (instance == null)
        {
            var go = new GameObject("~iTween");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<iTweenRunner>();
        }
        instance.tweens.RemoveAll(t => t.kind == tween.kind && ReferenceEquals(t.target, tween.target));
        instance.tweens.Add(tween);
    }

    void Update()
    {
        float dt = Time.deltaTime;
        foreach (Tween t in tweens.ToArray())
            if (t.Step(dt)) tweens.Remove(t);
    }
}
