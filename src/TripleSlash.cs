/*
 * Plays the triple slash animation and calls StartAttack once per ImpactTimes entry. Each delay
 * counts from the previous attack, so delays of 0.2, 0.3 and 0.3 attack at 0.2, 0.5 and 0.8
 * seconds.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "New Triple Slash Skill", menuName = "New Skill/Warrior/Triple Slash", order = 3)]
public class TripleSlash : ChargedSkillshot
{
    public float[] ImpactTimes = new float[3];
    public float damageRadius = 3f;
    public int damage = 10;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        caster.characterAnimator.SetTrigger("TripleSlash");

        for (int i = 0; i < ImpactTimes.Length; i++) 
        {
            yield return new WaitForSeconds(ImpactTimes[i]);
            caster.StartAttack ();
        }
    }
}
