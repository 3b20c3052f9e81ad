/*
 * Spins the warrior for a time scaled by charge. Action sets the Whirlwind animator flag, spawns a
 * tornado parented to the caster, and starts two coroutines: WhirlwindControl for the owner's
 * steering and WhirlwindDamage on every client. Both end once Action clears the flag after
 * spellLength seconds. The telegraph and spin sound are removed 0.75 seconds later, after the
 * particles stop looping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Whirlwind Skill", menuName = "New Skill/Warrior/Whirlwind", order = 3)]
public class Whirlwind : ChargedSkill
{
    [SerializeField]
    private GameObject whirlwindEffect;
    public float moveSpeed = 1.25f;
    public float damageInterval = 1f;
    public float damageRadius = 5f;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        caster.tGraph.InitializeTelegraph(telegraphImage, telegraphColor, chargeArea, areaOffset, TelegraphFillType.Static, caster.photonView.owner.IsFriendly());

        float whirlwindCharge = (float)castData[1];
        var effectAudioSource = SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.WarriorSpinAttack, caster.transform.position, caster.transform, true);

        // Charge 0.5 with a data duration of 4 gives a 2 second spin.
        float spellLength = whirlwindCharge * data.duration;

        caster.characterAnimator.SetBool("Whirlwind", true);

        var tornado = (GameObject)Instantiate(whirlwindEffect, caster.transform.position, Quaternion.Euler(-90, 0, 0));
        tornado.transform.SetParent(caster.transform);

        if (caster.photonView.isMine)
            caster.StartCoroutine(WhirlwindControl(caster));

        caster.StartCoroutine(WhirlwindDamage(caster, spellLength));

        yield return new WaitForSeconds(spellLength);

        caster.characterAnimator.SetBool("Whirlwind", false);
        tornado.GetComponent<ParticleSystem>().loop = false;

        yield return new WaitForSeconds(0.75f);
        caster.tGraph.DeinitializeTelegraph();
        if (effectAudioSource)
            effectAudioSource.Stop();
    }

    private IEnumerator WhirlwindControl(Hero caster)
    {
        if (caster.photonView.isMine)
        {
            while (caster.characterAnimator.GetBool("Whirlwind"))
            {
                // Movement uses the local move axis relative to the camera and is scaled by
                // Time.deltaTime, so moveSpeed is per second at any frame rate.
                Vector3 velocity = HeroController.LocalController.moveAxis.GetRelativeDirection(Camera.main.transform) * moveSpeed;
                caster.GetComponent<CharacterController>().Move(velocity * Time.deltaTime);

                yield return null;
            }
        }
    }

    private IEnumerator WhirlwindDamage(Hero caster, float length)
    {
        // Each tick waits before it hits, so length 3 with interval 1 checks at 1, 2 and 3 seconds
        // unless the flag is cleared first.
        int damageTicks = (int)(length / damageInterval);
        while (damageTicks > 0 && caster.characterAnimator.GetBool("Whirlwind"))
        {
            yield return new WaitForSeconds(damageInterval);

            List<Character> hitChars;
            if (caster.HitCharacters(caster.transform.position, damageRadius, caster.PlayerTeam(), out hitChars, -1.1f))
            {
                // Only the owner sends damage, while the weapon's OnHit runs on every client that
                // finds hits.
                if (caster.photonView.isMine)
                {
                    hitChars.RequestHitsRPC(data.skillDamage, PhotonNetwork.time, caster.photonView.owner.ID);
                }

                caster.RhandWeapon.OnHit(hitChars);
            }

            --damageTicks;
        }
    }
}
