/*
 * Lets a hero hold an ability button to steer an aim circle inside a larger area, then casts the
 * skill at the chosen ground point. Pressing the button sends ChargeSkill; releasing it clears the
 * animator's charge flag, which ends the ChargeAbility loop, and the owner then broadcasts
 * CastChargedSkill with the skill id and a physics-resolved aim position.
 */
using UnityEngine;
using System.Collections;

public abstract class AimedSkill : ChargedSkill {
	public LayerMask aimMask;
	public float aimRadius = 3.0f;
	public float deadZone = 0.2f;
	public Vector2 defaultAimOffset = Vector2.zero;

	public override IEnumerator ChargeAbility(Hero source) {
		source.characterAnimator.SetBool(ChargeParameter, true);

		source.tGraph.InitializeTelegraph(telegraphImage, telegraphColor, chargeArea, areaOffset, TelegraphFillType.Scale, source.photonView.owner.IsFriendly());

		source.tGraph.MainTelegraph.orthographicSize = chargeArea.x;
		source.tGraph.SubTelegraph.orthographicSize = aimRadius;

		Transform teleTransform = source.tGraph.SubTelegraph.transform;

		while(source.characterAnimator.GetBool(ChargeParameter)){
			if(source.photonView.isMine){
				Vector3 finalInput = UIAbilityButton.joystickAxis.GetRelativeDirection(Camera.main.transform);
				// Scaling by chargeArea.x minus aimRadius keeps the offset within the outer area;
				// with chargeArea.x 8 and aimRadius 3, a unit-length input moves the circle 5
				// units.
				finalInput *= chargeArea.x - aimRadius;

				// The offset is mapped through the telegraph's own transform, so the new local
				// position depends only on this frame's input and does not pile up across frames.
				Vector3 newPos = teleTransform.InverseTransformPoint(teleTransform.position + finalInput);
				
				teleTransform.localPosition = newPos;
			}

			yield return null;
		}

		if(source.photonView.isMine){
			source.photonView.RPC("CastChargedSkill", PhotonTargets.All, ExtensionMethods.FormatData(data.id, ExtensionMethods.GetPhysicsPosition(source.transform, teleTransform.position, aimMask)));
		}

		source.tGraph.DeinitializeTelegraph();
	}
	
	public override void RegisterUI(UIAbilityButton btn){
		btn.btnCooldown = data.cooldownPeriod;
		btn.icon.sprite = data.skillIcon;

		btn.RegisterButton(delegate{
			if(!Hero.LocalHero.characterAnimator.GetBool("Casting") && !Hero.LocalHero.characterAnimator.GetBool("Dead")){
				// ChargeSkill goes to the local player only here, whereas ChargedSkill sends it to
				// all clients.
				Hero.LocalHero.photonView.RPC("ChargeSkill", PhotonNetwork.player, data.id);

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

				if(Hero.LocalHero.characterAnimator != null){
					Hero.LocalHero.characterAnimator.SetBool(ChargeParameter, false);
				}
			}
		}, UIAbilityButton.ButtonEvent.Up);
	}
}
