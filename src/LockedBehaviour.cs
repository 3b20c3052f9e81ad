using UnityEngine;

public class LockedBehaviour : StateMachineBehaviour {
	public bool locked;
	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		
		// Only the local player's rotation lock is set; nothing restores it on exit.
		if (animator.GetBool("LocalPlayer")) {
			animator.GetComponent<HeroController>().lockRotation = locked;		
		}

	}
}
