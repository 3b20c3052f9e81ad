using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Onda de Choque es una habilidad que por medio de la aimskill te saltas donde estas seleccionando y causa daño y un aturdimiento a los personajes de alrededor
public class Shockwave : AimedSkill
{
    public GameObject effectPrefab;
    public float hangTime = 1f;
    public float jumpHeight = 2.5f;
    public float impactTime = 0.65321f;
    public float impactRadius = 5f;
    public Vector3 effectOffset = Vector3.zero;
    public float impactRange = 2.65f;
    public float cameraShakeAmount = 0.6f;
    public float cameraShakeLength = 0.3f;
    public float stunDuration = 1.0f;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        Vector3 landingZone = (Vector3)castData[1];
        Projector skillGraph = TelegraphManager.Instance.CreateProjector(telegraphImage, caster.photonView.owner.IsFriendly() ? telegraphColor : Color.red, new Vector2(aimRadius, aimRadius), landingZone);
        // Do the skill's action here
        caster.characterAnimator.OverrideTrigger("Attack", "Shockwave");
        SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.WarriorShockwaveSkill, caster.transform.position, caster.transform);
        // The leap runs as its own coroutine so the impact timer below keeps counting during the
        // jump.
        caster.StartCoroutine(DoLeap(landingZone, caster.GetComponent<CharacterController>()));

        //Espera antes de mostrar efecto visual de la habilidad y dar daño
        yield return new WaitForSeconds(impactTime);

        if (caster.photonView.isMine)
        {
            List<Character> enemiesHit;
            // Damage is sent to every enemy in the radius first, then each one gets a stun for
            // data.effect.debuffStun.
            if (caster.HitCharacters(landingZone, impactRadius, caster.PlayerTeam(), out enemiesHit))
            {
                enemiesHit.RequestHitsRPC(data.skillDamage, PhotonNetwork.time, caster.photonView.ownerId);
                //Da aturdimiento a cada personajes que son golpeados por la habilidad
                for (int i = 0; i < enemiesHit.Count; i++)
                {
                    enemiesHit[i].RequestApplyStatus("Stunned", data.effect.debuffStun);
                }
            }
            // Only the owner's camera shakes.
            caster.StartCoroutine(HeroCamera.Instance.ShakeCamera(cameraShakeAmount, cameraShakeLength));
        }
        GameObject fx = (GameObject)GameObject.Instantiate(effectPrefab, landingZone + effectOffset, Quaternion.identity);

        skillGraph.gameObject.SetActive(false);
        // Done
        yield return null;
        yield break;
    }

    //Efecto de salto del personaje y como este termina en posición del ataque
    private IEnumerator DoLeap(Vector3 landingZone, CharacterController controller)
    {
        float tTime = 0f;
        Vector3 startPos = controller.transform.position;
        controller.transform.FacePosition(landingZone);
        while (tTime < 1f) {
            tTime += Time.deltaTime / hangTime;

            if (tTime > 1f) {
                tTime = 1f;
            }

            Vector3 targetPos = Vector3.Lerp(startPos, landingZone, tTime);
			// A sine arc adds height that is 0 at takeoff and landing and jumpHeight at the
			// midpoint.
			targetPos.y += jumpHeight * Mathf.Sin(Mathf.Clamp01(tTime) * Mathf.PI);
            controller.Move(targetPos - controller.transform.position);
            yield return null;
        }
    }
}
