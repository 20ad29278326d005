// Stand-in for the LeanTween library: LeanTween and LTDescr, tweens run on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    /// <summary>
    /// This list has no size limit, while the real LeanTween keeps a fixed-size pool of tweens that
    /// is set up by LeanTween.init.
    /// </summary>
    private static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, to, time, () => gameObject.transform.position, v => gameObject.transform.position = v);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, to, time, () => gameObject.transform.localPosition, v => gameObject.transform.localPosition = v);
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, to, time, () => gameObject.transform.localEulerAngles, v => gameObject.transform.localEulerAngles = v);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, to, time, () => gameObject.transform.localScale, v => gameObject.transform.localScale = v);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, new Vector3(to, 0, 0), time,
            () => new Vector3(gameObject.transform.localScale.x, 0, 0),
            v =>
            {
                Vector3 s = gameObject.transform.localScale;
                gameObject.transform.localScale = new Vector3(v.x, s.y, s.z);
            });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(canvasGroup.gameObject, new Vector3(to, 0, 0), time,
            () => new Vector3(canvasGroup.alpha, 0, 0), v => canvasGroup.alpha = v.x);
    }

    /// <summary>Stops every tween on the object; their onComplete is not called.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr t in tweens)
            if (ReferenceEquals(t.gameObject, gameObject))
                t.done = true;
        tweens.RemoveAll(t => t.done);
    }

    /// <summary>Drops every tween. Engine.Reset calls it.</summary>
    public static void cancelAll()
    {
        foreach (LTDescr t in tweens)
            t.done = true;
        tweens.Clear();
    }

    private static LTDescr Add(GameObject gameObject, Vector3 to, float time, Func<Vector3> get, Action<Vector3> set)
    {
        if (gameObject == null)
            return null;
        LTDescr tween = new LTDescr(gameObject, to, time, get, set);
        tweens.Add(tween);
        return tween;
    }

    /// <summary>Engine.Step calls it once a frame.</summary>
    internal static void Update(float deltaTime)
    {
        // Tweens added while these run (from onComplete) start on the next frame.
        foreach (LTDescr t in tweens.ToArray())
        {
            if (t.done)
                continue;
            if (t.gameObject == null)
            {
                t.done = true;
                continue;
            }
            t.Update(deltaTime);
        }
        tweens.RemoveAll(t => t.done);
    }
}

public class LTDescr
{
    internal readonly GameObject gameObject;
    internal bool done;

    private readonly Vector3 to;
    private readonly float time;
    private readonly Func<Vector3> get;
    private readonly Action<Vector3> set;
    private Vector3 from;
    private float delay, elapsed;
    private bool started, pingPong;
    private Action onComplete;

    internal LTDescr(GameObject gameObject, Vector3 to, float time, Func<Vector3> get, Action<Vector3> set)
    {
        this.gameObject = gameObject;
        this.to = to;
        this.time = time;
        this.get = get;
        this.set = set;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>Nothing scales time here (see Time), so every tween already runs on real time.</summary>
    public LTDescr setIgnoreTimeScale(bool ignoreTimeScale)
    {
        return this;
    }

    /// <summary>Goes to the end value and back, over and over, until cancelled.</summary>
    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        return this;
    }

    internal void Update(float dt)
    {
        if (!started)
        {
            delay -= dt;
            if (delay > 0)
                return;
            // The start value is read when the delay is over, not when the tween was made.
            dt = -delay;
            started = true;
            from = get();
        }
        elapsed += dt;
        float ratio = time <= 0 ? 1 : elapsed / time;
        if (pingPong)
        {
            ratio %= 2;
            set(Lerp(ratio <= 1 ? ratio : 2 - ratio));
            return;
        }
        if (ratio < 1)
        {
            set(Lerp(ratio));
            return;
        }
        set(to);
        done = true;
        if (onComplete != null)
            onComplete();
    }

    private Vector3 Lerp(float r)
    {
        return new Vector3(from.x + (to.x - from.x) * r, from.y + (to.y - from.y) * r, from.z + (to.z - from.z) * r);
    }
}
