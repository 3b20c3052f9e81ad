/*
 * Base for every combatant synchronised over Photon: it holds health and status flags, resolves
 * which team it fights for, and applies damage and states through RPCs that every client runs.
 * Attacks flow from RequestHit or RequestApplyStatus into the Damage or SetCharacterState RPC.
 * Damage delays its effect until the shared network impact time, and SetCharacterState resets an
 * animator bool after a duration. Health changes go through CurrentHealth, which clamps, refreshes
 * the health bar and triggers Death at zero. HitCharacters and TargetNearEnemy query physics
 * overlap spheres to find characters around this one.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Character : Photon.MonoBehaviour
{
    public enum StatusEffects { Poison, Bleed, SlowSpeed, SlowAttack, Freeze, Frenzy };

    public UITelecast tGraph;
    public Animator characterAnimator;
    /// <summary>
    /// Set by Damage to the attacker of the most recent applied hit, just before health drops.
    /// </summary>
    protected int currentAttackerID;
    [SerializeField]
    public UIHealthbar Healthbar;
    public UITextView uiText;
    public UIHeroStatusEffects uiStatusBar;
    public UnityEngine.UI.Image uiPlayerIconImage;
    public UnityEngine.UI.Image uiPlayerBgImage;
    public UnityEngine.UI.Image uiPlayerTabImage;
    public UnityEngine.UI.Image uiPlayerChargeFillImage;
    public UnityEngine.UI.Text uiPlayerNameText;
    public UnityEngine.UI.Text uiPlayerLevelText;

    bool isCharacterAI = false; //Whether this controlled by a PlayerAI

    /// <summary>The player's current health. If 0 or less, the player has died.</summary>
    private int _currentHealth = 100;
    /// <summary>The player's maximum health, which _currentHealth will not exceed</summary>
    public int MaxHealth = 100;

    private PunTeams.Team _aiPlayerTeam = PunTeams.Team.none; //AI Player team

    //Statuses
    public Dictionary<int, bool> statusEffects;

    /// <summary>
    /// The setter clamps into 0..MaxHealth: with MaxHealth 100, assigning 130 stores 100, and
    /// assigning -5 stores 0 and calls Death. Every assignment, including a clamped one, refreshes
    /// the health bar when one is attached.
    /// </summary>
    public int CurrentHealth
    {
        get { return _currentHealth; }
        set
        {
            if (value > MaxHealth)
            {
                _currentHealth = MaxHealth;
            }
            else if (value <= 0)
            {
                _currentHealth = 0;
                // Runs on every assignment of zero or less, so Death can be reached again on an
                // already dead character; it guards against this with the Dead animator flag.
                Death();
            }
            else
            {
                _currentHealth = value;
            }
            if (Healthbar != null)
            {
                Healthbar.SetHealth(_currentHealth, MaxHealth);
            }
        }
    }

    protected void Awake()
    {
        // Must run before health is set, so that a subclass override that reads its health from
        // the game database has already replaced MaxHealth; otherwise health would start at the
        // field default.
        UpdateGameData();

        CurrentHealth = MaxHealth;

        statusEffects = new Dictionary<int, bool>
        {
            { (int)StatusEffects.Poison, false },
            { (int)StatusEffects.Bleed, false },
            { (int)StatusEffects.SlowSpeed, false },
            { (int)StatusEffects.SlowAttack, false },
            { (int)StatusEffects.Freeze, false },
            { (int)StatusEffects.Frenzy, false }
        };
    }

    //Player's team
    public virtual PunTeams.Team PlayerTeam()
    {
        // AI characters use the team given to SetCharacterAI; human characters read the team of
        // the Photon player owning this view.
        if (isCharacterAI)
            return GetAITeam(); //AI Path
        else
            return photonView.owner.GetTeam();
    }

    //AI Team
    private PunTeams.Team GetAITeam()
    {
        return _aiPlayerTeam;
    }

    //Player Type
    public void SetCharacterAI(PunTeams.Team team)
    {
        isCharacterAI = true;
        _aiPlayerTeam = team;
    }
    public void SetCharacterHuman()
    {
        isCharacterAI = false;
    }
    public bool IsCharacterAI()
    {
        return isCharacterAI;
    }

    /// <summary>
    /// Overridable function called when the chracter dies.
    /// </summary>
    public virtual void Death()
    {
        // Only the owning client flips the animator into the dead state, and only once; casting is
        // cleared at the same time.
        if(!characterAnimator.GetBool("Dead") && photonView.isMine)
        {
            characterAnimator.SetBool("Dead", true);
            characterAnimator.SetBool("Casting", false);
        }
    }

    /// <summary>
    /// Overridable function called when the chracter interupted.
    /// </summary>
    public virtual void Interrupt()
    {
    }

    /// <summary>
    /// Request for player to be damaged from origin with impacttime with attackerID
    /// Will launch an RPC
    /// </summary>
    public virtual void RequestHit(int damage, double impactTime, int attackerID)
    {
        // Sent to all clients, including this one, so each applies the same damage at the same
        // network impact time.
        photonView.RPC("Damage", PhotonTargets.All, damage, impactTime, attackerID);
    }

    /// <summary>
    /// Request for player to apply a status to this character
    /// Which also sets the specific animation
    /// </summary>
    public virtual void RequestApplyStatus(string status, float duration)
    {
        // Non-positive durations are dropped here before any network call, and again in the RPC
        // itself.
        if (duration <= 0)
        {
            return;
        }
        photonView.RPC("SetCharacterState", PhotonTargets.All, status, duration);
    }

    /// <summary>
    /// ApplyState(string, float) of this character 
    /// Called by Request
    /// </summary>
    [PunRPC]
    public virtual void SetCharacterState(string state, float duration)
    {
        if (duration <= 0)
        {
            return;
        }

        // The state string is used directly as an animator bool parameter name. If a second call
        // for the same state arrives before the first has ended, the bool is reset when the first
        // timer fires.
        characterAnimator.SetBool(state, true);

        //Reset it after the duration is over
        StartCoroutine(
            ExtensionMethods.DoAfterSeconds(
            duration,
            () => { characterAnimator.SetBool(state, false); }
            ));
    }

    /// <summary>
    /// Player's damage function. Called by RPC.
    /// </summary>
    [PunRPC]
    public virtual void Damage(int amount, double impactTime, int attacker)
    {
        // impactTime is in Photon network time: with impactTime 12.50 and network time 12.20 the
        // hit lands 0.3 seconds later, and a time that has already passed is clamped so the hit
        // applies at once.
        float secondsUntilImpact = (float)(impactTime - PhotonNetwork.time);
        if (secondsUntilImpact < 0)
            secondsUntilImpact = 0;

        StartCoroutine(
            ExtensionMethods.DoAfterSeconds(
            secondsUntilImpact,
            () => { 
            currentAttackerID = attacker;
            CurrentHealth -= amount;
            // After the setter this works out to the negated amount, so 10 damage shows -10 and an
            // amount of -10 shows 10.
            int impact = CurrentHealth - (CurrentHealth + amount);
            if (amount < 0)
                uiText.PushText(impact);
            else
                uiText.PushText(impact);
            }
            ));
    }

    /// <summary>
    /// Determines whether this instance of character hits enemy characters.
    /// </summary>
    /// <returns><c>true</c> if this instance hits enemy characters; otherwise, <c>false</c>.</returns>
    /// <param name="origin">Origin.</param>
    /// <param name="hitRadius">Spherical OrthographicRadius to determine hits.</param>
    /// <param name="team">Character's Team.</param>
    /// <param name="Hits">If less hit than specified, it will return empty. False if Hits empty, True otherwise.</param>
    /// <param name="facingDir">Facing direction. 1 if same direction, -1 if not</param>
    /// <param name="allied">Whether hitting allies or not</param>
    public bool HitCharacters(Vector3 origin, float hitRadius, PunTeams.Team team, out List<Character> Hits, float facingDir = -1.1f, bool allied = false)
    {
        List<Character> hit = new List<Character>();

        //Determine any characters hit via a sphere cast
        int layerMask = LayerMask.GetMask("Player") | LayerMask.GetMask("Minion");
        // Only colliders on the Player and Minion layers are considered.
        Collider[] cols = Physics.OverlapSphere(origin, hitRadius, layerMask);

        for (int i = 0; i < cols.Length; i++)      // iterate through found objects
        {
            if (cols[i].GetComponent<Character>())
            {
                Character hitCharacter = cols[i].GetComponent<Character>();
                // With allied false only characters on other teams pass, and with allied true only
                // those on this team pass; dead characters are always skipped.
                if ((hitCharacter.PlayerTeam() != team && allied) || (hitCharacter.PlayerTeam() == team && !allied) || hitCharacter.characterAnimator.GetBool("Dead"))
                    continue;

                Vector3 impactDir = transform.TransformDirection(Vector3.forward); //dir of impact
                Vector3 dirToObject = (cols[i].transform.position - transform.position).normalized; //dir to object
                // Both vectors are unit length, so dot runs from -1 directly behind to 1 straight
                // ahead. The default facingDir of -1.1 therefore accepts every direction, while 0
                // keeps only the front half.
                float dot = Vector3.Dot(impactDir, dirToObject); //get angle between attack impact dir and dir to hit obj

                // The Contains check keeps a character with several colliders in the sphere from
                // being listed twice.
                if (dot > facingDir && !hit.Contains(hitCharacter))  // if a hit
                {
                    hit.Add(hitCharacter);
                }
            }
        }
        Hits = hit;
        return hit.Count > 0;
    }

    /// <summary>
    /// Determiness whether a character is near a target
    /// </summary>
    /// <returns><e>true</e> if this instance hits enemy characters; otherwise, <e>false</e>.</returns>
    /// <param name="target">Nearest enemy character</param>
    /// <param name="distance">Maximum Distance to target</param>
    public bool TargetNearEnemy(out Character target, float distance = 2.5f)
    {
        // Unlike HitCharacters, this overlap has no layer mask, so any collider carrying a
        // Character counts.
        Collider[] cols = Physics.OverlapSphere(transform.position, distance);
        Character closest = this;
        // Starts as the minimum alignment and is raised to each accepted dot, so the result is the
        // enemy most directly in front, not the closest by distance. A dot of 0.6 is roughly a 53
        // degree cone either side of forward.
        float facingDir = 0.6f; // minimum dot product

        for (int i = 0; i < cols.Length; i++)      // iterate through found objects
        {
            if (cols[i].transform != transform && cols[i].GetComponent<Character>() && cols[i].GetComponent<Character>().PlayerTeam() != PlayerTeam() 
                && !cols[i].GetComponent<Character>().characterAnimator.GetBool("Dead"))
            {
                Vector3 impactDir = transform.TransformDirection(Vector3.forward); //dir of impact
                Vector3 dirToObject = (cols[i].transform.position - transform.position).normalized; //dir to object
                float dot = Vector3.Dot(impactDir, dirToObject); //get angle between attack impact dir and dir to hit obj

                if (dot > facingDir)  // if a hit
                {
                    facingDir = dot;
                    closest = cols[i].GetComponent<Character>();
                }
            }
        }
        target = closest;
        // When no enemy qualifies, target is this character itself and the result is false.
        return closest != this;
    }

    /// <summary>
    /// Overridable function called when updating players data
    /// </summary>
    protected virtual void UpdateGameData()
    {
    }
}
