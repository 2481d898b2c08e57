using UnityEngine;

/// <summary>
/// Runs a single action once this animator state's clip has played through at least once.
/// </summary>
public class ExploderDeathAnimation : StateMachineBehaviour 
{
	private ExploderZombie zombie;
	private bool isAction;
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		base.OnStateEnter(animator, stateInfo, layerIndex);

		// Looked up again on each entry because the behaviour can be shared; the flag resets so
		// each entry acts once.
		zombie = animator.GetComponentInParent<ExploderZombie>();
		isAction = false;
	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		base.OnStateUpdate(animator, stateInfo, layerIndex);

		// normalizedTime reaches 1.0 at the end of the first loop, and isAction keeps later frames
		// from repeating the call.
		if (stateInfo.normalizedTime >= 1.0f && zombie != null && !isAction) 
		{
			if (zombie.IS_DEATH)
			{
				zombie.Die();
			}
			else
			{
				zombie.CheckTowerInRadius();
			}
			isAction = true;
		}
	}
}
