/*
 * Plays a stun slam around the caster: after impactTime the effect spawns on every client at
 * fxOffset rotated by the caster's facing, and only the owning client asks each character
 * HitCharacters returns within impactRadius to apply the Stunned status.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Backlash : SkillComponent {

	public GameObject fx;
	public Vector3 fxOffset;
	public float impactRadius = 2.0f;
	public float stunDuration = 2.0f;
	public float impactTime = 0.5f;

	public override IEnumerator Action(Hero caster, object[] castData, double timestamp) {
		caster.characterAnimator.SetTrigger("Backlash");

		yield return new WaitForSeconds(impactTime);

		Instantiate(fx, caster.transform.position + caster.transform.rotation * fxOffset, Quaternion.identity);

		if(caster.photonView.isMine){
			List<Character> hitChars;
			if(caster.HitCharacters(caster.transform.position, impactRadius, caster.PlayerTeam(), out hitChars, 0.65f)){
				for(int i = 0; i < hitChars.Count; i++){
					hitChars[i].RequestApplyStatus("Stunned", data.effect.debuffStun);
				}
			}
		}

		yield return null;
	}
}
