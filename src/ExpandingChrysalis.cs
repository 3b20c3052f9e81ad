using System.Collections;
using UnityEngine;
using Newtonsoft.Json;

/*La crisálida es un deployable que se usa de distinta manera a los ataques especiales*/
public class ExpandingChrysalis : AimedSkill
{
	public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        // Do the skill's action here
        Vector3 spawnPos = (Vector3)castData[1];

        // Only the owning client asks for the spawn, so the deployable is created once rather than
        // once per client running this action.
        if (caster.photonView.isMine)
        {
            // Mando a spawnear un NPC de tipo deployable.
            AIManager.Instance.SpawnNPC(
                (int)AIData.AIType.Deployable,
                (byte)caster.PlayerTeam(),
                AIManager.Instance.GetOpenID(),
                spawnPos);
        }
        // Done
        yield return null;
        yield break;
	}
}
