/*
 * Runs a held flame beam. ChargeAbility fills the charge over chargeTime while the hero turns with
 * the joystick, then starts RayAction. RayAction keeps the beam alive while the charge input is
 * held, up to data.duration and never less than minCastTime. On the owner's client RayAction also
 * starts RayDamage, and when the beam ends it releases the skill button and sends the
 * CastChargedSkill RPC with the skill id. PlayLoopSoundAfterSeconds stores the looping sound
 * source in a field, and RayAction stops it from there.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "New Torch Flame Skill", menuName = "New Skill/Mage/Torch Flame", order = 3)]
public class TorchFlame : ChargedSkillshot
{
    public GameObject laserFX;
    private AudioSourceController effectSoundSource;
    public Vector3 fxOffset = Vector3.zero;
    public Vector3 rotationOffset = Vector3.zero;
    public float damageInterval = 1f;
    public float maxDistance = 10f;
    public float minCastTime = 0.417f;

    public IEnumerator RayAction(Hero caster)
    {
        var beam = (GameObject)Instantiate(laserFX, caster.transform.position, Quaternion.identity);
        beam.transform.SetParent(caster.transform);
        beam.transform.localRotation = Quaternion.Euler(rotationOffset);
        beam.transform.localPosition = fxOffset;

        float tTime = 0;

        if (caster.photonView.isMine)
            caster.StartCoroutine(RayDamage(caster, data.duration));

        // The second condition keeps the beam for at least minCastTime even if the input is
        // released at once.
        while ((caster.characterAnimator.GetBool(ChargeParameter) && tTime < data.duration) || tTime < minCastTime)
        {
            tTime += Time.smoothDeltaTime;
            
            if (caster.photonView.isMine)
                caster.transform.LookAtAxis(UIAbilityButton.joystickAxis, 50);

            // A dead caster clears the charge flag, so this loop and anything else reading the
            // flag stop.
            if (caster.CurrentHealth <= 0)
            {
                caster.characterAnimator.SetBool(ChargeParameter, false);
                break;
            }

            yield return null;
        }

        if (effectSoundSource)
            effectSoundSource.Stop();
        SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.MageBurnSkillEnd, caster.transform.position, caster.transform, false);
        Destroy(beam);

        if (caster.photonView.isMine)
        {
            UIManager.Instance.GetSkillButton(data.id).OnPointerUp();
            caster.photonView.RPC("CastChargedSkill", PhotonTargets.All, ExtensionMethods.FormatData(new object[1] { data.id }));
        }
    }

    /// <summary>
    /// Only yields one frame; the beam's work is driven from ChargeAbility and RayAction.
    /// </summary>
    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        yield return null;
    }

    public override IEnumerator ChargeAbility(Hero source)
    {
        source.characterAnimator.SetBool(ChargeParameter, true);
        float chargeAmount = initialCharge;

        source.tGraph.InitializeTelegraph(telegraphImage, telegraphColor, chargeArea, areaOffset, chargeFill, source.photonView.owner.IsFriendly());

        SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.MageBurnSkillStart, source.transform.position, source.transform, false);
        source.StartCoroutine(PlayLoopSoundAfterSeconds(source, 0.798f));

        // chargeAmount starts at initialCharge and grows by frame time over chargeTime, so from 0
        // with chargeTime 2 it reaches 1 after about 2 seconds.
        while (chargeAmount < 1)
        {
            chargeAmount += Time.smoothDeltaTime / chargeTime;
            source.uiPlayerChargeFillImage.fillAmount = chargeAmount;

            if (source.tGraph.DoFill != null)
                source.tGraph.DoFill(chargeAmount);

            if (source.photonView.isMine)
                source.transform.LookAtAxis(UIAbilityButton.joystickAxis, 50);

            yield return null;
        }

        // Sets the fill to exactly 1, since the last loop step can leave chargeAmount above 1.
        if (source.tGraph.DoFill != null)
            source.tGraph.DoFill(1f);
        source.StartCoroutine(RayAction(source));
    }

    private IEnumerator RayDamage(Hero caster, float duration)
    {
        // Duration 3 with interval 1 gives 3 ticks of data.skillDamage; the loop also ends once
        // the Beam animator flag is false.
        int damageTicks = (int)(duration / damageInterval);

        while (damageTicks > 0 && caster.characterAnimator.GetBool("Beam"))
        {
            List<Character> hitChars;
            if (caster.HitCharacters(caster.transform.position, maxDistance, caster.PlayerTeam(), out hitChars, 0.97f))
            {
                hitChars.RequestHitsRPC(data.skillDamage, 0, caster.photonView.owner.ID);
            }

            yield return new WaitForSeconds(damageInterval);
            --damageTicks;
        }
    }

    IEnumerator PlayLoopSoundAfterSeconds(Hero caster, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        effectSoundSource = SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.MageBurnSkillLoop, caster.transform.position, caster.transform, true);
    }
}
