/*
 * Grows a ground blood effect from unit scale to the given radius over 0.3 seconds, but death
 * effects stay at unit scale.
 */
using UnityEngine;
using System.Collections;
using System;

public class GroundBloodExploder : MonoBehaviour{
	Vector3 goalScale;
	bool onScaleRoutine;
	public void SetDataNStart(float radius, bool isDeath){
		goalScale = Vector3.one * radius;

		onScaleRoutine = !isDeath;
		this.transform.localScale = Vector3.one;
		if(onScaleRoutine){
			StartCoroutine(new Func<IEnumerator>(ExploderGroundBloodEffectRoutine).Method.Name);
		}
	}

	IEnumerator ExploderGroundBloodEffectRoutine(){
		float timeStack = 0;
		float routineTime = 0.3f;
		Vector3 startScale = transform.localScale;
		while(timeStack < routineTime){
			timeStack += Time.deltaTime;
			// The ratio can pass 1 on the last frame, but Lerp clamps it, so the scale ends
			// exactly at goalScale.
			this.gameObject.transform.localScale = Vector3.Lerp(startScale, goalScale, timeStack/routineTime);
			yield return null;
		}
	}
}
