/*
 * Dashes the caster forward by baseDistance plus maxChargeBonus times the charge in castData[1].
 * Charge 0.5 moves 2 + 1 = 3 units in one Move call, and the effect then spawns where the caster
 * ends up.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "New Void Rush Skill", menuName = "New Skill/Mage/Void Rush", order = 3)]
public class VoidRush : ChargedSkill
{
    public GameObject effectPrefab;
    public float baseDistance = 2f;
    public float maxChargeBonus = 2;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        float distanceModifier = (float)castData[1];

        caster.GetComponent<CharacterController>().Move(caster.transform.forward * (baseDistance + (maxChargeBonus * distanceModifier)));
        Instantiate(effectPrefab, caster.transform.position, caster.transform.rotation);

        yield return null;
    }
}
