/*
 * Drives an NPC through a chain of randomly chosen actions: short walks, looking around or idling.
 * Each action is a coroutine that plays an Animator state, waits, then calls PlayAnimation to pick
 * the next one. Movement goes through the inherited moveWorldFunc with linear interpolation.
 * SetCoord stops every action coroutine and any running move before placing the NPC on a new grid
 * coordinate.
 */
using UnityEngine;
using System.Collections;

public class Npc : TransformBehaviour {

	public enum ENpcAction { LookAround, Move, Idle }
	[SerializeField]
	ENpcAction action;

	[SerializeField]
	Vector2 coord;
	public Vector2 Coord { get { return coord; } }
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetCoord(int col, int row) {
		// Stopping by string only stops coroutines started by string. That is how these are
		// started, and the delegate names match the methods exactly.
		StopCoroutine(new System.Func<object, IEnumerator>(StartMoveAnimation).Method.Name);
		StopCoroutine(new System.Func<IEnumerator>(StartLookAroundAnimation).Method.Name);
		StopCoroutine(new System.Func<IEnumerator>(StartIdleAnimation).Method.Name);
		StopCoroutine(new System.Func<object, IEnumerator>(StartNpcOutsideMoveAnimation).Method.Name);
		StopCoroutine(moveWorldFunc.Method.Name);
		coord = new Vector2 (col, row ) ;
	}
		
	//normal Action 
	public void PlayAnimation() {
		// The int overload excludes the upper bound, so 0 to 2 picks each of the three enum
		// values.
		action = (ENpcAction)UnityEngine.Random.Range(0,3);
			
		// The walk target is offset up to 0.15 units on x and z, and height is kept.
		float wanderRange = 0.15f;
		if(action == ENpcAction.Move) {
				float x = UnityEngine.Random.Range(-wanderRange, wanderRange);
				float z = UnityEngine.Random.Range(-wanderRange, wanderRange);
				Vector3 randomPos = this.gameObject.transform.position+new Vector3(x, 0, z);
				StartCoroutine(new System.Func<object, IEnumerator>(StartNpcOutsideMoveAnimation).Method.Name, randomPos);
		}else if (action == ENpcAction.LookAround) {
			StartCoroutine(new System.Func<IEnumerator>(StartLookAroundAnimation).Method.Name);
		}else if (action == ENpcAction.Idle) {
			StartCoroutine(new System.Func<IEnumerator>(StartIdleAnimation).Method.Name);	
		}
	}
	//outside Action
	public Animator animator;
	IEnumerator StartNpcOutsideMoveAnimation(object obj) {
		Vector3 targetPosition = (Vector3)obj;
		if (animator != null) {
			animator.Play("Walk");
		}
		float secondsPerUnit = 3.0f;
        float distance = Vector3.Distance(targetPosition, this.gameObject.transform.position);
		
		Vector3 delta = targetPosition - this.gameObject.transform.position;
		this.gameObject.transform.forward = delta.normalized;
		
		// Duration grows with distance at 3 seconds per unit; 0.1 units takes 0.3 s.
		float time = secondsPerUnit * distance;
		TransformData<Vector3> transformData = TransformData<Vector3>.Init(gameObject.transform.position, targetPosition, time, TransformMethod.Linear);
		PlayAnimation<Vector3>(moveWorldFunc, transformData);
		// Waits the full move duration before choosing again, so moves in this chain do not
		// overlap.
		yield return new WaitForSeconds(time);
		
		PlayAnimation();
		yield return null;
	}
	//in Lobby Action
	IEnumerator StartMoveAnimation(object obj) {
		Vector2 targetRoadPointCoord = (Vector2)obj;
		if (animator != null) {
			animator.Play("Walk");
		}
		GameObject targetRoadPoint = NpcManager.Instance.GetRoadPointObject(targetRoadPointCoord);
		// A missing road point logs an error and ends the chain without choosing another action.
		if(targetRoadPoint == null){
			Debug.LogError("targetRoadPoint is null coord -> "+targetRoadPointCoord);
			yield break;
		}
		float secondsPerUnit = 3.0f;
		// Duration uses grid-coordinate distance, not world distance; one cell step of length 1
		// takes 3 seconds.
		float distance = Vector2.Distance(targetRoadPointCoord, this.coord);
		
		Vector3 delta = targetRoadPoint.transform.position - this.transform.position;
		this.gameObject.transform.forward = delta.normalized;
		
		float time = secondsPerUnit * distance;
		TransformData<Vector3> transformData = TransformData<Vector3>.Init(gameObject.transform.position, targetRoadPoint.transform.position, time, TransformMethod.Linear);
		PlayAnimation<Vector3>(moveWorldFunc, transformData);
		yield return new WaitForSeconds(time);
		
		// The coordinate is committed only after the wait, so stopping the coroutine earlier keeps
		// the old one.
		coord = targetRoadPointCoord;
		
		PlayAnimation();
		yield return null;
	}

	IEnumerator StartLookAroundAnimation() {
		if (animator != null) {
            animator.Play("LookAround");
		}

		// Look-around lasts 5 seconds and idle 1 second before the next random action.
		float time = 5f;
		yield return new WaitForSeconds(time);

		PlayAnimation();
		yield return null;
	}

	IEnumerator StartIdleAnimation() {
        if (animator != null) {
            animator.Play("Idle");
        }

		float time = 1f;
		yield return new WaitForSeconds(time);

		PlayAnimation();
		yield return null;
	}
}
