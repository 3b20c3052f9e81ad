/*
 * Teleports the caster to the aimed point read from castData[1], turning toward it first so facing
 * follows the jump direction.
 */
using UnityEngine;
using System.Collections;

public class Blink : AimedSkill {

	public override IEnumerator Action(Hero caster, object[] castData, double timestamp) {
		Vector3 castPos = (Vector3)castData[1];
 
		caster.transform.FacePosition(castPos);
		caster.transform.position = castPos;
		caster.characterAnimator.SetTrigger("Blink");

		yield return null;
	}
}
