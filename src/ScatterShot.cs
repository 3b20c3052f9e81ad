/*
 * Spawns a fan of arrows under one temporary parent placed at the caster's offset and facing, with
 * arrow count and spread angle picked from the charge through Utility.GetRValue. Each arrow is
 * shifted along local x and turned about y according to its index, and the whole group is
 * destroyed after lifeTime.
 */
using System.Collections;
using UnityEngine;

public class ScatterShot : ChargedSkillshot
{
    public GameObject arrowObject;
    public GameObject muzzleFX;

    public Vector3 arrowOffset = Vector3.zero;

    public int minArrowCount = 3;
    public int maxArrowCount = 12;

    public float arrowSpacing = 10f;
    public float minRotation = 5f;
    public float maxRotation = 30f;

    public float lifeTime = 3f;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        float chargeAmount = Mathf.Clamp01((float)castData[1]);
        int arrowCount = Utility.GetRValue(chargeAmount * 100f, minArrowCount, maxArrowCount);
        float arrowAngle = Utility.GetRValue(chargeAmount * 100f, minRotation, maxRotation);

        GameObject arrowGroup = new GameObject("ScatterShot");
        // The offset is rotated by the caster's rotation, so it stays relative to the direction
        // faced.
        arrowGroup.transform.position = caster.transform.position + caster.transform.rotation * arrowOffset;
        arrowGroup.transform.rotation = caster.transform.rotation;

        Instantiate(muzzleFX, arrowGroup.transform.position, Quaternion.identity);

        for (int i = 0; i < arrowCount; ++i)
        {
            GameObject arrow = GameObject.Instantiate(arrowObject, arrowGroup.transform.position, arrowGroup.transform.rotation) as GameObject;
            arrow.GetComponent<Projectile>().source = caster;
            arrow.transform.SetParent(arrowGroup.transform);
            arrow.transform.ResetLocal(true, true);

            // The index is spread over 0 to 100, so three arrows get 0, 50 and 100, each passed
            // with the negative and positive spacing and angle bounds.
            float arrowPercent = i / (float)(arrowCount - 1) * 100f;
            Vector3 arrowPos = arrow.transform.localPosition;
            arrowPos.x = Utility.GetRValue(arrowPercent, -arrowSpacing, arrowSpacing);
            arrow.transform.localPosition = arrowPos;

            Vector3 arrowRot = arrow.transform.localEulerAngles;
            arrowRot.y = Utility.GetRValue(arrowPercent, -arrowAngle, arrowAngle);
            arrow.transform.localEulerAngles = arrowRot;
        }

        yield return new WaitForSeconds(lifeTime);
        // Destroying the parent also removes every arrow still attached to it.
        Destroy(arrowGroup);
    }
}
