/*
 * NPC behaviour that, on the master client, scans for enemies every ActionFrequency seconds until
 * the NPC has a target. It sets the nearest enemy as CurrentTarget and then exits with the
 * TargetFound trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IdleSearch : NPCBehaviour
{
    public float SearchRadius = 6f;

    public override IEnumerator Behave(NPC npc)
    {
        // The loop also ends at once on non-master clients, so there TriggerExit fires
        // immediately.
        while (PhotonNetwork.isMasterClient && npc.CurrentTarget == null)
        {
            List<Character> enemyTargets;
            if (npc.HitCharacters(npc.transform.position, SearchRadius, npc.PlayerTeam(), out enemyTargets, -1.1f, false))
            {
                Character nearestTarget = null;
                float lDist = float.PositiveInfinity;
                for (int i = 0; i < enemyTargets.Count; i++)
                {
                    // Squared distance keeps the same order as distance without taking a square
                    // root; squared distances 9 and 4 pick the second enemy.
                    var cDist = (enemyTargets[i].transform.position - npc.transform.position).sqrMagnitude;
                    if (cDist < lDist)
                    {
                        lDist = cDist;
                        nearestTarget = enemyTargets[i];
                    }
                }
                npc.CurrentTarget = nearestTarget;
            }
            yield return new WaitForSeconds(ActionFrequency);
        }
        TriggerExit(npc, "TargetFound");
        yield break;
    }
}
