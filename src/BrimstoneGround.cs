/*
 * Leaves a burning patch at the aimed point: a ground projector marks it at once, tinted red for
 * non-friendly casters, and after impactTime the effect appears and the area ticks damage and slow
 * until duration has passed, then the effect is destroyed and the projector hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BrimstoneGround : AimedSkill {
	[SerializeField]
	private GameObject fxObject;
	public float duration = 4.0f;
	public float damageInterval = 1.0f;
	public float damageRadius = 3.0f;
	public float impactTime = 0.73f;
	public float slowAmount = 0.5f;
	public float slowDuration = 3.0f;
	[SerializeField]
	private Vector3 fxOffset = Vector3.zero;
	[SerializeField]
	private Vector3 fxRotation = Vector3.zero;

	public override IEnumerator Action(Hero caster, object[] castData, double timestamp) {
		Vector3 castPos = (Vector3) castData[1];
		
		Projector skillGraph = TelegraphManager.Instance.CreateProjector(telegraphImage, caster.photonView.owner.IsFriendly() ? telegraphColor : Color.red, new Vector2(aimRadius, aimRadius), castPos);
		caster.characterAnimator.SetTrigger("Brimstone");

		yield return new WaitForSeconds(impactTime);

		GameObject fx = (GameObject) Instantiate(fxObject, castPos + fxOffset, Quaternion.Euler(fxRotation));

		float tTime = 0.0f;
		float lastTick = Time.time;

		// tTime adds real elapsed time per pass and the first pass adds about zero, so duration 4
		// and damageInterval 1 give ticks at roughly 0, 1, 2, 3 and 4 seconds, five in all.
		while(tTime < duration){
			tTime += Time.time - lastTick;
			lastTick = Time.time;

			List<Character> hitCharacters;
			if(caster.HitCharacters(castPos, damageRadius, caster.PlayerTeam(), out hitCharacters, -1.1f)){
				// This runs on every client; only the caster's own client sends the hits.
				if (caster.photonView.isMine)
					hitCharacters.RequestHitsRPC(data.skillDamage, PhotonNetwork.time, caster.photonView.owner.ID);

				// Unlike the damage request, the slow coroutine is started locally on each hit
				// character, so a target standing in the patch gets a new slow each tick.
				for(int i = 0; i < hitCharacters.Count; i++){
					hitCharacters[i].StartCoroutine(new SlowSpeed(slowAmount, slowDuration, slowDuration / 2.0f).Effect(hitCharacters[i], caster));
				}
			}

			yield return new WaitForSeconds(damageInterval);
		}

		Destroy(fx);
		skillGraph.gameObject.SetActive(false);
	}
}
