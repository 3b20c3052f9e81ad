using System.Collections;
using UnityEngine;

public class MeteorShower : AimedSkill//Meteoro es una habilidad de área en la que se tiene que seleccionar la zona a atacar por medio de aimskill
{
    //Opciones que se pueden modificar desde el editor de Unity
    public float radius = 3;
    public float impactTime = 1f;
    public GameObject fxObject;
    public Vector3 fxOffset = Vector3.zero;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        Vector3 castPos = (Vector3)castData[1];
        // Enemies see the telegraph in red; the caster's team sees telegraphColor.
        Projector skillGraph = TelegraphManager.Instance.CreateProjector(telegraphImage, caster.photonView.owner.IsFriendly() ? telegraphColor : Color.red, new Vector2(aimRadius, aimRadius), castPos);
        // Do the skill's action here

        caster.transform.FacePosition(castPos);
        caster.characterAnimator.SetTrigger("Meteor");
        GameObject.Instantiate(fxObject, castPos + fxOffset, Quaternion.identity); //Indicador del efecto visual de la habilidad
        SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.MageMeteorSkill, caster.transform.position, caster.transform);
        // Damage is held back for impactTime so it lands with the meteor effect, not when the cast
        // starts.
        yield return new WaitForSeconds(impactTime); //Tiempo de espera de la habilidad antes de hacer efecto

        //Verifica si el personaje está en el área del impacto y le aplica daño
        if (caster.photonView.isMine)
        {
            // Only the owner checks for targets and sends the hits, so the damage is requested
            // once.
            if (caster.HitCharacters(castPos, radius, caster.PlayerTeam(), out var hitCharacters))
            {
                hitCharacters.RequestHitsRPC(data.skillDamage, PhotonNetwork.time, caster.photonView.ownerId);
            }
        }
        skillGraph.gameObject.SetActive(false);
    }
}
