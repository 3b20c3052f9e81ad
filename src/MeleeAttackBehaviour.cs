using UnityEngine;

public class MeleeAttackBehaviour : StateMachineBehaviour {
	public float attackTime;
	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// A zero attackTime falls back to the state's length.
		if (attackTime == 0.0f) {
			attackTime = stateInfo.length;
		}  	
		animator.GetComponent<Hero> ().StartAttack (attackTime);

	}

	// OnStateExit is called before OnStateExit is called on any state inside this state machine
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Each entry's StartAttack is paired with this EndAttack.
		animator.GetComponent<Hero>().EndAttack();
	}

}
