/*
 * Runs a team-owned structure that, on the master client, finds nearby enemy players and minions
 * and damages them in a loop. Update rescans every three seconds. The Attack coroutine starts at
 * match start or when this client becomes master. Once the enemy list is non-empty, it waits
 * attackWaitTime, plays the attack animation on all clients by RPC, waits 0.6 seconds more,
 * rescans and hits each enemy found. Death gives the opposing team the kill score and sets the
 * Dead animator flag on every client. Only the owning team is synced over the Photon stream.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Nexus : Character
{
    public PunTeams.Team ownerTeam;

    [SerializeField]
    private int nexusDamage;
    [SerializeField]
    private GameObject nexusRootModel;
    [SerializeField]
    private GameObject nexusDieModel;

    private float checkEnemiesRadius = 5;
    /// <summary>
    /// The timer starts below zero so the first master Update scans immediately.
    /// </summary>
    private float checkEnemiesInRangeTimer = -1;

    [SerializeField]
    private float attackWaitTime = 2;

    [SerializeField]
    private int nexusKillScore = 100;

    public List<Collider> enemiesInRange = new List<Collider>();

    public bool isMaster = false;

    void Start()
    {
        GameManager.OnMatchStart += EnableOnMatchStart;
    }

    void OnDestroy()
    {
        GameManager.OnMatchStart -= EnableOnMatchStart;
    }

    void Update()
    {
        isMaster = PhotonNetwork.isMasterClient;

        if (PhotonNetwork.isMasterClient)
        {
            checkEnemiesInRangeTimer -= Time.deltaTime;
            if (checkEnemiesInRangeTimer < 0)
            {
                CheckEnemiesInRange();

                // The rescan period is fixed at three seconds, so the list Attack checks can be up
                // to that old.
                checkEnemiesInRangeTimer = 3f;
            }
        }
    }

    void EnableOnMatchStart()
    {
        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(Attack());
        }
    }

    IEnumerator Attack()
    {
        while (true)
        {
            //target found begin the attacker braces for hit
            if (TryAttackEnemies())
            {
                yield return new WaitForSeconds(attackWaitTime);

                //play the attack animation
                photonView.RPC("PlayAttackAnimation", PhotonTargets.All);

                //wait for the attack to land (hardcoded)
                yield return new WaitForSeconds(.6f);

                // DamageEnemies rescans before hitting, so only enemies still in range and alive
                // after both waits take damage.
                DamageEnemies();

            }

            // Yielding one frame per pass means that, with no enemies listed, the list is checked
            // once per frame instead of the loop blocking.
            yield return null;
        }
    }

    [PunRPC]
    public void PlayAttackAnimation()
    {
        characterAnimator.SetTrigger("Attack");
    }

    public void DamageEnemies()
    {
        CheckEnemiesInRange();

        foreach (Collider c in enemiesInRange)
        {
            c.GetComponent<Character>().RequestHit(nexusDamage, 0, 0);
        }
    }

    public override PunTeams.Team PlayerTeam()
    {
        return ownerTeam;
    }

    public override void Death()
    {
        if (!characterAnimator.GetBool("Dead") && photonView.isMine)
        {
            // Only the client that owns the photonView awards the score, and only while Dead is
            // not yet set. The points go to the team opposing ownerTeam.
            PlayerTeam().OtherTeam().AddTeamScore(nexusKillScore);
            photonView.RPC("NexusDie", PhotonTargets.All);
        }
    }

    [PunRPC]
    public void NexusDie()
    {
        characterAnimator.SetBool("Dead", true);
    }

    /// <summary>
    /// Hides the intact model and shows the destroyed one.
    /// </summary>
    public void PlayDieAnimation()
    {
        nexusRootModel.SetActive(false);
        nexusDieModel.SetActive(true);
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // ownerTeam is sent as a byte and cast back to the team enum on receipt.
            stream.SendNext((byte)ownerTeam);
        }

        else
        {
            ownerTeam = (PunTeams.Team)(byte)stream.ReceiveNext();
        }
    }

    void CheckEnemiesInRange()
    {
        // The two layer masks are ORed so that Player and Minion colliders are gathered in one
        // query. The list is replaced each time, not appended to.
        enemiesInRange = new List<Collider>(Physics.OverlapSphere(transform.position, checkEnemiesRadius, LayerMask.GetMask("Player") | LayerMask.GetMask("Minion")));

        // Walks backwards so RemoveAt does not shift entries not yet checked. Allies and anything
        // at zero health or less are removed.
        for (int i = enemiesInRange.Count - 1; i >= 0; i--)
        {
            if (enemiesInRange[i].GetComponent<Character>().PlayerTeam() == PlayerTeam() || enemiesInRange[i].GetComponent<Character>().CurrentHealth <= 0)
            {
                enemiesInRange.RemoveAt(i);
            }
        }
    }

    bool TryAttackEnemies()
    {
        if (enemiesInRange.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Replaces the inspector defaults with server values. Floats are parsed with invariant
    /// culture, ints with the current culture, and health is reset to the new maximum.
    /// </summary>
    protected override void UpdateGameData()
    {
        nexusDamage = Int32.Parse(GameDatabase.GetGameData("NEXUS_ATTACK_DAMAGE"));
        attackWaitTime = float.Parse(GameDatabase.GetGameData("NEXUS_ATTACK_WAIT_TIME"), System.Globalization.CultureInfo.InvariantCulture);
        checkEnemiesRadius = float.Parse(GameDatabase.GetGameData("NEXUS_CHECK_ENEMIES_RADIUS"), System.Globalization.CultureInfo.InvariantCulture);
        nexusKillScore = Int32.Parse(GameDatabase.GetGameData("NEXUS_KILL_SCORE"));
        MaxHealth = Int32.Parse(GameDatabase.GetGameData("NEXUS_HEALTH"));
        CurrentHealth = MaxHealth;
    }

    /// <summary>
    /// Takes ownership and resumes attacking when this client becomes the master client.
    /// </summary>
	void OnMasterClientSwitched()
	{
		if(PhotonNetwork.isMasterClient)
        {
            // Death's score award requires photonView.isMine, so the new master requests ownership
            // before resuming the attack loop.
            photonView.RequestOwnership();

            StartCoroutine(Attack());
        }
	}
}
