/*
 * A minion AI that runs on the master client. It alternates between two coroutines. LookForEnemies
 * walks toward the team's primary objective and polls for the nearest enemy within AggroRadius.
 * AttackTarget then attacks, chases, or gives up, after which the minion searches again. All moves
 * and attacks are sent as AIManager.npcCommand, and UpdateGameData loads the tuning values from
 * GameDatabase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Minion : NPC
{
    public Transform PrimaryObjective;

    public float AggroRadius = 20f;
    public float SearchFrequency = 1f;
    public float AttackFrequency = 2f;
    public float AttackDistance = 1.25f;

    public Vector3 ChasePoint = Vector3.zero;
    public float ChaseDistance = 30f;
    public float ChaseResetTime = 3f;

    public int AttackDamage = 3;

    void Update()
    {
        // The 0.3 speed threshold keeps tiny agent drift from playing the walk animation.
        if (navAgent.velocity.magnitude > 0.3f)
        {
            characterAnimator.SetBool("walking", true);
        }
        else
        {
            characterAnimator.SetBool("walking", false);
        }
    }

    public IEnumerator LookForEnemies()
    {
        // The move order is issued once per search phase, not on every poll.
        AIManager.Instance.npcCommand(this, AIManager.AICommand.Move, PrimaryObjective.position);

        // The loop ends once a target is set, or when this client stops being master.
        while (CurrentTarget == null && PhotonNetwork.isMasterClient)
        {
            List<Character> enemies;
            if (HitCharacters(transform.position, AggroRadius, PlayerTeam(), out enemies, -1.1f))
            {
                Character nearestTarget = null;
                // Squared distances give the same nearest enemy without a square root.
                float nearestSqrDistance = float.PositiveInfinity;
                for (int i = 0; i < enemies.Count; i++)
                {
                    float sqrDistance = (enemies[i].transform.position - transform.position).sqrMagnitude;
                    if (sqrDistance < nearestSqrDistance)
                    {
                        nearestSqrDistance = sqrDistance;
                        nearestTarget = enemies[i];
                    }
                }

                CurrentTarget = nearestTarget;
            }

            yield return new WaitForSeconds(SearchFrequency);
        }

        // The cycle stops when the match is over or this client is no longer master, so no new
        // coroutine is started.
        if (!GameManager.Instance.MatchActive)
            yield break;

        if (!PhotonNetwork.isMasterClient)
            yield break;

        StartCoroutine(AttackTarget());
    }

    public IEnumerator AttackTarget()
    {
        // ChasePoint is where the attack phase began; the chase limit is measured from the target
        // to this point.
        ChasePoint = transform.position;

        while (CurrentTarget && PhotonNetwork.isMasterClient)
        {
            float distFromTarget = (CurrentTarget.transform.position - transform.position).magnitude;
            float distFromChasePoint = (CurrentTarget.transform.position - ChasePoint).magnitude;

            // With AttackDistance 1.25 and ChaseDistance 30, a target 1 m away is attacked and a
            // target 5 m away is chased. A target 31 m from ChasePoint is dropped: the minion
            // heads back to its objective, waits ChaseResetTime, and then clears CurrentTarget.
            if (distFromTarget <= AttackDistance && distFromChasePoint <= ChaseDistance)
            {
                AIManager.Instance.npcCommand(this, AIManager.AICommand.Attack, AttackDamage);
                // Passes impact time 0 and attacker id 0 along with the damage.
                CurrentTarget.RequestHit(AttackDamage, 0d, 0);
            }
            else if (distFromTarget > AttackDistance && distFromChasePoint <= ChaseDistance)
            {
                AIManager.Instance.npcCommand(this, AIManager.AICommand.Move, CurrentTarget.transform.position);
            }
            else
            {
                AIManager.Instance.npcCommand(this, AIManager.AICommand.Move, PrimaryObjective.position);
                yield return new WaitForSeconds(ChaseResetTime);
                CurrentTarget = null;
            }

            // Even after a reset, this wait still runs before the loop sees the cleared target and
            // exits.
            yield return new WaitForSeconds(AttackFrequency);
        }

        if (!GameManager.Instance.MatchActive)
            yield break;

        if (!PhotonNetwork.isMasterClient)
            yield break;

        StartCoroutine(LookForEnemies());
    }

    /// <summary>
    /// Left empty; the minion's death goes through NPCDie, which NPC.Damage calls.
    /// </summary>
    public override void Death()
    {
    }

    public override void NPCDie()
    {
        characterAnimator.SetBool("Dead", true);
        StartCoroutine(RemoveNPCAfterTime(1f));
    }

    IEnumerator RemoveNPCAfterTime(float time)
    {
        yield return new WaitForSeconds(1f);
        // Removal waits so the death animation can play first.
        AIManager.Instance.RemoveNPC(npcID);
    }

    public override void NPCAttack()
    {
        // Clearing the path stops the agent so the attack animation plays in place.
        this.navAgent.ResetPath();
        this.characterAnimator.SetTrigger("attack");
    }

    public override void InitializeNPC()
    {
        // The objective must be set before LookForEnemies starts, because it moves toward
        // PrimaryObjective.position right away.
        gameObject.layer = LayerMask.NameToLayer("Minion");
        GetComponent<NavMeshAgent>().enabled = true;
        PrimaryObjective = AIManager.Instance.GetPrimaryObjective(this.PlayerTeam());

        StartCoroutine(LookForEnemies());
    }

    protected override void UpdateGameData()
    {
        // Floats are parsed with the invariant culture, so a '.' decimal point reads the same in
        // every locale.
        AggroRadius = float.Parse(GameDatabase.GetGameData("MINION_AGGRO_RADIUS"), System.Globalization.CultureInfo.InvariantCulture);
        AttackFrequency = float.Parse(GameDatabase.GetGameData("MINION_ATTACK_FREQUENCY"), System.Globalization.CultureInfo.InvariantCulture);
        ChaseDistance = float.Parse(GameDatabase.GetGameData("MINION_CHASE_DISTANCE"), System.Globalization.CultureInfo.InvariantCulture);
        ChaseResetTime = float.Parse(GameDatabase.GetGameData("MINION_CHASE_RESET_TIME"), System.Globalization.CultureInfo.InvariantCulture);
        AttackDamage = int.Parse(GameDatabase.GetGameData("MINION_ATTACK_DAMAGE"));

        MaxHealth = int.Parse(GameDatabase.GetGameData("MINION_HEALTH"));
        // Health is refilled to the newly loaded maximum.
        CurrentHealth = MaxHealth;
    }
}
