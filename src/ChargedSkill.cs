/*
 * Base behaviour for skills that charge while a button is held and fire when it is released.
 * RegisterUI's press broadcasts ChargeSkill to start ChargeAbility, whose loop fills the UI meter
 * and telegraph each frame; the release clears the animator's charge flag, and the owner then
 * broadcasts CastChargedSkill with the skill id and the charge reached.
 */
using UnityEngine;
using System.Collections;

public abstract class ChargedSkill : SkillComponent {
	public float initialCharge;
	public float chargeTime;
	public TelegraphFillType chargeFill;
	public SoundAsset chargingSfx;
	public Texture telegraphImage;
	public Color telegraphColor;
	public float MinimumCharge;
	public Vector2 chargeArea = Vector2.one;
	public Vector3 areaOffset = Vector3.zero;
	public bool SkillShot = true;
	public string ChargeParameter = "Charging";
	public float AutoRelease = 1.1f;

	public virtual IEnumerator ChargeAbility(Hero source){
		source.characterAnimator.SetBool(ChargeParameter, true);

		float chargeAmount = initialCharge;

		source.tGraph.InitializeTelegraph(telegraphImage, telegraphColor, chargeArea, areaOffset, chargeFill, source.photonView.owner.IsFriendly());
		
		// The OR keeps charging after an early release until MinimumCharge is met; with chargeTime
		// 2, charge rises by about 0.5 per second and stops at 1.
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

			// Dying ends the charge early, and the owner still casts with whatever charge was
			// reached.
			if(source.CurrentHealth <= 0){
				source.characterAnimator.SetBool(ChargeParameter, false);
				break;
			}

			yield return null;
		}

		if(source.photonView.isMine){
			source.photonView.RPC("CastChargedSkill", PhotonTargets.All, ExtensionMethods.FormatData(data.id, chargeAmount));
		}
	}

	public override IEnumerator CancelSkill(Hero caster){
		caster.characterAnimator.SetBool(ChargeParameter, false);

		if(caster.photonView.isMine){
			// Simulating a button release on the owner's client runs the Up handler, so cooldown
			// starts the same way as a normal release.
			UIManager.Instance.GetSkillButton(data.id).OnPointerUp();
		}

		yield return null;
	}
	
	public override void RegisterUI(UIAbilityButton btn){
		btn.btnCooldown = data.cooldownPeriod;
		btn.icon.sprite = data.skillIcon;
		
		btn.RegisterButton(delegate{
			if(!Hero.LocalHero.characterAnimator.GetBool("Casting") && !Hero.LocalHero.characterAnimator.GetBool("Dead")){
				Hero.LocalHero.photonView.RPC("ChargeSkill", PhotonTargets.All, data.id);
				
				btn.activated = true;
			}
		}, UIAbilityButton.ButtonEvent.Down);

		btn.RegisterButton(delegate{
			if(btn.activated){
				btn.StartCoroutine(btn.OnCooldown());
				
				Hero.LocalHero.characterAnimator.SetBool(ChargeParameter, false);
			}
		}, UIAbilityButton.ButtonEvent.Up);
	}
}
