/*
 * Drives a bot-controlled hero on the master client. SetupBot places the bot, flags it as a bot
 * for all players and, after 2 seconds, starts a chain of coroutines. The chain moves between
 * capturing a point, attacking enemies and wandering, and each step ends by calling DecideNextMove
 * to choose the next one. Update refreshes the shared enemiesInRange list every 2 seconds and
 * watches the Animator "Dead" flag, killing every coroutine on death and restarting the chain on
 * revival. Movement goes through the NavMeshAgent, whose speed comes from animation root motion,
 * and a master switch moves control to the new master.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIPlayer : Photon.MonoBehaviour
{
    private NavMeshAgent myNavMeshAgent;
    private Animator myAnimator;

    /// <summary>
    /// UpdateGameData replaces these defaults from GameDatabase in Awake.
    /// </summary>
    private float attackWaitTime = 4f;
    private float checkEnemiesRadius = 8f;

    private float rotationSpeed = 5.0f;

    private float rangedHeroAttackStoppingDistance = 5.0f;
    private float adjacentStoppingDistance = 1.0f;
    private float capturePointStoppingDistance = 4.0f;

    private float chaseDistance = 20f;

    /// <summary>
    /// Grows each frame while one target is chased; the chase ends once it passes chaseTime.
    /// </summary>
    private float chaseTimer;
    private float chaseTime = 12f;

    private CapturePoint targetCapturePoint;

    /// <summary>
    /// CheckEnemiesInRange rebuilds this list every 2 seconds, and the coroutines always treat
    /// element 0 as the current target.
    /// </summary>
    private List<Collider> enemiesInRange = new List<Collider>();

    [SerializeField]
    private GameObject outlineObject;

    private Character lockedOnEnemy;

    private AIPlayStyle aiPlayStyle = AIPlayStyle.Capture;

    private Hero myHero;
    /// <summary>
    /// AttackAfterSeconds sets this for the whole attack cycle; while it is true,
    /// AttackEnemiesCoroutine only turns to face the target.
    /// </summary>
    private bool attacking;
    /// <summary>
    /// Mirrors the Animator "Dead" bool so that Update reacts only when it changes.
    /// </summary>
    private bool dead;

    private bool isRangedHero;

    /// <summary>
    /// Starts below zero so the first Update scans for enemies at once.
    /// </summary>
    private float checkEnemiesInRangeTimer = -1;

    /// <summary>
    /// Only gates Update; coroutines that are already running keep going when this is false.
    /// </summary>
    public bool active = true;

    public void SetupBot(PunTeams.Team botTeam, Vector3 position, Vector3 eulerAngles)
    {
        enabled = true;

        myNavMeshAgent = GetComponent<NavMeshAgent>();
        myAnimator = GetComponent<Animator>();
        myHero = GetComponent<Hero>();

        if (GetComponent<RangedHero>())
        {
            isRangedHero = true;
        }
        else
        {
            isRangedHero = false;
        }

        if (isRangedHero)
        {
            // Scales the current values: chaseDistance 20 becomes 80 and rotationSpeed 5 becomes
            // 1, so ranged bots chase farther and turn more slowly.
            chaseDistance *= 4f;
            rotationSpeed /= 5f;
        }

        // A zero position or rotation means none was given. The bot then spawns at a random team
        // spawn point and faces the world origin at its own height, so only its yaw changes.
        if (position == Vector3.zero)
        {
            transform.position = GameManager.Instance.GetRandomSpawnPoint(botTeam);
        }
        else
        {
            transform.position = position;
        }

        myNavMeshAgent.enabled = true;

        if (eulerAngles == Vector3.zero)
        {
            transform.LookAt(Vector3.zero + new Vector3(0, transform.position.y, 0));
        }
        else
        {
            transform.eulerAngles = eulerAngles;
        }

        // Integer Random.Range excludes the upper bound, so this picks AIPlayStyle value 0 or 1.
        aiPlayStyle = (AIPlayStyle)Random.Range(0, 2);

        // Sent AllBuffered so that players who join later also receive the bot flag.
        myHero.GetComponent<PhotonView>().RPC("SetHeroAsBot", PhotonTargets.AllBuffered, (int)(byte)botTeam);

        SetInMinimap(botTeam);

        StartCoroutine(StartAI());

    }

    private void Awake()
    {
        UpdateGameData();
    }

    //Updates for detecting when player has died / is alive
    private void Update()
    {
        if (!active)
        {
            return;
        }

        checkEnemiesInRangeTimer -= Time.deltaTime;
        if (checkEnemiesInRangeTimer < 0)
        {
            CheckEnemiesInRange();
            checkEnemiesInRangeTimer = 2f;
        }

        // On death the agent is stopped and disabled, and all coroutines, including the whole
        // decision chain, are killed.
        if (!dead && myAnimator.GetBool("Dead"))
        {
            myNavMeshAgent.Stop();
            myNavMeshAgent.enabled = false;
            StopAllCoroutines();
            dead = true;
            attacking = false;
        }
        else if (dead && !myAnimator.GetBool("Dead"))
        {
            myNavMeshAgent.enabled = true;
            targetCapturePoint = AIPlayerManager.Instance.GetRandomCapturePoint(myHero.PlayerTeam());
            if (targetCapturePoint != null)
            {
                CapturePoints();
            }
            else
            {
                RandomWander();
            }
            dead = false;
            attacking = false;
        }

    }
    //starts the ai after a short delay
    private IEnumerator StartAI()
    {
        yield return new WaitForSeconds(2f);
        // If no point is returned, CapturePoints falls back to DecideNextMove.
        targetCapturePoint = AIPlayerManager.Instance.GetRandomCapturePoint(myHero.PlayerTeam());
        CapturePoints();
    }

    //decides next move
    private void DecideNextMove()
    {
        // Priority order: capture a point, then fight, then wander.
        if (TryCapturePoints())
        {
            CapturePoints();
        }
        else if (TryAttackEnemies())
        {
            AttackEnemies();
        }
        else
        {
            RandomWander();
        }
    }

    private bool TryCapturePoints()
    {
        // As a side effect this stores the closest point in targetCapturePoint, which
        // CapturePoints then uses.
        targetCapturePoint = AIPlayerManager.Instance.GetClosestCapturePoint(transform.position, myHero.PlayerTeam());

        if (targetCapturePoint != null)
        {
            return true;
        }
        return false;
    }

    //move to closest capture point
    //if encounter enemy while moving then attack them before trying to move towards capture point again
    private void CapturePoints()
    {

        if (targetCapturePoint != null)
        {
            StartCoroutine(CapturePointsCoroutine());
        }
        else
        {
            DecideNextMove();
        }

    }

    /// <summary>
    /// Runs until the point is held by the bot's own team. Capture-style bots break off for enemies
    /// at any time on the way there, while other styles do so only after arriving.
    /// </summary>
    private IEnumerator CapturePointsCoroutine()
    {

        MoveToCapturePoint(targetCapturePoint);

        while (targetCapturePoint.HoldingTeam != myHero.PlayerTeam())
        {
            if (aiPlayStyle == AIPlayStyle.Capture || HasReachedDestination())
            {
                if (TryAttackEnemies())
                {
                    AttackEnemies();
                    // Leaves the capture loop; AttackEnemiesCoroutine calls DecideNextMove once
                    // the fight ends.
                    yield break;
                }
            }

            yield return null;
        }

        DecideNextMove();
    }

    private bool TryAttackEnemies()
    {
        if (enemiesInRange.Count > 0)
        {
            return true;
        }
        return false;
    }

    //run the attack enemies coroutine
    private void AttackEnemies()
    {
        StartCoroutine(AttackEnemiesCoroutine());
    }

    //attack enemies - if stop before killing then resume capturing 
    private IEnumerator AttackEnemiesCoroutine()
    {
        chaseTimer = 0;

        // Locks onto the first remaining enemy and fights until it dies, disappears or a chase
        // limit is reached.
        if (enemiesInRange.Count > 0 && enemiesInRange[0] != null && enemiesInRange[0].GetComponent<Character>() != null)
        {
            lockedOnEnemy = enemiesInRange[0].GetComponent<Character>();
            while (lockedOnEnemy != null && lockedOnEnemy.CurrentHealth > 0)
            {
                chaseTimer += Time.deltaTime;
                float distFromTarget = (lockedOnEnemy.transform.position - transform.position).magnitude;
                // Out of chase range, Capture-style bots give up, while other styles keep
                // following until chaseTimer runs out.
                if (distFromTarget > chaseDistance)
                {
                    attacking = false;
                    if (aiPlayStyle == AIPlayStyle.Capture)
                    {
                        break;
                    }
                }

                // With chaseTime 12, a target that is still alive after about 12 seconds is
                // abandoned.
                if (chaseTimer > chaseTime)
                {
                    break;
                }

                // Off the navmesh the loop waits one frame, then carries on with the same
                // iteration.
                if (!myNavMeshAgent.isOnNavMesh)
                {
                    yield return null;
                }

                if (!attacking)
                {
                    FollowTarget(lockedOnEnemy.transform.position);

                    // Attacks only after stopping within stoppingDistance. AttackAfterSeconds sets
                    // attacking at once, so only one attack is started per cycle.
                    if (HasReachedDestination() && !myAnimator.GetBool("Moving"))
                    {
                        StartCoroutine(AttackAfterSeconds(attackWaitTime));
                    }
                }
                else
                {
                    // While an attack runs, the bot stays in place and turns toward the target.
                    RotateTowards(lockedOnEnemy.transform);
                    StopMoving();
                }
                yield return null;
            }
        }


        lockedOnEnemy = null;

        if (enemiesInRange.Count > 0)
        {
            // Drops the entry just fought so the next decision doesn't pick it again before the
            // next scan.
            enemiesInRange.RemoveAt(0);
        }


        DecideNextMove();
    }

    //attack with startwaittime
    private IEnumerator AttackAfterSeconds(float seconds)
    {
        // Set before the first wait so AttackEnemiesCoroutine stops launching new attacks during
        // this one.
        attacking = true;
        StopMoving();

        yield return new WaitForSeconds(0.6f);

        // The attack is abandoned if the bot has started moving during the 0.6-second wind-up.
        if (myAnimator.GetBool("Moving"))
        {
            yield break;
        }

        myHero.photonView.RPC("Attack", PhotonTargets.All);
        // attacking stays true through this cooldown, which holds the bot in place and facing its
        // target.
        yield return new WaitForSeconds(seconds);
        attacking = false;
    }

    private void RandomWander()
    {
        StartCoroutine(RandomWanderCoroutine());
    }
    //just wanders around to new destinations in hopes of finding a capture point or encountering the enemy heroes
    private IEnumerator RandomWanderCoroutine()
    {

        // Loops until a capture point exists or an enemy is in range, picking a new random spot
        // each time the last one is reached.
        while (true)
        {
            if (TryCapturePoints() || TryAttackEnemies())
            {
                DecideNextMove();
                yield break;
            }

            if (HasReachedDestination())
            {
                MoveToRandomPosition();
            }

            yield return null;
        }

    }

    private void MoveToCapturePoint(CapturePoint capturePoint)
    {
        targetCapturePoint = capturePoint;
        MoveToTarget(capturePoint.transform.position);
        myNavMeshAgent.stoppingDistance = capturePointStoppingDistance;
    }

    private void MoveToRandomPosition()
    {
        float radius = 15f;
        // Picks a random point up to 15 units away, and SamplePosition snaps it to the nearest
        // navmesh point within the same radius using area mask 1.
        Vector3 randomDirection = UnityEngine.Random.insideUnitSphere * radius;
        randomDirection += transform.position;
        NavMeshHit hit;
        NavMesh.SamplePosition(randomDirection, out hit, radius, 1);
        Vector3 targetPos = hit.position;
        myNavMeshAgent.stoppingDistance = capturePointStoppingDistance;
        MoveToTarget(targetPos);
    }

    private void MoveToTarget(Vector3 target)
    {
        StartCoroutine(MoveToTargetCoroutine(target));
    }

    /// <summary>
    /// Stops the agent at once and waits 1.5 seconds, plus one frame if an attack animation is
    /// playing. It then sets Moving, resumes and waits for arrival before stopping. If there is no
    /// agent, it ends after one frame.
    /// </summary>
    private IEnumerator MoveToTargetCoroutine(Vector3 target)
    {
        if (myNavMeshAgent == null)
        {
            yield return null;

        }
        else
        {
            myNavMeshAgent.SetDestination(target);
            myNavMeshAgent.Stop();

            if (myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("attack"))
            {
                yield return null;
            }
            yield return new WaitForSeconds(1.5f);
            myAnimator.SetBool("Moving", true);
            myNavMeshAgent.SetDestination(target);
            myNavMeshAgent.Resume();
            while (!HasReachedDestination())
            {
                yield return null;
            }

            StopMoving();
        }

    }

    //follow target bahavior - includes moving at range if the character is ranged
    private void FollowTarget(Vector3 target)
    {
        // Called every frame of a chase, so the destination follows the moving target.
        if (!myNavMeshAgent.isOnNavMesh)
        {
            return;
        }
        myNavMeshAgent.SetDestination(target);
        if (HasReachedDestination())
        {
            StopMoving();
        }
        else
        {
            // Never resumes movement during an attack animation, so walking doesn't cut attacks
            // off.
            if (myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("attack") || myAnimator.GetBool("Attacking"))
            {
                return;
            }
            // Ranged heroes stop farther away so they can fire from range, while melee heroes
            // close in to adjacent distance.
            if (isRangedHero)
            {
                myNavMeshAgent.stoppingDistance = rangedHeroAttackStoppingDistance;
            }
            else
            {
                myNavMeshAgent.stoppingDistance = adjacentStoppingDistance;
            }
            if (!myAnimator.GetBool("Moving"))
            {
                myAnimator.SetBool("Moving", true);
            }
            myNavMeshAgent.Resume();
        }

    }


    //stop moving
    private void StopMoving()
    {
        if (myAnimator.GetBool("Moving"))
        {
            myAnimator.SetBool("Moving", false);
        }
        myNavMeshAgent.Stop();
    }

    /// <summary>
    /// Returns false when off the navmesh or while a path is still being computed. With
    /// stoppingDistance 4, a remaining distance of 3.5 counts as reached.
    /// </summary>
    private bool HasReachedDestination()
    {
        if (!myNavMeshAgent.isOnNavMesh)
        {
            return false;
        }
        if (!myNavMeshAgent.pathPending && myNavMeshAgent.remainingDistance <= myNavMeshAgent.stoppingDistance)
        {
            return true;
        }
        return false;
    }

    private void CheckEnemiesInRange()
    {
        // Scans the Player and Minion layers, then walks the list backwards so RemoveAt doesn't
        // skip entries. Allies and dead characters are removed, and colliders without a Character
        // are kept.
        enemiesInRange = new List<Collider>(Physics.OverlapSphere(transform.position, checkEnemiesRadius, LayerMask.GetMask("Player") | LayerMask.GetMask("Minion")));

        for (int i = enemiesInRange.Count - 1; i >= 0; i--)
        {
            if (enemiesInRange[i].GetComponent<Character>() == null)
            {
                continue;
            }

            if (enemiesInRange[i].GetComponent<Character>().PlayerTeam() == myHero.PlayerTeam() ||
                enemiesInRange[i].GetComponent<Character>().CurrentHealth <= 0)
            {
                enemiesInRange.RemoveAt(i);
            }

        }
    }

    //ai rotates to target-used for ranged characters usually
    private void RotateTowards(Transform target)
    {
        Vector3 direction = (target.position - transform.position).normalized;
        Quaternion lookRotation = Quaternion.LookRotation(direction);
        // Each frame turns by a fraction deltaTime * rotationSpeed of the remaining angle; at 60
        // fps with speed 5 that is about 8%.
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * rotationSpeed);
    }

    //set in minimap
    private void SetInMinimap(PunTeams.Team botTeam)
    {
        // Only bots on the local player's party team get a minimap marker.
        if (botTeam == PartyManager.team)
        {
            UIManager.Instance.Minimap.AssignMarker(transform);
        }
    }

    //update game data
    private void UpdateGameData()
    {
        // The invariant culture makes "1.5" parse the same way on every system locale; a missing
        // or non-numeric entry makes float.Parse throw.
        attackWaitTime = float.Parse(GameDatabase.GetGameData("BOTS_ATTACK_WAIT_TIME"), System.Globalization.CultureInfo.InvariantCulture);
        checkEnemiesRadius = float.Parse(GameDatabase.GetGameData("BOTS_CHECK_ENEMIES_RADIUS"), System.Globalization.CultureInfo.InvariantCulture);
        rotationSpeed = float.Parse(GameDatabase.GetGameData("BOTS_ROTATION_SPEED"), System.Globalization.CultureInfo.InvariantCulture);
        rangedHeroAttackStoppingDistance = float.Parse(GameDatabase.GetGameData("BOTS_RANGED_HERO_ATTACK_STOPPING_DISTANCE"), System.Globalization.CultureInfo.InvariantCulture);
        adjacentStoppingDistance = float.Parse(GameDatabase.GetGameData("BOTS_ADJACENT_STOPPING_DISTANCE"), System.Globalization.CultureInfo.InvariantCulture);
        chaseDistance = float.Parse(GameDatabase.GetGameData("BOTS_CHASE_DISTANCE"), System.Globalization.CultureInfo.InvariantCulture);
        chaseTime = float.Parse(GameDatabase.GetGameData("BOTS_CHASE_TIME"), System.Globalization.CultureInfo.InvariantCulture);

    }

    //without this the characters slide around
    private void OnAnimatorMove()
    {
        // Sets the agent speed to this frame's root-motion speed; a deltaPosition of 0.05 over
        // 0.0167 s gives about 3 units per second.
        myNavMeshAgent.speed = (myAnimator.deltaPosition / Time.deltaTime).magnitude;
    }

    public void OnPhotonDestroy(PhotonPlayer other)
    {
        // The master replaces a destroyed bot with a new one of the same team, at the same
        // position and rotation.
        if (PhotonNetwork.isMasterClient)
        {
            AIPlayerManager.Instance.SpawnAI(GetComponent<Character>().PlayerTeam(), transform.position, transform.eulerAngles);
        }
    }
    //different when mastercliet switches
    private void OnMasterClientSwitched()
    {
        // The new master re-runs SetupBot and takes ownership; every other client disables its
        // copy and stops its coroutines.
        if (PhotonNetwork.isMasterClient)
        {
            if (GetComponent<Character>().IsCharacterAI())
            {
                SetupBot(GetComponent<Character>().PlayerTeam(), transform.position, transform.eulerAngles);
                photonView.RequestOwnership();
            }
        }
        else
        {
            if (GetComponent<Character>().IsCharacterAI())
            {
                enabled = false;
                GetComponent<NavMeshAgent>().enabled = false;
                StopAllCoroutines();
            }
        }
    }
}
