/*
 * Rains arrows on an aimed point. ChargeAbility lets the owner move an aim circle inside the
 * charge area while the charge input is held; on release the owner sends CastChargedSkill with the
 * skill id and a physics position under the circle. Action reads that position from castData[1]
 * and spawns arrows around it for volleyDuration.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "New Volley Skill", menuName = "New Skill/Hunter/Volley", order = 3)]
public class Volley : AimedSkill
{
    public GameObject arrowObject;
    public float volleyRadius = 4f;
    public float volleyDuration = 4f;
    public float arrowInterval = 0.25f;
    public float spawnHeight = 5f;
    public Vector3 arrowRotation = Vector3.zero;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        Vector3 impactPos = (Vector3)castData[1];

        var skillGraph = TelegraphManager.Instance.CreateProjector(telegraphImage, caster.photonView.owner.IsFriendly() ? telegraphColor : Color.red, new Vector2(aimRadius, aimRadius), impactPos);
        float vTime = 0;
        var lastTick = Time.time;

        while (vTime < volleyDuration)
        {
            // Elapsed time is summed from Time.time, so the waits are counted; 4 seconds with 0.25
            // second intervals spawns roughly 16 arrows.
            vTime += Time.time - lastTick;
            lastTick = Time.time;

            // Each arrow starts spawnHeight above a random point within volleyRadius of the impact
            // position.
            var randomPos = Random.insideUnitCircle * volleyRadius;
            var arrowSpawn = impactPos + new Vector3(randomPos.x, spawnHeight, randomPos.y);

            GameObject arrow = caster.GetRangedWeapon().NewProjectile(arrowSpawn, arrowRotation);
            arrow.SetActive(true);
            yield return new WaitForSeconds(arrowInterval);
        }
        
        skillGraph.gameObject.SetActive(false);
        yield return null;
    }

    public override IEnumerator ChargeAbility(Hero source)
    {
        source.characterAnimator.SetBool(ChargeParameter, true);

        source.tGraph.InitializeTelegraph(telegraphImage, telegraphColor, chargeArea, areaOffset, TelegraphFillType.Scale, source.photonView.owner.IsFriendly());
        source.tGraph.MainTelegraph.orthographicSize = chargeArea.x;
        source.tGraph.SubTelegraph.orthographicSize = aimRadius;

        var teleTransform = source.tGraph.SubTelegraph.transform;

        if (source.photonView.isMine)
        {
            // Only the owner's camera follows the aim circle.
            HeroCamera.Instance.followTarget = teleTransform;
        }

        float chargeAmount = initialCharge;

        while (source.characterAnimator.GetBool(ChargeParameter))
        {
            if (source.photonView.isMine)
            {
                var finalInput = UIAbilityButton.joystickAxis.GetRelativeDirection(Camera.main.transform);
                // Scaling by chargeArea.x minus aimRadius keeps the circle's edge inside the
                // charge area for a unit-length input; values of 10 and 4 allow a 6 unit offset.
                finalInput *= (chargeArea.x - aimRadius);

                Vector3 newPos = teleTransform.InverseTransformPoint(teleTransform.position + finalInput);
                Vector3 lastPos = teleTransform.position;

                teleTransform.localPosition = newPos;
            }

            yield return null;
        }

        if (source.photonView.isMine)
        {
            source.photonView.RPC("CastChargedSkill", PhotonTargets.All,
                                  ExtensionMethods.FormatData(new object[2] {
                                          data.id,
                                          (source.transform.GetPhysicsPosition(teleTransform.position, aimMask)) }));

            // The camera keeps following the aim circle for half a second after the cast, then
            // returns to the hero.
            yield return new WaitForSeconds(0.5f);
            HeroCamera.Instance.followTarget = source.transform;
        }

        source.tGraph.DeinitializeTelegraph();
    }
}
