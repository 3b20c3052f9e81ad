/*
 * Drops ice blocks at the aimed point and freezes characters there; there is no ownership check,
 * so every client applies the freeze to its own animators.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CrystalTomb : AimedSkill {
	
	public GameObject iceBlock;
	
	public float freezeTime = 2.0f;
	
	public float impactTime = 1.0f;
	public float spawnTime = 0.25f;
	
	public override IEnumerator Action(Hero caster, object[] castData, double timestamp) {
		Vector3 castPos = (Vector3) castData[1];
		
		caster.characterAnimator.SetTrigger("CrystalTomb");
		caster.transform.FacePosition(castPos);
		yield return new WaitForSeconds(spawnTime);
		
		Instantiate(iceBlock, castPos, Quaternion.identity);
		
		// With impactTime 1 and spawnTime 0.25, the first block appears at 0.25 s and the second,
		// with the hit check, at 1 s.
		yield return new WaitForSeconds(impactTime - spawnTime);
		
		Instantiate(iceBlock, castPos, Quaternion.identity);
		
		
		List<Character> hitCharacters;
		if(caster.HitCharacters(castPos, aimRadius, caster.PlayerTeam(), out hitCharacters, -1.1f)){
			
			for(int i = 0; i < hitCharacters.Count; i++){
				// Characters already casting are skipped, left neither interrupted nor frozen.
				if(hitCharacters[i].characterAnimator.GetBool("Casting")){
					continue;
				}

				hitCharacters[i].Interrupt();

				hitCharacters[i].characterAnimator.SetBool("Stunned", true);
				hitCharacters[i].characterAnimator.speed = 0.0f;		// Simple stun implementation
			}
			
			
			yield return new WaitForSeconds(freezeTime);
			// After freezeTime every character from the hit list is released by resetting the
			// Stunned flag and animator speed.
			for(int i = 0; i < hitCharacters.Count; i++){
				hitCharacters[i].characterAnimator.SetBool("Stunned", false);
				hitCharacters[i].characterAnimator.speed = 1.0f;		// Simple stun implementation
			}
		}
		yield return null;
	}
}
