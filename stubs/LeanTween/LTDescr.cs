// Stand-in for LeanTween's LTDescr (one tween and its settings), written for this project.
using System;
using UnityEngine;

public class LTDescr
{
    internal enum Kind { Move, MoveToTransform, MoveLocalY, RotateLocal, RotateX, RotateZ, Scale, ValueFloat, ValueVector3 }

    private readonly Kind kind;
    private readonly GameObject target;   // null for value(float, float, float)
    private readonly float time;
    internal Vector3 from;
    internal Vector3 to;
    internal Transform toTransform;
    internal bool dropped;

    private float delay;
    private float passed;
    private bool started;
    private Vector3 keptEuler;              // the other two angles for rotateX / rotateZ
    private Func<float, float> ease = Linear; // LeanTween's default ease is linear
    private Action onComplete;
    private Action<float> onUpdateFloat;
    private Action<Vector3> onUpdateVector3;

    internal LTDescr(Kind kind, GameObject target, float time)
    {
        this.kind = kind;
        this.target = target;
        this.time = time;
    }

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }

    public LTDescr setEase(LeanTweenType easeType)
    {
        // Any other ease type leaves the ease unchanged here; LeanTween handles every
        // LeanTweenType.
        switch (easeType)
        {
            case LeanTweenType.easeOutQuad: ease = EaseOutQuad; break;
            case LeanTweenType.easeInOutQuad: ease = EaseInOutQuad; break;
        }
        return this;
    }

    /// <summary>
    /// Only these three ease setters exist here; LeanTween has one for each ease.
    /// </summary>
    public LTDescr setEaseInQuad() { ease = EaseInQuad; return this; }
    public LTDescr setEaseOutQuad() { ease = EaseOutQuad; return this; }
    public LTDescr setEaseOutBack() { ease = EaseOutBack; return this; }

    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Vector3> onUpdate) { onUpdateVector3 = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    // Moves the tween on by deltaTime; true when it has reached its end (final value applied).
    internal bool Advance(float deltaTime)
    {
        if (HasTarget && target == null) { dropped = true; return false; } // its GameObject was destroyed
        if (delay > 0f)
        {
            delay -= deltaTime;
            if (delay > 0f) return false;
            deltaTime = -delay;
            delay = 0f;
        }
        if (!started) { Begin(); started = true; }
        passed += deltaTime;
        float ratio = time > 0f ? Math.Min(passed / time, 1f) : 1f;
        Apply(ratio >= 1f ? 1f : ease(ratio));
        return ratio >= 1f;
    }

    internal void Complete()
    {
        if (onComplete != null) onComplete();
    }

    private bool HasTarget { get { return kind != Kind.ValueFloat; } }

    // Reads the start values when the tween starts (after its delay), as LeanTween does.
    private void Begin()
    {
        if (!HasTarget || kind == Kind.ValueVector3) return;
        Transform t = target.transform;
        switch (kind)
        {
            case Kind.Move:
            case Kind.MoveToTransform:
                from = t.position;
                break;
            case Kind.MoveLocalY:
                from = new Vector3(t.localPosition.y, 0f, 0f);
                break;
            case Kind.RotateLocal:
                from = t.localRotation.eulerAngles;
                to = new Vector3(ClosestRot(from.x, to.x), ClosestRot(from.y, to.y), ClosestRot(from.z, to.z));
                break;
            case Kind.RotateX:
                keptEuler = t.rotation.eulerAngles;
                from = new Vector3(keptEuler.x, 0f, 0f);
                to = new Vector3(ClosestRot(from.x, to.x), 0f, 0f);
                break;
            case Kind.RotateZ:
                keptEuler = t.rotation.eulerAngles;
                from = new Vector3(0f, 0f, keptEuler.z);
                to = new Vector3(0f, 0f, ClosestRot(from.z, to.z));
                break;
            case Kind.Scale:
                from = t.localScale;
                break;
        }
    }

    private void Apply(float e)
    {
        if (kind == Kind.MoveToTransform && toTransform != null) to = toTransform.position;
        Vector3 v = from + (to - from) * e; // unclamped: easeOutBack overshoots
        Transform t = HasTarget ? target.transform : null;
        float single = e; // the eased ratio, or the tweened value for one-number tweens
        switch (kind)
        {
            case Kind.Move:
            case Kind.MoveToTransform:
                t.position = v;
                break;
            case Kind.MoveLocalY:
                single = v.x;
                Vector3 lp = t.localPosition;
                lp.y = v.x;
                t.localPosition = lp;
                break;
            case Kind.RotateLocal:
                t.localRotation = Quaternion.Euler(v);
                break;
            case Kind.RotateX:
                t.rotation = Quaternion.Euler(v.x, keptEuler.y, keptEuler.z);
                single = v.x;
                break;
            case Kind.RotateZ:
                t.rotation = Quaternion.Euler(keptEuler.x, keptEuler.y, v.z);
                single = v.z;
                break;
            case Kind.Scale:
                t.localScale = v;
                break;
            case Kind.ValueFloat:
                single = v.x;
                break;
        }
        if (onUpdateFloat != null) onUpdateFloat(single);
        if (onUpdateVector3 != null) onUpdateVector3(v);
    }

    // The target angle moved by whole turns to lie within 180 degrees of the start (LeanTween's closestRot).
    private static float ClosestRot(float from, float to)
    {
        float d = to - from;
        d %= 360f;
        if (d > 180f) d -= 360f;
        else if (d < -180f) d += 360f;
        return from + d;
    }

    private static float Linear(float t) { return t; }
    private static float EaseInQuad(float t) { return t * t; }
    private static float EaseOutQuad(float t) { return t * (2f - t); }
    private static float EaseInOutQuad(float t) { return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t; }

    private static float EaseOutBack(float t)
    {
        const float s = 1.70158f;
        t -= 1f;
        return t * t * ((s + 1f) * t + s) + 1f;
    }
}
