/*
 * A stationary NPC that, once initialized, shows a circle tinted green or red depending on whether
 * its team is friendly. Every healInterval seconds it heals the characters found by HitCharacters
 * in its radius for its own team. The loop ends when NPCDie clears isAlive.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealingCrystal : NPC
{
    public bool isAlive;
    public Texture telegraphImage;

    public float healingRadius = 3f;
    public int healAmount = 10;
    public float healInterval = 2f;

    /// <summary>
    /// Left empty so move commands never relocate the crystal.
    /// </summary>
    public override void NPCMove(Vector3 targetPos)
    {

    }

    public override void NPCDie()
    {
        isAlive = false;
        // The crystal is removed from AIManager's registry before its object is destroyed.
        AIManager.Instance.RemoveNPC(npcID);
        Destroy(gameObject);
    }

    System.Collections.IEnumerator DoHeal()
    {
        isAlive = true;
        tGraph.InitializeTelegraph(telegraphImage, PlayerTeam().IsFriendly() ? Color.green : Color.red, new Vector2(healingRadius, healingRadius), Vector3.zero, TelegraphFillType.Static, true);

        while (isAlive)
        {
            List<Character> alliesToHeal = new List<Character>();
            if (HitCharacters(transform.position, healingRadius, PlayerTeam(), out alliesToHeal, -1.1f, true))
            {
                for (int i = 0; i < alliesToHeal.Count; i++)
                {
                    // The crystal skips itself.
                    if (alliesToHeal[i] != this)
                        alliesToHeal[i].RequestHit(-healAmount, PhotonNetwork.time, -1);
                }
            }

            yield return new WaitForSeconds(healInterval);
        }

        tGraph.DeinitializeTelegraph();
    }

    public override void InitializeNPC()
    {
        StartCoroutine(DoHeal());
    }
}
