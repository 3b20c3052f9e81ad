using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OverheadSwing : ChargedSkill
{
    private Transform effectSource;
    private AudioSourceController effectSoundSource;
    private IEnumerator chargeSoundCoroutine = null;

    public float DamageRadius = 3.0f;
    public float minStunCharge = 0.5f;
    public float stunDuration = 3.0f;
    public float impactTime = 0.5f;
    public float knockbackPower = 1f;
    public float knockbackTime = 0.25f;
    public float PreSwingTime = 0.467f;
    public override IEnumerator ChargeAbility(Hero source)
    {
        // Do the skill's charge action here
        //Para evitar problemas de cambio de personajes referenciaremos en una variable la ubicación del personaje que activa la habilidad en la carga de la habilidad
        effectSource = source.transform;
        SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.SkillChargeStart, source.transform.position, source.transform);
        chargeSoundCoroutine = PlayLoopSoundAfterSeconds();
        source.StartCoroutine(chargeSoundCoroutine);
        return base.ChargeAbility(source);
    }

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        // Do the skill's action here
        float charge = Mathf.Clamp01((float)castData[1]);
        int damage = (int)(data.skillDamage * charge);
        // Latency is the time since the cast was sent; it speeds up the animation and shortens the
        // wait before impact so remote clients stay in sync.
        float latency = (float)(PhotonNetwork.time - timestamp);

        // For example 0.1 s of latency over PreSwingTime 0.467 gives an animation speed of about
        // 1.21.
        caster.characterAnimator.SetFloat("LagComp", 1 + latency / PreSwingTime);
        caster.characterAnimator.SetTrigger("OverheadSwing");
        caster.tGraph.InitializeTelegraph(telegraphImage, telegraphColor, chargeArea, areaOffset, TelegraphFillType.Static, caster.photonView.owner.IsFriendly());

        //Función para detener el sonido de carga en caso de que esté en reproducción para dar paso al sonido finalizado de la carga
        if (effectSoundSource)
        {
            effectSoundSource.Stop();
        }

        if (chargeSoundCoroutine != null)
        {
            caster.StopCoroutine(chargeSoundCoroutine);
        }

        SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.WarriorSlashSkill, caster.transform.position, caster.transform);

        // If latency is greater than impactTime the wait is negative, and the impact happens on
        // the next frame.
        yield return new WaitForSeconds(impactTime - latency);

        List<Character> hitCharacters;
        // Every client runs the hit test; the owner applies the stun and damage, and each victim's
        // own client moves itself for the knockback.
        if (caster.HitCharacters(caster.transform.position, DamageRadius, caster.PlayerTeam(), out hitCharacters, 0.5f))
        {
            // Below minStunCharge the code sends no damage, stun or knockback at all.
            if (charge >= minStunCharge)
            {
                for (int i = 0; i < hitCharacters.Count; ++i)
                {
                    if (caster.photonView.isMine)
                    {
                        hitCharacters[i].RequestApplyStatus("Stunned", data.effect.debuffStun);
                        hitCharacters[i].RequestHit(damage, PhotonNetwork.time, caster.photonView.ownerId);
                    }
                    else if (hitCharacters[i].photonView.isMine)
                    {
                        hitCharacters[i].StartCoroutine(DoKnockback(caster.transform, hitCharacters[i].GetComponent<CharacterController>()));

                    }
                }
            }
        }
        caster.tGraph.DeinitializeTelegraph();
        // Done
        yield return null;
        yield break;
    }

    private IEnumerator DoKnockback(Transform caster, CharacterController target)
    {
        float tTime = 0f;
        // Knockback moves the target straight away from the caster at knockbackPower units per
        // second for knockbackTime seconds; with the defaults that is about 0.25 units.
        while (tTime < knockbackTime)
        {
            tTime += Time.deltaTime;
            target.Move((target.transform.position - caster.position).normalized * knockbackPower * Time.deltaTime);
            yield return null;
        }
    }

    //Cantidad de tiempo que espera el juego para emitir el sonido de recarga del ataque
    private IEnumerator PlayLoopSoundAfterSeconds()
    {
        yield return new WaitForSeconds(1.692f);
        effectSoundSource = SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.SkillChargeLoop, effectSource.position, effectSource, true);
    }
}
