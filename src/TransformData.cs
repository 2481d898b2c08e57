/*
 * Builds the tween descriptions that TransformBehaviour plays. The generic class carries start,
 * end, duration and curve, and the static class maps a TransformMethod to one of three curves.
 * Those curves are static readonly instances shared by every TransformData built from a method, so
 * changing one curve's keys changes every tween that uses it.
 */
using UnityEngine;

public enum TransformMethod
{
    Linear,
    EaseIn,
    EaseOut,
}

/// <summary>
/// A tween from start to end over time seconds, its progress shaped by curve.
/// </summary>
public class TransformData<T>
{
    public T start;
    public T end;
    public float time;
    public AnimationCurve curve;

    public TransformData(T start, T end, float time, AnimationCurve curve)
    {
        this.start = start;
        this.end = end;
        this.time = time;
        this.curve = curve;
    }

    /// <summary>
    /// Resolves the method to its shared curve, then chains to the curve constructor.
    /// </summary>
    public TransformData(T start, T end, float time, TransformMethod method)
        : this(start, end, time, TransformData.GetCurve(method))
    {
    }

    public static TransformData<T> Init(T start, T end, float time, TransformMethod method)
    {
        return new TransformData<T>(start, end, time, method);
    }
}

/// <summary>
/// The curve of each TransformMethod: straight, slow start, slow end.
/// </summary>
public static class TransformData
{
    /// <summary>
    /// Each Keyframe is (time, value, inTangent, outTangent). With slopes 1 and 1 the curve works
    /// out to t. Slopes 0 then 2 give t², which is 0.25 at t 0.5. Slopes 2 then 0 give 2t − t²,
    /// which is 0.75 at t 0.5.
    /// </summary>
    public static readonly AnimationCurve linearCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
    public static readonly AnimationCurve easeInCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 2f));
    public static readonly AnimationCurve easeOutCurve = new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f));

    public static AnimationCurve GetCurve(TransformMethod method)
    {
        switch (method)
        {
            case TransformMethod.EaseIn:
                return easeInCurve;
            case TransformMethod.EaseOut:
                return easeOutCurve;
            // Linear, and any value outside the enum, fall through to the straight curve.
            default:
                return linearCurve;
        }
    }
}
