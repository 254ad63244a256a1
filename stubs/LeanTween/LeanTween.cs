// Stand-in for the LeanTween library, written for this project: a small tween engine with only the
// members the game calls. Tweens interpolate over scaled time (Time.deltaTime), advanced each frame by
// a runner on a hidden GameObject kept across scene loads.
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    easeOutQuad,
    easeInOutQuad
}

public static class LeanTween
{
    private static LeanTweenRunner runner;
    private static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.Move, gameObject, time) { to = to });
    }

    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.MoveToTransform, gameObject, time) { toTransform = to, to = to != null ? to.position : gameObject.transform.position });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.MoveLocalY, gameObject, time) { to = new Vector3(to, 0f, 0f) });
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.RotateLocal, gameObject, time) { to = to });
    }

    public static LTDescr rotateX(GameObject gameObject, float to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.RotateX, gameObject, time) { to = new Vector3(to, 0f, 0f) });
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.RotateZ, gameObject, time) { to = new Vector3(0f, 0f, to) });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.Scale, gameObject, time) { to = to });
    }

    public static LTDescr value(float from, float to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.ValueFloat, null, time) { from = new Vector3(from, 0f, 0f), to = new Vector3(to, 0f, 0f) });
    }

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.ValueVector3, gameObject, time) { from = from, to = to });
    }

    private static LTDescr Add(LTDescr tween)
    {
        if (runner == null)
        {
            GameObject go = Host.Create("LeanTween (stand-in runner)");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }
        tweens.Add(tween);
        return tween;
    }

    // One step of every tween alive at the start of the step; tweens started by callbacks begin next step.
    internal static void Advance(float deltaTime)
    {
        LTDescr[] now = tweens.ToArray();
        foreach (LTDescr tween in now)
        {
            if (!tweens.Contains(tween)) continue;
            if (tween.Advance(deltaTime))
            {
                tweens.Remove(tween);
                tween.Complete();
            }
            else if (tween.dropped)
            {
                tweens.Remove(tween);
            }
        }
    }

    internal static void ResetForHost()
    {
        tweens.Clear();
        runner = null;
    }
}

// Advances the tweens by the frame's scaled time.
internal class LeanTweenRunner : MonoBehaviour
{
    void Update()
    {
        LeanTween.Advance(Time.deltaTime);
    }
}
