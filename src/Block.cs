using UnityEngine;

/// <summary>
/// A tower on the board; a negative Value is a zombie tower. The fire clip of its model comes back
/// through TowerAnimationEvent.
/// </summary>
public class Block : MonoBehaviour, ITowerAnimationEvent
{
    public int Value;

    void Awake()
    {
        TowerAnimationEvent animationEvent = GetComponentInChildren<TowerAnimationEvent>();
        if (animationEvent != null)
        {
            animationEvent.SetAnimationEventListener(this);
        }
    }

    public void FireAnimationEffect()
    {
        SceneSingleton<EffectManager>.Instance.FireLightShortEffect(transform.position);
    }
}
