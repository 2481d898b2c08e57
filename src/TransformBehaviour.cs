/*
 * Runs transform tweens as coroutines. Each *Func property exposes a coroutine method as a
 * delegate, and PlayAnimation starts it by that method's name, so StopCoroutine with the same name
 * can end it, as Zombie.OnKill does. Each coroutine pairs Tween with a lerp and a setter on the
 * transform.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays tweens of its transform as coroutines started by method name, so a caller can stop one by the
/// same name. Tweens advance by deltaTime times TimeScale and end where their curve ends.
/// </summary>
public class TransformBehaviour : MonoBehaviour
{
    public float TimeScale = 1f;

    /// <summary>
    /// PlayAnimation uses only the delegate's method name and looks it up on this component, so it
    /// needs one of these four properties, not an arbitrary lambda.
    /// </summary>
    public Func<TransformData<Vector3>, IEnumerator> moveWorldFunc { get { return MoveWorldCoroutine; } }
    public Func<TransformData<Vector3>, IEnumerator> moveLocalFunc { get { return MoveLocalCoroutine; } }
    public Func<TransformData<float>, IEnumerator> scaleFunc { get { return ScaleCoroutine; } }
    public Func<TransformData<Vector3>, IEnumerator> lookForwardFunc { get { return LookForwardCoroutine; } }

    public static TransformBehaviour GetTransformBehaviour(GameObject go)
    {
        TransformBehaviour tb = go.GetComponent<TransformBehaviour>();
        // Reuses an existing component, so each object ends up with at most one from this call.
        return tb != null ? tb : go.AddComponent<TransformBehaviour>();
    }

    public void PlayAnimation<T>(Func<TransformData<T>, IEnumerator> func, TransformData<T> data)
    {
        StartCoroutine(func.Method.Name, data);
    }

    IEnumerator MoveWorldCoroutine(TransformData<Vector3> data)
    {
        return Tween(data, Vector3.Lerp, v => transform.position = v);
    }

    IEnumerator MoveLocalCoroutine(TransformData<Vector3> data)
    {
        return Tween(data, Vector3.Lerp, v => transform.localPosition = v);
    }

    IEnumerator ScaleCoroutine(TransformData<float> data)
    {
        return Tween(data, Mathf.Lerp, s => transform.localScale = Vector3.one * s);
    }

    IEnumerator LookForwardCoroutine(TransformData<Vector3> data)
    {
        return Tween(data, Vector3.Lerp, v => transform.forward = v);
    }

    IEnumerator Tween<T>(TransformData<T> data, Func<T, T, float, T> lerp, Action<T> apply)
    {
        float timeStack = 0f;
        while (true)
        {
            // The clock is scaled per frame. With time 2, TimeScale 0.5 and a 0.1 s frame, the
            // tween takes 40 frames; a TimeScale of 0 freezes it.
            timeStack += Time.deltaTime * TimeScale;
            // The last frame snaps to the curve's end value rather than overshooting. A time of 0
            // or less ends on the first frame, before the division below is reached.
            if (timeStack >= data.time)
            {
                apply(lerp(data.start, data.end, data.curve.Evaluate(1f)));
                yield break;
            }
            // With time 1 and timeStack 0.25 on the linear curve, the value sits a quarter of the
            // way from start to end.
            apply(lerp(data.start, data.end, data.curve.Evaluate(timeStack / data.time)));
            yield return null;
        }
    }
}
