/*
 * Base class for AI-controlled characters. Each NPC's team is stored on the instance. photonView
 * is redirected to AIManager's view, so every NPC's network traffic goes through the manager. A
 * hit request becomes an ApplyDamage command, and Damage updates health, shows floating text and
 * calls NPCDie at zero or below. Subclasses override the empty hooks for moving, attacking, dying
 * and startup.
 */
using UnityEngine;

public class NPC : Character
{
    public int npcID;
    public PunTeams.Team _playerTeam;
    public AIManager.NPCType npcType;
    public Character CurrentTarget;

    public NavMeshAgent navAgent;

    public override PhotonView photonView
    {
        get
        {
            // Every NPC shares the manager's view instead of owning one.
            return AIManager.Instance.photonView;
        }
    }

    public override PunTeams.Team PlayerTeam()
    {
        return this._playerTeam;
    }

    public override void RequestHit(int damage, double impactTime, int attackerID)
    {
        // Hits are not applied directly but forwarded as an ApplyDamage command through AIManager.
        // impactTime and attackerID are not passed on.
        AIManager.Instance.npcCommand(this, AIManager.AICommand.ApplyDamage, damage);
    }

    public override void Damage(int amount, double impactTime, int attacker)
    {
        // A negative amount raises health; HealingCrystal heals this way.
        this.CurrentHealth -= amount;

        // This works out to -amount: damage 10 shows -10, and a heal of -10 shows +10.
        int amountTaken = CurrentHealth - (CurrentHealth + amount);
        if(amount < 0)
        {
            uiText.PushText(amountTaken);
        }
        else
        {
            uiText.PushText(amountTaken);
        }

        if (this.CurrentHealth <= 0)
        {
            this.NPCDie();
        }
    }

    /// <summary>
    /// The default move sets a NavMeshAgent destination; HealingCrystal overrides it to stay put.
    /// </summary>
    public virtual void NPCMove(Vector3 targetPos)
    {
        navAgent.SetDestination(targetPos);
    }

    public virtual void NPCAttack()
    {

    }

    public virtual void NPCDie()
    {

    }

    public virtual void InitializeNPC()
    {

    }

    public override void RequestApplyStatus(string status, float duration)
    {

    }
}
