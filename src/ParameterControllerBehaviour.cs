using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class AnimParameterSetting {
	public string ParameterName;
	public bool Status;
}
public class ParameterControllerBehaviour : StateMachineBehaviour {
	[SerializeField]
	public List<AnimParameterSetting> EnterParameters = new List<AnimParameterSetting>();
	
	[SerializeField]
	public List<AnimParameterSetting> ExitParameters = new List<AnimParameterSetting>();
	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Applied in list order, so a later entry for the same name wins; an empty list changes
		// nothing.
		for (int i = 0; i < EnterParameters.Count; i++) {
			animator.SetBool(EnterParameters[i].ParameterName, EnterParameters[i].Status);
		}
	}

	// OnStateExit is called before OnStateExit is called on any state inside this state machine
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		for (int i = 0; i < ExitParameters.Count; i++) {
			animator.SetBool(ExitParameters[i].ParameterName, ExitParameters[i].Status);
		}
	}
}
