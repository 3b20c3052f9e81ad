using System.Collections;
using UnityEngine;

/*Activará la animación de la habilidad de evasión del personaje*/
public class EvasiveShot : SkillComponent
{
    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        // Do the skill's action here
        SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.HuntressFlipSkill, caster.transform.position, caster.transform);

        // Only the animation and sound are played here; any movement of the flip comes from the
        // animator.
        caster.characterAnimator.SetTrigger("EvasiveShot");

        // Done
        yield return null;
        yield break;
    }
}
