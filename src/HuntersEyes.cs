using UnityEngine;
using System.Collections;

/* Si el personaje es el jugador este alejará la cámara durante la habilidad del arquero*/
public class HuntersEyes : SkillComponent
{
    public float ZoomAmount = 5f;
    public float ZoomDuration = 3f;
    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        if (caster.photonView.isMine)
        {
            SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.HuntressZoomOutSkill, caster.transform.position, caster.transform);
            // Only the local player's camera is moved, so other players' views are not affected.
            HeroCamera.Instance.zoomOffset = new Vector3(-ZoomAmount, ZoomAmount, 0f);
            yield return new WaitForSeconds(ZoomDuration);
            // The offset is reset to zero, not restored, so this assumes nothing else changed
            // zoomOffset during the wait.
            HeroCamera.Instance.zoomOffset = Vector3.zero;
        }
        // Done
        yield return null;
        yield break;
    }
}
