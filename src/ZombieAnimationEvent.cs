/*
 * Fans animation events out to a list of listeners, which the add and remove methods keep free of
 * duplicates. AddAnimationEffect and AddAnimationEffectAtParent both call each listener's
 * AddAnimationEffect. DeadAnimationEnded and Attack forward the same way, and PlaySound does
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZombieAnimationEvent : MonoBehaviour
{
	public GameObject effectPrefab;
	public List<IZombieAnimationEvent> eventListenerList = new List<IZombieAnimationEvent>();

	void Start()
	{

	}

	void Update()
	{

	}

	public void AddAnimationEventListener(IZombieAnimationEvent listener)
	{
		if (!eventListenerList.Contains(listener))
		{
			eventListenerList.Add(listener);
		}
	}

	public void RemoveAnimationEventListener(IZombieAnimationEvent listener)
	{
		if (eventListenerList.Contains(listener))
		{
			eventListenerList.Remove(listener);
		}
	}

	/// <summary>
	/// A listener must not add itself to or remove itself from this list during the call, since
	/// foreach over a List throws if the list changes.
	/// </summary>
	public void AddAnimationEffect()
	{
		foreach(IZombieAnimationEvent listener in eventListenerList)
		{
			listener.AddAnimationEffect();
		}
	}

	public void AddAnimationEffectAtParent()
	{
		foreach (IZombieAnimationEvent listener in eventListenerList)
		{
			listener.AddAnimationEffect();
		}
	}
	
	public void DeadAnimationEnded()
	{
		foreach (IZombieAnimationEvent listener in eventListenerList)
		{
			listener.DeadAnimationEnded();
		}
	}

	public void Attack()
	{
		foreach (IZombieAnimationEvent listener in eventListenerList)
		{
			listener.Attack();
		}
	}

	public void PlaySound()
	{
	}
} 
