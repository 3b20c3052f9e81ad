/*
 * Charges like ChargedSkill but also lets the owner turn the caster toward the joystick each
 * frame, and puts the ability button into joystick mode with this skill's deadZone. The release
 * resets the button to its start position, starts the cooldown and clears the charge flag, which
 * ends the loop once MinimumCharge is also reached; the owner then sends the cast with the charge
 * amount.
 */
using UnityEngine;
using System.Collections;

public abstract class ChargedSkillshot : ChargedSkill {
	public LayerMask aimMask;
	public float aimRadius = 3.0f;
	public float telegraphDuration = 3.0f;
	public float deadZone = 0.1f;

	public float defaultAimOffset = 2.65f;

	public override IEnumerator ChargeAbility(Hero source) {
		source.characterAnimator.SetBool(ChargeParameter, true);

		float chargeAmount = initialCharge;

		source.tGraph.InitializeTelegraph(telegraphImage, telegraphColor, chargeArea, areaOffset, chargeFill, source.photonView.owner.IsFriendly());

		// This loop has no death check, so it ends only through the charge flag and the minimum
		// charge.
		while(source.characterAnimator.GetBool(ChargeParameter) || chargeAmount < MinimumCharge){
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
		
		if(source.photonView.isMine){
			source.photonView.RPC("CastChargedSkill", PhotonTargets.All, ExtensionMethods.FormatData(data.id, chargeAmount));
		}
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
				
				Hero.LocalHero.characterAnimator.SetBool(ChargeParameter, false);
			}
		}, UIAbilityButton.ButtonEvent.Up);
	}
}
