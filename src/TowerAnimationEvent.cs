/*
 * Relays the FireAnimationEffect animation event to the one listener set through
 * SetAnimationEventListener. With no listener the event is ignored, and the hammer and axe events
 * do nothing.
 */
using UnityEngine;

public class TowerAnimationEvent : MonoBehaviour
{
    public ITowerAnimationEvent eventListener;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetAnimationEventListener(ITowerAnimationEvent listener)
    {
        eventListener = listener;
    }

    public void FireAnimationEffect()
    {
        if (eventListener != null)
        {
            eventListener.FireAnimationEffect();
        }
    }

    public void OnHammerEventTriggered()
    {
    }

    public void OnAxeEffectTriggered()
    {
    }
} 
