// Stand-in for LeanTween (the asset cannot be had here): a small tweener on the host's frame loop. Tweens advance after
// LateUpdate each frame, from the frame after they are made; tweens of destroyed GameObjects are dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps every tween in one static list that Update walks once a frame, skipping tweens made on the
/// current frame and dropping those that were cancelled, whose target was destroyed, that finished
/// or that threw. Each surviving tween is fed the host's frame time or Time.deltaTime through
/// LTDescr.Advance. Float tweens carry their value in the x of a Vector3. Only six of LeanTween's
/// many ease types exist in this stub.
/// </summary>
public enum LeanTweenType { linear, easeOutQuint, easeOutCubic, easeInOutSine, easeInOutCirc, easeOutElastic }

public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget, removed;
    internal int madeOnFrame;
    internal float time, delay, passed;
    internal int legs = 1;                      // ping-pong: legs there and back; below zero, forever
    internal bool useEstimatedTime, begun;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Vector3 from, to;
    internal Func<Vector3> readFrom;            // the current value, read when the tween begins (after its delay)
    internal Action<Vector3> apply;
    internal Action onComplete;

    public int uniqueId { get; internal set; }

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setEaseOutQuint() => setEase(LeanTweenType.easeOutQuint);
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }
    public LTDescr setUseEstimatedTime(bool estimated) { useEstimatedTime = estimated; return this; }
    public LTDescr setLoopPingPong(int loops) { legs = loops <= 0 ? -1 : loops * 2; return this; }

    // Advances by dt; tells whether the tween is finished.
    internal bool Advance(float dt)
    {
        passed += dt;
        if (passed < delay - 1e-5f) return false;
        if (!begun) { begun = true; if (readFrom != null) from = readFrom(); }
        float t = passed - delay;
        if (legs > 0 && t >= legs * time - 1e-5f)
        {
            apply?.Invoke(legs % 2 == 0 ? from : to);
            onComplete?.Invoke();
            return true;
        }
        if (apply != null && time > 0)
        {
            int leg = (int)(t / time);
            float r = Mathf.Clamp01((t - leg * time) / time);
            if (leg % 2 == 1) r = 1 - r;
            apply(from + (to - from) * LeanTween.Ease(ease, r));
        }
        return false;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int nextId;

    static LeanTween()
    {
        Host.OnLateStep(Update);
        Host.OnReset(() => { foreach (var d in tweens) d.removed = true; tweens.Clear(); });
    }

    static LTDescr Add(GameObject go, bool hasTarget, float time)
    {
        var d = new LTDescr { target = go, hasTarget = hasTarget, time = time, madeOnFrame = Time.frameCount, uniqueId = ++nextId };
        tweens.Add(d);
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        var d = Add(null, false, delayTime);
        d.onComplete = callback;
        return d;
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        var d = Add(gameObject, true, delayTime);
        d.onComplete = callback;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        var d = Add(gameObject, true, time);
        d.from = new Vector3(from, 0, 0);
        d.to = new Vector3(to, 0, 0);
        d.apply = v => callOnUpdate(v.x);
        return d;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var d = Add(gameObject, true, time);
        var tr = gameObject.transform;
        d.to = to;
        d.readFrom = () => tr.localScale;
        d.apply = v => tr.localScale = v;
        return d;
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var d = Add(gameObject, true, time);
        var tr = gameObject.transform;
        d.to = new Vector3(to, 0, 0);
        d.readFrom = () => new Vector3(tr.localPosition.y, 0, 0);
        d.apply = v => { var p = tr.localPosition; p.y = v.x; tr.localPosition = p; };
        return d;
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (var d in tweens) if (d.hasTarget && ReferenceEquals(d.target, gameObject)) d.removed = true;
        tweens.RemoveAll(d => d.removed);
    }

    public static void cancel(int uniqueId)
    {
        foreach (var d in tweens) if (d.uniqueId == uniqueId) d.removed = true;
        tweens.RemoveAll(d => d.removed);
    }

    static void Update()
    {
        foreach (var d in tweens.ToArray())
        {
            if (d.removed || d.madeOnFrame >= Time.frameCount) continue;
            if (d.hasTarget && !d.target) { d.removed = true; continue; }
            bool done;
            try { done = d.Advance(d.useEstimatedTime ? Host.frameTime : Time.deltaTime); }
            catch (Exception e) { Debug.LogException(e); done = true; }
            if (done) d.removed = true;
        }
        tweens.RemoveAll(d => d.removed);
    }

    // The easing curves: t in 0..1 to the eased share of the way.
    internal static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeOutQuint: return 1 - Mathf.Pow(1 - t, 5);
            case LeanTweenType.easeOutCubic: return 1 - Mathf.Pow(1 - t, 3);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f
                    ? (1 - Mathf.Sqrt(1 - (2 * t) * (2 * t))) / 2
                    : (Mathf.Sqrt(Mathf.Max(0, 1 - (2 - 2 * t) * (2 - 2 * t))) + 1) / 2;
            case LeanTweenType.easeOutElastic:
                if (t <= 0) return 0;
                if (t >= 1) return 1;
                return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - 0.075f) * (2 * Mathf.PI) / 0.3f) + 1;
            default: return t;
        }
    }
}
