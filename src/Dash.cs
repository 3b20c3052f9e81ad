/*
 * Moves the caster in a straight line to the point in castData[1] over dashTime seconds, with an
 * effect object attached to the caster for the whole move. "Dash" stays raised while moving, then
 * it and "Casting" are cleared before the effect is destroyed.
 */
using System.Collections;
using UnityEngine;

public class Dash : AimedSkill
{
    public GameObject fx;   //indicador del dash
    public float dashTime = 1f;  //intervalo del dash
    public Vector3 fxOffset = Vector3.zero; //indicador del dash
    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        // Summon our skill FX
        GameObject dashobj = GameObject.Instantiate(fx, caster.transform.position, Quaternion.identity) as GameObject;
        dashobj.transform.SetParent(caster.transform);
        dashobj.transform.rotation = caster.transform.rotation;
        dashobj.transform.localPosition = fxOffset;

        Vector3 dashPosition = (Vector3)castData[1];

        // Do the skill's action here
        caster.characterAnimator.SetBool("Dash", true);
        CharacterController controller = caster.GetComponent<CharacterController>();
        float tTime = 0f;
        Vector3 startPos = controller.transform.position;

        caster.transform.FacePosition(dashPosition);

        SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.WarriorDashSkill, caster.transform.position);

        // tTime is progress from 0 to 1, growing by deltaTime / dashTime each frame, so with
        // dashTime 1 and 0.02 s frames the dash takes 50 frames.
        while (tTime < 1f) {
            tTime += Time.deltaTime / dashTime;

            if (tTime > 1f) {
                tTime = 1f;
            }

            Vector3 targetPos = Vector3.Lerp(startPos, dashPosition, tTime);
            // Move receives the step toward the lerped point rather than a new position, so
            // collisions can stop the caster short of dashPosition.
            controller.Move(targetPos - controller.transform.position);
            yield return null;
        }

        caster.characterAnimator.SetBool("Dash", false);
        caster.characterAnimator.SetBool("Casting", false);

        //Destruimos el efecto del dash al terminar el dash
        Destroy(dashobj);

        // Done
        yield return null;
        yield break;
    }
}
