/*
 * Fires a charged particle stream from the caster, where charge scales both the emission rate and
 * how long the stream lasts. While the "IceBarrage" animator flag is set, a parallel coroutine
 * feeds strafe blend values and locks the owner's rotation. Clearing that flag at the end of
 * Action is what ends the loop and unlocks rotation. Only the owning client attaches the particle
 * hit handler, so damage RPCs come from one client.
 */
using System.Collections;
using Photon;
using UnityEngine;

public class IceBarrage : ChargedSkill
{
    public GameObject fx;
    public float baseDuration = 4f;
    public float baseFireRate = 5f;
    public float distance = 8f;
    public int damage = 5;

    public Vector3 fxOffset = Vector3.zero;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        float chargeAmount = Mathf.Clamp01((float)castData[1]);

        // With the defaults and half charge, the stream emits 2.5 particles a second for 2
        // seconds; zero charge gives no emission and no wait.
        float fireRate = baseFireRate * chargeAmount;
        float duration = baseDuration * chargeAmount;
        caster.StartCoroutine(IBMovement(caster));

        GameObject ice = GameObject.Instantiate(fx, caster.transform.position, Quaternion.identity) as GameObject;
        ice.GetComponent<ParticleSystem>().emissionRate = fireRate;
        ice.transform.SetParent(caster.transform);
        ice.transform.rotation = caster.transform.rotation;
        ice.transform.localPosition = fxOffset;

        if (caster.photonView.isMine)
        {
            ice.AddComponent<ParticleEvent>();
            ice.GetComponent<ParticleEvent>().SetHero(caster);
            ice.GetComponent<ParticleEvent>().playerHitEvent = DamagePlayer;
        }

        yield return new WaitForSeconds(duration);
        // Turning off looping and clearing live particles is what ends the visible stream.
        ice.GetComponent<ParticleSystem>().loop = false;
        ice.GetComponent<ParticleSystem>().Clear();
        caster.characterAnimator.SetBool("IceBarrage", false);

    }

    private void DamagePlayer(Character hitChar, Hero caster)
    {
        // Same-team hits are ignored; other characters get the damage field sent to all clients
        // with a zero timestamp and the local player's ID.
        if (hitChar.PlayerTeam() != caster.PlayerTeam())
        {
            hitChar.photonView.RPC("Damage", PhotonTargets.All, damage, 0.0d, PhotonNetwork.player.ID);
        }
    }

    private IEnumerator IBMovement(Hero caster)
    {
        caster.characterAnimator.SetBool("IceBarrage", true);
        if (caster.photonView.isMine)
        {
            HeroController.LocalController.lockRotation = true;
        }
        while (caster.characterAnimator.GetBool("IceBarrage"))
        {
            if (caster.photonView.isMine)
            {
                // The owner turns raw move input into the caster's local frame, while remote
                // copies derive the same blend values from the controller's normalized velocity.
                Vector3 moveDir = new Vector3(HeroController.LocalController.moveAxis.x, 0, HeroController.LocalController.moveAxis.y);
                moveDir = caster.transform.InverseTransformDirection(moveDir);
                caster.characterAnimator.SetFloat("ibX", moveDir.x);
                caster.characterAnimator.SetFloat("ibZ", moveDir.z);
            }

            else
            {
                Vector3 vel = caster.transform.InverseTransformDirection(caster.GetComponent<CharacterController>().velocity).normalized;
                caster.characterAnimator.SetFloat("ibX", vel.x);
                caster.characterAnimator.SetFloat("ibZ", vel.z);
            }

            yield return null;
        }
        if (caster.photonView.isMine)
        {
            HeroController.LocalController.lockRotation = false;
        }
    }

}
