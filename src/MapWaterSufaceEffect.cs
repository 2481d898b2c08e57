/*
 * Runs two endless coroutines through the TransformBehaviour fetched in Awake: one drifts the
 * water toward random local offsets of length 20, the other pulses its scale slightly. OnEnable
 * stops earlier coroutines first, so re-enabling does not stack duplicate loops.
 */
using UnityEngine;
using System;
using System.Collections;

public class MapWaterSufaceEffect : MonoBehaviour {
	public AnimationCurve curve;
	TransformBehaviour tb;

	void Awake() {
		if (tb == null) {
			tb = TransformBehaviour.GetTransformBehaviour(gameObject);
		}
	}

	void OnEnable() {
		StopAllCoroutines();
		
		StartCoroutine(WaterMoveCoroutine());
		StartCoroutine(WaterScaleCoroutine());
	}
	
	IEnumerator WaterMoveCoroutine() {
		while(true) {
			float time = UnityEngine.Random.Range(2f, 4f);
			Vector3 startPos = Vector3.zero;
			Vector3 targetPos = Vector3.zero;
			targetPos.x = UnityEngine.Random.Range(-100, 100);
			targetPos.y = UnityEngine.Random.Range(-100, 100);
			// Normalizing turns the random ints into a direction; if both are 0, the vector stays
			// zero.
			targetPos.Normalize();
			targetPos *= 20;
			tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(startPos, targetPos, time, curve));
			yield return new WaitForSeconds(time);
		}
	}
	
	IEnumerator WaterScaleCoroutine() {
		while(true) {
			float time = UnityEngine.Random.Range(4f, 6f);
			tb.PlayAnimation(tb.scaleFunc, new TransformData<float>(1.2f, UnityEngine.Random.Range(1.2225f, 1.225f), time, curve));
			yield return new WaitForSeconds(time);
		}
	}
}
