using UnityEngine;

public class BasicAttackBehavior : StateMachineBehaviour {
	bool attacked ;

	public float attackTime = 0.0f;
	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	Hero mHero;
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		mHero = animator.GetComponent<Hero> ();
		attacked = false;
		GetTarget (mHero);

	}

	void GetTarget(Hero c){
		Character outTarget;
		if (c.TargetNearEnemy(out outTarget, c.data.attackRange)) {
			c.TargetedHero = outTarget;		
		} 
	}

	// OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (mHero == null) {
			return;
		} 
		// Only non-AI heroes are turned toward their target every frame.
		if (mHero.TargetedHero && !mHero.IsCharacterAI ()) {
			animator.transform.FacePosition (mHero.TargetedHero.transform.position);
		}
		// normalizedTime is the fraction of the clip played, so attackTime 0.5 fires halfway;
		// attacked keeps it to once per state entry.
		if (stateInfo.normalizedTime >= attackTime && !attacked) {
			animator.GetComponent<Hero> ().StartAttack (0.0f);
			attacked = true;
			mHero.TargetedHero = null;
		} 
	}

	// OnStateExit is called before OnStateExit is called on any state inside this state machine
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}

}
