/*
 * Runs a held bow shot in phases that share this component's fields. ChargeAbility fills the
 * charge meter until MinimumCharge is reached while the owner turns the caster with the joystick,
 * then hands off to ArrowFly, which keeps the arrow pinned at the launch point until the charge
 * flag clears. Releasing the button broadcasts CastSkill, whose Action clears that flag, and the
 * arrow then flies forward until it hits someone or arrowLifetime runs out. A delayed loop sound
 * started during charging is stopped once the arrow leaves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChargedShot : ChargedSkillshot {

	public GameObject chargeFX;

	public GameObject shotFX;
	public GameObject impactFX;

	public float launchtime = 0.35f;
	public Vector3 launchOffset = Vector3.zero;
	public float arrowLifetime = 3.0f;
	public float arrowSpeed = 15.0f;
	public float stunDuration = 2.0f;

	private Transform effectSource;
	private AudioSourceController effectSoundSource;
	
	private IEnumerator chargeSoundCoroutine;

	public override IEnumerator Action(Hero caster, object[] castData, double timestamp) {
		caster.characterAnimator.SetBool(ChargeParameter, false);
		yield return null;
	}

	private IEnumerator ArrowFly(Hero caster){
		// alive goes false on the first hit, so the arrow damages at most one batch of characters.
		bool alive = true;
		GameObject arrow = (GameObject) Instantiate(shotFX, caster.transform.position + caster.transform.rotation * launchOffset, caster.transform.rotation);

		while(caster.characterAnimator.GetBool(ChargeParameter)){
			if(caster.photonView.isMine){
				caster.transform.LookAtAxis(UIAbilityButton.joystickAxis, maxRotationSpeed: 50.0f);
			}

			arrow.transform.position = caster.transform.position + caster.transform.rotation * launchOffset;
			arrow.transform.rotation = caster.transform.rotation;

			// A dead caster ends the hold at once and the arrow is fired as if released.
			if(caster.CurrentHealth <= 0){
				caster.characterAnimator.SetBool(ChargeParameter, false);
				break;
			}

			yield return null;
		}

		if(effectSoundSource){
			effectSoundSource.Stop();
		}
		
		if(chargeSoundCoroutine != null){
			caster.StopCoroutine(chargeSoundCoroutine);
		}

		SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.HuntressArcherShotSkill, caster.transform.position, caster.transform, false);
		
		float tTime = 0.0f;

		while(tTime < arrowLifetime && alive){
			// At arrowSpeed 15 and arrowLifetime 3 the arrow travels about 45 units before
			// expiring.
			tTime += Time.deltaTime;
			arrow.transform.Translate(Vector3.forward * arrowSpeed * Time.deltaTime);

			List<Character> hitCharacters;
			if(caster.HitCharacters(arrow.transform.position, 1.0f, caster.PlayerTeam(), out hitCharacters, -1.1f)){
				alive = false;

				// Only the owning client requests damage and stun, while every client still stops
				// and destroys its own copy of the arrow on contact.
				if(caster.photonView.isMine){
					hitCharacters.RequestHitsRPC(data.skillDamage, PhotonNetwork.time, caster.photonView.ownerId);
					for(int i = 0; i < hitCharacters.Count; i++){
						hitCharacters[i].RequestApplyStatus("Stunned", data.effect.debuffStun);
					}
				}
			}

			yield return null;
		}

		// The impact effect plays even when the arrow simply timed out.
		DestroyArrow(arrow);
		caster.tGraph.DeinitializeTelegraph();
		caster.uiPlayerChargeFillImage.fillAmount = 0.0f;
	}

	private void DestroyArrow(GameObject arrow){
		Instantiate(impactFX, arrow.transform.position, Quaternion.identity);
		Destroy(arrow);
	}

	public override IEnumerator ChargeAbility(Hero source){
		Instantiate(chargeFX, source.transform.position + source.transform.rotation * launchOffset, Quaternion.identity);

		source.characterAnimator.SetBool(ChargeParameter, true);

		float chargeAmount = initialCharge;

		source.tGraph.InitializeTelegraph(telegraphImage, telegraphColor, chargeArea, areaOffset, chargeFill, source.photonView.owner.IsFriendly());

		effectSource = source.transform;
		SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.HuntressChargeStart, source.transform.position, source.transform, false);

		// The enumerator is kept in a field so ArrowFly can stop it if the arrow is released
		// before the loop sound has begun.
		chargeSoundCoroutine = PlayLoopSoundAfterSeconds();
		source.StartCoroutine(chargeSoundCoroutine);

		// Unlike the base class, this loop ignores the button and ends as soon as the charge
		// reaches MinimumCharge; with chargeTime 2 and initialCharge 0, a MinimumCharge of 0.5
		// takes about one second.
		while(chargeAmount < MinimumCharge){
			if(chargeAmount < 1.0f){
				chargeAmount += Time.smoothDeltaTime / chargeTime;
			}else if(chargeAmount >= 1.0f){
				chargeAmount = 1.0f;
			}

			source.uiPlayerChargeFillImage.fillAmount = chargeAmount;

			if(source.tGraph.DoFill != null){
				source.tGraph.DoFill(chargeAmount);
			}
			
			if(source.photonView.isMine){
				source.transform.LookAtAxis(UIAbilityButton.joystickAxis, maxRotationSpeed: 50.0f);
			}

			yield return null;
		}

		source.StartCoroutine(ArrowFly(source));
	}
	
	public override void RegisterUI(UIAbilityButton btn){
		btn.btnCooldown = data.cooldownPeriod;
		btn.icon.sprite = data.skillIcon;
		
		btn.RegisterButton(delegate{
			if(!Hero.LocalHero.characterAnimator.GetBool("Casting") && !Hero.LocalHero.characterAnimator.GetBool("Dead")){
				Hero.LocalHero.photonView.RPC("ChargeSkill", PhotonTargets.All, data.id);
				
				btn.activated = true;

				btn.joystickMode = true;
				btn.deadZone = deadZone;
			}
		}, UIAbilityButton.ButtonEvent.Down);
		
		btn.RegisterButton(delegate{
			if(btn.activated){
				btn.joystickMode = false;

				btn.transform.position = btn.startPos;
				btn.StartCoroutine(btn.OnCooldown());

				// Only the skill id is sent; the shot's direction comes from the caster's
				// rotation, not from aim data.
				Hero.LocalHero.photonView.RPC("CastSkill", PhotonTargets.All, ExtensionMethods.FormatData((object)data.id));
			}
		}, UIAbilityButton.ButtonEvent.Up);
	}

	private IEnumerator PlayLoopSoundAfterSeconds(){
		yield return new WaitForSeconds(1.745f);
		effectSoundSource = SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.SkillChargeLoop, effectSource.position, effectSource, loop:true);
	}
}
