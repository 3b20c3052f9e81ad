using UnityEngine;

public class FXBehaviour : StateMachineBehaviour {
	public GameObject fxObject;
	public float startTime;
	public Vector3 posOffset;
	public Vector3 rotationOffset;
	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		animator.GetComponent<Hero> ().StartCoroutine (startTime.DoAfterSeconds (() => {
			// Position and rotation are read when the delay ends, with both offsets in the hero's
			// local frame.
			Instantiate(fxObject,animator.transform.position + animator.transform.rotation * posOffset,Quaternion.Euler(animator.transform.eulerAngles + rotationOffset));

		}));


	}
}
