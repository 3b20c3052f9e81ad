using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Explosión Escape es una habilidad que mediante una explosión daña enemigos cercanos y mueve en dirección seleccionada al arquero
public class ExplosiveEscape : AimedSkill
{
    public GameObject explosionFX;
    public Vector3 fxOffset = Vector3.zero;
    public float impactTime = 0.398f;
    public float jumpDuration = 0.8f;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        Vector3 castPos = (Vector3)castData[1];
        Vector3 startPos = caster.transform.position;
        Projector skillGraph = TelegraphManager.Instance.CreateProjector(telegraphImage, caster.photonView.owner.IsFriendly() ? telegraphColor : Color.red, new Vector2(aimRadius, aimRadius), startPos);
        // Do the skill's action here

        //Cuando este lista la explosión
        caster.characterAnimator.SetBool("Escaping", true);
        CharacterController controller = caster.GetComponent<CharacterController>();
        float tTime = 0f;
        // Facing 2*position - castPos turns the archer away from the target point, so the escape
        // plays as a backward jump.
        caster.transform.FacePosition(2 * caster.transform.position - castPos);
        SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.MageMagicMissileSkill, caster.transform.position, caster.transform);
        // The explosion and damage wait impactTime so they line up with the animation before the
        // jump starts.
        yield return new WaitForSeconds(impactTime);

        //Cuando salte y llegue a su destino
        GameObject.Instantiate(explosionFX, startPos + fxOffset, Quaternion.identity);
        List<Character> hitCharacters;

        //Comprueba los personajes que son impactados por la explosion y le aplica dano a cada uno de ellos
        if (caster.photonView.isMine)
        {
            // Only the owner checks hits and sends the damage requests, so each hit is applied
            // once across the network.
            if (caster.HitCharacters(startPos, aimRadius, caster.PlayerTeam(), out hitCharacters, -1.1f))
            {
                hitCharacters.RequestHitsRPC(data.skillDamage, PhotonNetwork.time, caster.photonView.ownerId);
            }
        }

        //Da el salto
        while (tTime < 1f) {
            // With jumpDuration 0.8 the jump takes about 0.8 s; tTime is clamped so the last step
            // ends exactly on castPos.
            tTime += Time.deltaTime / jumpDuration;

            if (tTime > 1f) {
                tTime = 1f;
            }

            Vector3 targetPos = Vector3.Lerp(startPos, castPos, tTime);
            controller.Move(targetPos - controller.transform.position);
            yield return null;
        }

        // The telegraph is hidden only after the jump finishes, so it stays visible for the whole
        // escape.
        skillGraph.gameObject.SetActive(false);
        caster.characterAnimator.SetBool("Escaping", false);

        // Done
        yield return null;
        yield break;
    }
}
