using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GreaterSwing : ChargedSkill
{
    private Transform effectSource;
    private AudioSourceController effectSoundSource;
    private IEnumerator chargeSoundCoroutine = null;

    public float DamageRadius = 3.0f;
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
        // The cast to int truncates, so very small charges can deal 0 damage.
        int damage = (int)(data.skillDamage * charge);

        caster.characterAnimator.SetTrigger("GreaterSwing");

        //Función para detener el sonido de carga en caso de que esté en reproducción para dar paso al sonido finalizado de la carga
        if (effectSoundSource)
        {
            effectSoundSource.Stop();
        }

        if (chargeSoundCoroutine != null)
        {
            // Stopping the delayed coroutine keeps the loop sound from starting after the swing
            // has already been released.
            caster.StopCoroutine(chargeSoundCoroutine);
        }

        SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.WarriorSlashSkill, caster.transform.position, caster.transform);

        List<Character> hitCharacters;
        if (caster.photonView.isMine && caster.HitCharacters(caster.transform.position, DamageRadius, caster.PlayerTeam(), out hitCharacters, 0.5f))
        {
            hitCharacters.RequestHitsRPC(damage, PhotonNetwork.time, caster.photonView.ownerId);
        }
        // Done
        yield return null;
        yield break;
    }

    //Cantidad de tiempo que espera el juego para emitir el sonido del ciclo de recarga del ataque
    private IEnumerator PlayLoopSoundAfterSeconds()
    {
        // Start the looping charge sound only after this delay so it follows the SkillChargeStart
        // sound.
        yield return new WaitForSeconds(1.692f);
        effectSoundSource = SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.SkillChargeLoop, effectSource.position, effectSource, true);
    }
}
