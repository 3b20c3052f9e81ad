using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealingCircle : AimedSkill //Círculo de curación es una habilidad que mediante la aimSkill utiliza una capacidad de curación en grupo a los aliados del personaje
{
    [SerializeField]
    private GameObject healFX; //Es la animación o vfx de la habilidad
    public float healingRadius = 3f; //Radio de curación
    public int healAmount = 15; //Cantidad de puntos de curación 
    public float healInterval = 2f; //Es la curación adicional cada cierto intervalo de tiempo
    public float healDuration = 8f; //Es la duración total que este activa la capacidad

    //Función que controla la capacidad del personaje
    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        // Waits for any basic attack to finish so the WarCry override does not cut it off.
        while (caster.characterAnimator.GetBool("Attacking"))
        {
            yield return null;
        }
        caster.characterAnimator.OverrideTrigger("Attack", "WarCry");
        Vector3 targetLoc = (Vector3)castData[1];

        // Efecto de la capacidad
        Instantiate(healFX, targetLoc, Quaternion.identity);

        // Duración de la capacidad
        if (caster.photonView.isMine)
        {
            // Heal ticks happen at times 0, 2, 4 and 6 with the defaults; a tick at 8 is skipped
            // because Time.time is no longer below endTime.
            float endTime = Time.time + healDuration;
            while (Time.time < endTime)
            {
                List<Character> alliesToHeal = new List<Character>();
                // The final flag and the -1.1f argument select allies in the radius; only the
                // owner does this check, so each heal is sent once.
                if (caster.HitCharacters(targetLoc, healingRadius, caster.PlayerTeam(), out alliesToHeal, -1.1f, true)) //Verifica los personajes que estan en el radio y se les aplica la curación
                {
                    // A negative hit amount is used as healing; owner id -1 means no attacker is
                    // credited.
                    alliesToHeal.RequestHitsRPC(-healAmount, PhotonNetwork.time, -1); //Curación adicional
                }
                yield return new WaitForSeconds(healInterval);//Espera de curación adicional
            }
        }
        // Done
        yield return null;
        yield break;
    }
}
