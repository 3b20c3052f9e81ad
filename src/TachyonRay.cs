/*
 * Channels a ray whose length scales with charge. Action reads the charge from castData[1], plays
 * the casting animation, spawns the ray effect on the caster after channelTime, and starts
 * RayDamage on the owner's client. The Casting animator flag links the two, because RayDamage
 * stops once Action clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Tachyon Ray Skill", menuName = "New Skill/Mage/Tachyon Ray", order = 3)]
public class TachyonRay : ChargedSkill
{
    public GameObject rayFX;
    public Vector3 fxOffset;
    public float channelTime = 1f;
    public float baseduration = 4f;
    public float damageInterval = .1f;
    public int damagePerTick = 5;
    public float distance = 10f;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        float rayCharge = (float)castData[1];
        // A charge of 1 with baseduration 4 gives 4 seconds. The particles stop looping 2 seconds
        // before the end so they can fade out by then.
        var duration = baseduration * rayCharge;

        caster.characterAnimator.SetBool("TachyonRay", true);
        caster.characterAnimator.SetBool("Casting", true);
        yield return new WaitForSeconds(channelTime);

        var ray = (GameObject)Instantiate(rayFX, caster.transform.position, caster.transform.rotation);
        ray.transform.SetParent(caster.transform);
        ray.transform.localPosition = fxOffset;

        if (caster.photonView.isMine)
            caster.StartCoroutine(RayDamage(caster, duration));

        yield return new WaitForSeconds(duration - 2f);

        foreach (ParticleSystem p in ray.GetComponentsInChildren<ParticleSystem>())
            p.loop = false;

        yield return new WaitForSeconds(2f);

        caster.characterAnimator.SetBool("TachyonRay", false);
        caster.characterAnimator.SetBool("Casting", false);
    }

    private IEnumerator RayDamage(Hero caster, float duration)
    {
        // With duration 4 and interval 0.1 this is about 40 ticks of damagePerTick, cut short if
        // Casting becomes false.
        int damageTicks = (int)(duration / damageInterval);

        while (damageTicks > 0 && caster.characterAnimator.GetBool("Casting"))
        {
            List<Character> hitChars;
            if (caster.HitCharacters(caster.transform.position, distance, caster.PlayerTeam(), out hitChars, 0.97f))
            {
                hitChars.RequestHitsRPC(damagePerTick, 0, caster.photonView.owner.ID);
            }

            yield return new WaitForSeconds(damageInterval);
            --damageTicks;
        }
    }
}
