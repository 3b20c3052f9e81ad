/*
 * Shouts and pulls nearby characters toward the caster. The hit radius is maxRadius times the
 * charge in castData[1], so 8 and 0.5 give 4 units.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New War Cry Skill", menuName = "New Skill/Warrior/War Cry", order = 3)]
public class WarCry : ChargedSkill
{
    public float maxRadius;
    public float pullStrength;
    public float duration;
    [SerializeField]
    private GameObject fx;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        float skillCharge = (float)castData[1];
        caster.characterAnimator.OverrideTrigger("Attack", "WarCry");
        Instantiate(fx, caster.transform.position, Quaternion.identity);
        SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.WarriorShoutSkill, caster.transform.position);

        List<Character> hitChars;
        if(caster.HitCharacters(caster.transform.position, maxRadius * skillCharge, caster.PlayerTeam(), out hitChars, -1.1f))
        {
            for (int i = 0; i < hitChars.Count; i++)
            {
                // Each client pulls only the characters it owns, so every target is moved once.
                if (hitChars[i].photonView.isMine)
                    caster.StartCoroutine(DoPull(caster.transform, hitChars[i].GetComponent<CharacterController>()));
            }
        }
        
        yield return new WaitForSeconds(duration);
    }

    private IEnumerator DoPull(Transform caster, CharacterController target)
    {
        float tTime = 0f;

        while (tTime < 0.5f)
        {
            tTime += Time.deltaTime;
            // The step is proportional to the remaining distance. A target 4 units away with
            // pullStrength 2 moves at 8 units per second at first and slows as it gets closer; the
            // pull lasts half a second.
            target.Move((caster.position - target.transform.position) * pullStrength * Time.deltaTime);
            yield return null;
        }
    }
}
