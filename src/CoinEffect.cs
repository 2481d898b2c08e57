using UnityEngine;

/// <summary>
/// A coin that rises from where it was spawned.
/// </summary>
public class CoinEffect : MonoBehaviour
{
    public float riseHeight = 1f;
    public float riseTime = 0.5f;

    public void PlayEffect()
    {
        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(gameObject);
        Vector3 start = transform.position;
        tb.PlayAnimation(tb.moveWorldFunc, TransformData<Vector3>.Init(start, start + Vector3.up * riseHeight, riseTime, TransformMethod.EaseOut));
    }
}
