/*
 * Networked hero built on Character and kept in sync through Photon RPCs. A copy owned by another
 * client asks the owner for its state in Awake. The owner answers from its local HeroInventory
 * with LoadHero, which rebuilds health, transform, equipped items and skills on that copy. Skill
 * casts arrive as RPCs that store the running skill in ActiveSkill and its coroutine in
 * ActiveAction, so Interrupt can cancel it. Death scores the kill and schedules a respawn through
 * GameManager, while SetHeroAsBot prepares the same hero for AI control with random gear.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Hero : Character
{
    public static Hero LocalHero;

    public CharacterData data;
    public Skill[] HeroSkills;
    public Weapon RhandWeapon;
    public Weapon LhandWeapon;
    [SerializeField] private Transform _rightWeaponAttachNode;
    [SerializeField] private Transform _leftWeaponAttachNode;

    public int level = 1;
    
    public int exp;
    public int gold;

    /// <summary>
    /// Last skill started by ChargeSkill, CastSkill or CastChargedSkill; Interrupt cancels it.
    /// </summary>
    private SkillComponent ActiveSkill;
    /// <summary>
    /// Coroutine of the current skill run, replaced on each cast.
    /// </summary>
    public IEnumerator ActiveAction;

    private Character _targetedHero;
    public Character TargetedHero
    {
        get { return _targetedHero; } 
        set { _targetedHero = value; }
    }

    private void Awake()
    {
        base.Awake();

        // Only copies owned by another client send the request; the owner replies with LoadHero,
        // sent to this client alone.
        if (!photonView.isMine)
        {
            photonView.RPC("RequestHeroData", photonView.owner);
        }

        // Points the data asset back at this hero.
        data.ownerChar = this;
    }
        
    public void EquipSkillsAndItems()
    {
        // Item slots are indexed by ItemType ordinal, so the loop visits one slot per enum member.
        var itemTypesCount = System.Enum.GetNames(typeof(ItemType)).Length;
        for (var i = 0; i < itemTypesCount; i++)
        {
            if (HeroInventory.Instance().EquippedItems[i] != null)
            {
                if (HeroInventory.Instance().EquippedItems[i].sceneData.itemComponentPrefab.gameObject != null)
                {
                    // Each equipped item gets its own instance of its prefab, which then attaches
                    // itself to this hero through Equip.
                    var newItemGO = Instantiate(HeroInventory.Instance().EquippedItems[i].sceneData.itemComponentPrefab.gameObject) as GameObject;
                    var newItemComponent = newItemGO.GetComponent<ItemComponent>();

                    newItemComponent.item = HeroInventory.Instance().EquippedItems[i];
                    newItemComponent.Equip(this, HeroInventory.Instance().EquippedItems[i]);
                }
            }
        }

        // Skills and the UI registration come only after every item slot has been processed.
        EquipSkills(HeroInventory.Instance().EquippedSkills.GetSkillIDs().ToArray());
        UIManager.Instance.RegisterHero(this);
    }

    public void EquipPreviewItems()
    {
        var itemTypesCount = System.Enum.GetNames(typeof(ItemType)).Length;
        for (var i = 0; i < itemTypesCount; i++)
        {
            if (HeroInventory.Instance().EquippedItems[i] != null)
            {
                if (HeroInventory.Instance().EquippedItems[i].sceneData.itemComponentPrefab.gameObject != null)
                {
                    var newItemGO = Instantiate(HeroInventory.Instance().EquippedItems[i].sceneData.itemComponentPrefab.gameObject) as GameObject;
                    var newItemComponent = newItemGO.GetComponent<ItemComponent>();
                    newItemComponent.item = HeroInventory.Instance().EquippedItems[i];
                    // Only one preview weapon stays visible: the previous one is hidden before the
                    // object returned by Equip replaces it.
                    if (newItemComponent.item.itemType == global::ItemType.Weapon)
                    {
                        if (GameUI.UIHeroInventory.Instance.previewHeroWeapon != null)
                        {
                            GameUI.UIHeroInventory.Instance.previewHeroWeapon.SetActive(false);
                        }
                        GameUI.UIHeroInventory.Instance.previewHeroWeapon = newItemComponent.Equip(this, HeroInventory.Instance().EquippedItems[i]);
                    }
                    else
                    {
                        newItemComponent.Equip(this, HeroInventory.Instance().EquippedItems[i]);
                    }
                }
            }
        }
    }

    public virtual void StartAttack(float attackTime = 0f) { }
    public virtual void EndAttack() { }
    protected IEnumerator FaceEnemy()
    {
        // Runs once per frame until the Attacking animator flag clears; only the owning client
        // turns the hero.
        while (characterAnimator.GetBool("Attacking"))
        {
            if (photonView.isMine && TargetedHero != null)
            {
                var targetPos = TargetedHero.transform.position;
                // Flattening the target height to the hero's keeps the turn around the vertical
                // axis; a target at y 2 seen from y 0 is looked at as if it were at y 0.
                targetPos.y = transform.position.y;
                transform.LookAt(targetPos);
            }
            yield return null;
        }
    }

    [PunRPC]
    protected void LoadHero(int currentHP, Vector3 pos, Vector3 eulerAngles, bool isBot, int[] itemIDs, int[] skillIds)
    {
        CurrentHealth = currentHP;
        transform.position = pos;
        transform.eulerAngles = eulerAngles;

        SetInMinimap();

        // Bots stop after health, transform and minimap; SetHeroAsBot sets up their gear, UI and
        // skin instead.
        if(isBot)
        {
            return;
        }

        var itemTypesCount = System.Enum.GetNames(typeof(ItemType)).Length;
        // A null array gives zero items, and IDs beyond the number of item types are ignored.
        var itemCount = itemIDs == null ? 0 : Mathf.Min(itemTypesCount, itemIDs.Length);
        for (var i = 0; i < itemCount; i++)
        {
            // ID 0 marks an empty slot, which is how RequestHeroData encodes it.
            if(itemIDs[i] > 0)
            {
                var item = DatabaseContainer.Instance.ItemDB.GetItem(itemIDs[i]);

                if (item.sceneData.itemComponentPrefab != null)
                {
                    var newItemGO = Instantiate(item.sceneData.itemComponentPrefab.gameObject) as GameObject;
                    var newItemComponent = newItemGO.GetComponent<ItemComponent>();

                    newItemComponent.item = item;
                    newItemComponent.Equip(this, item);
                }
            }
        }
        EquipSkills(skillIds);

        // The team value minus one picks the sprite, so team value 1 reads index 0.
        uiPlayerBgImage.sprite = UIManager.Instance.TeamHeroBGSrpites[(int)this.PlayerTeam() - 1];
        uiPlayerIconImage.sprite = UIManager.Instance.TeamIconSprites[(int)this.PlayerTeam() - 1];

        Healthbar.SetSprites(this.PlayerTeam());

        uiPlayerLevelText.text = "Lvl " + level;
        uiPlayerNameText.text = photonView.owner.name;

        SetTeamSkin();
    }

    private void EquipSkills(int[] skillIds)
    {
        // Only the shorter of the two arrays is walked; HeroSkills slots past the end of skillIds
        // keep their previous skill.
        var skillCount = skillIds == null ? 0 : Mathf.Min(skillIds.Length, HeroSkills.Length);
        for (var i = 0; i < skillCount; i++)
        {
            HeroSkills[i] = DatabaseContainer.Instance.SkillDB.GetSkill(skillIds[i]);
            // Each skill's component receives its data here, before any cast RPC can run it.
            HeroSkills[i].skillComponent.SetData(HeroSkills[i].skillData);
        }
    }

    [PunRPC]
    protected void RequestHeroData(PhotonMessageInfo info)
    {
        // Runs on the owner: one entry per inventory slot, in slot order, so LoadHero can map each
        // index back to its slot.
        var ItemIds = new List<int>();

        for (var i = 0; i < HeroInventory.Instance().EquippedItems.Length; i++)
        {
            if (HeroInventory.Instance().EquippedItems[i] == null)
            {
                ItemIds.Add(0);
            }
            else
            {
                ItemIds.Add(HeroInventory.Instance().EquippedItems[i].gameData.itemId);
            }
        }

        photonView.RPC(
            "LoadHero",
            info.sender,
            CurrentHealth,
            this.transform.position,
            this.transform.eulerAngles,
            IsCharacterAI(),
            ItemIds.ToArray(),
            HeroSkills.GetSkillIDs().ToArray()
        );

    }

    [PunRPC]
    protected virtual void Attack(PhotonMessageInfo info)
    {
    }

    [PunRPC]
    protected void ChargeSkill(int skillID, PhotonMessageInfo info)
    {
        // Only death blocks charging; stun is checked when the charge is released in
        // CastChargedSkill.
        if (characterAnimator.GetBool("Dead")) return;

        var skillComponent = HeroSkills.GetSkill(skillID).skillComponent as ChargedSkill;
        ActiveSkill = skillComponent;
        ActiveAction = skillComponent.ChargeAbility(this);
        StartCoroutine(ActiveAction);
    }

    [PunRPC]
    protected void CastSkill(byte[] data, PhotonMessageInfo info)
    {
        if (characterAnimator.GetBool("Dead") 
            || characterAnimator.GetBool("Stunned")
            ) return;

        // The payload is a Photon-serialized object array whose first element is the skill ID; the
        // whole array and the send timestamp go to the skill's Action.
        object[] rec = (object[])ExitGames.Client.Photon.Protocol.Deserialize(data);
        var skillID = (int)rec[0];

        ActiveSkill = HeroSkills.GetSkill(skillID).skillComponent;
        ActiveAction = ActiveSkill.Action(this, rec, info.timestamp);
        StartCoroutine(ActiveAction);
    }

    [PunRPC]
    protected void CastChargedSkill(byte[] data, PhotonMessageInfo info)
    {
        // The charge bar and telegraph are cleared before the dead or stunned check, so a blocked
        // release still removes them.
        uiPlayerChargeFillImage.fillAmount = 0;
        tGraph.DeinitializeTelegraph();

        if (characterAnimator.GetBool("Dead") 
            || characterAnimator.GetBool("Stunned")
            ) return;

        object[] rec = (object[])ExitGames.Client.Photon.Protocol.Deserialize(data);
        var skillID = (int)rec[0];

        var chargedSkillComponent = HeroSkills.GetSkill(skillID).skillComponent as ChargedSkill;
        ActiveSkill = chargedSkillComponent;
        ActiveAction = ActiveSkill.Action(this, rec, info.timestamp);
        StartCoroutine(ActiveAction);

        // Remote copies clear the skill's charge animator flag here.
        if (!photonView.isMine)
        {
            characterAnimator.SetBool(chargedSkillComponent.ChargeParameter, false);
        }
    }
        
    public override void Death()
    {
        // The Dead flag guards the whole body, so repeated calls score and respawn only once.
        if (!characterAnimator.GetBool("Dead"))
        {
            // Only the owning client scores the death, so each death is counted once across the
            // room.
            if (photonView.isMine && photonView.owner != null)
            {
                // The opposing team gains 10; the player whose ID matches currentAttackerID, if
                // still in the room list, gains 1.
                TeamExtensions.AddTeamScore(PlayerTeam().OtherTeam(), 10);
                PhotonPlayer otherPlayer = null;
                foreach(PhotonPlayer player in PhotonNetwork.playerList)
                {
                    if(player.ID == currentAttackerID)
                    {
                        otherPlayer = player;
                        break;
                    }
                }
                if(otherPlayer != null)
                {
                    otherPlayer.AddScore(1);
                }
                // Bots record no death and play no death speech.
                if(!IsCharacterAI())
                {
                    photonView.owner.AddDeath();
                    PlayDieSpeech();
                }
            }
                
            // Runs on whichever client dealt the last hit, which may not be the owner.
            if(currentAttackerID == PhotonNetwork.player.ID)
            {
                var playername = "bot";
                if (!IsCharacterAI())
                    playername = photonView.owner.name;
                
                PlayKillSpeech();
                GameManager.Instance.RegisterKill(playername);
            }

            characterAnimator.SetBool("Dead", true);
            characterAnimator.SetBool("Casting", false);
            characterAnimator.ResetTrigger("Attack");

            // Respawn waits GameManager.respawnTime seconds.
            StartCoroutine(ExtensionMethods.DoAfterSeconds(GameManager.Instance.respawnTime, () => { GameManager.Instance.RespawnHero(this); }));
        }
    }

    protected virtual void PlayDieSpeech()
    {

    }

    protected virtual void PlayKillSpeech()
    {

    }

    public virtual void PlayMoveSpeech()
    {

    }

    public override void Interrupt()
    {
        // Unity's object check makes this false for a missing or destroyed component.
        if (ActiveSkill)
        {
            StartCoroutine(ActiveSkill.CancelSkill(this));
        }
    }

    [PunRPC]
    protected virtual void Reset()
    {
        // Bots have no personal score to clear.
        if (!IsCharacterAI())
            photonView.owner.SetScore(0, 0, 0);

        characterAnimator.SetBool("Dead", true);
        characterAnimator.SetBool("Casting", false);
        // Uses a fixed half-second respawn delay instead of GameManager.respawnTime.
        StartCoroutine(ExtensionMethods.DoAfterSeconds(0.5f, () => { GameManager.Instance.RespawnHero(this); }));
    }

    [PunRPC]
    protected virtual void MasterPlayAudioShot(int id)
    {
        SoundManager.Play((SoundManager.Sounds)id, false);
    }

    [PunRPC]
    public void SetHeroAsBot(int team)
    {
        // The team arrives as an int and is narrowed to byte before the enum cast.
        SetCharacterAI((PunTeams.Team)(byte)team);

        SetupBotUI();
        SetupBotEquips();
        SetTeamSkin();

        // Root motion is off for bots, so their movement is not taken from the animation.
        GetComponent<Animator>().applyRootMotion = false;
    }

    public void SetTeamSkin()
    {
        // Only blue changes skin; other teams keep the prefab's default.
        if (PlayerTeam() == PunTeams.Team.blue)
        {
            data.blueSkin.SetSkin(transform);
        }
    }

    private void SetupBotUI()
    {
        uiPlayerBgImage.sprite = UIManager.Instance.TeamHeroBGSrpites[(int)this.PlayerTeam() - 1];
        uiPlayerIconImage.sprite = UIManager.Instance.TeamIconSprites[(int)this.PlayerTeam() - 1];

        Healthbar.SetSprites(this.PlayerTeam());

        CurrentHealth = MaxHealth;
        uiPlayerNameText.text = "Bot";
    }
        
    private void SetupBotEquips()
    {
        // Slot 0 gets one ID from a fixed per-class list, and the other slots stay 0.
        var itemIDs = new int[3];

        // The class is found by component type, and the first matching check wins.
        if (GetComponent<MeleeHero>())
        {
            int[] mShield = { 2, 4 };
            // Random.Range with ints excludes the upper bound, so each list entry is equally
            // likely.
            itemIDs[0] = mShield[UnityEngine.Random.Range(0, mShield.Length)];
            itemIDs[1] = 0;
            itemIDs[2] = 0;
        }
        else if (GetComponent<Huntress>())
        {
            int[] hWeapon = { 75 };
            itemIDs[0] = hWeapon[UnityEngine.Random.Range(0, hWeapon.Length)];
            itemIDs[1] = 0;
            itemIDs[2] = 0;
        }
        else if (GetComponent<Mage>())
        {
            int[] mWeapon = { 38, 39 };
            itemIDs[0] = mWeapon[UnityEngine.Random.Range(0, mWeapon.Length)];
            itemIDs[1] = 0;
            itemIDs[2] = 0;
        }


        var itemTypesCount = System.Enum.GetNames(typeof(ItemType)).Length;
        for (var i = 0; i < itemTypesCount; i++)
        {
            // Zero IDs are skipped as empty slots.
            if (itemIDs[i] > 0)
            {
                var item = DatabaseContainer.Instance.ItemDB.GetItem(itemIDs[i]);
                if (item.sceneData.itemComponentPrefab != null)
                {
                    var newItemGO = Instantiate(item.sceneData.itemComponentPrefab.gameObject) as GameObject;
                    var newItemComponent = newItemGO.GetComponent<ItemComponent>();

                    newItemComponent.item = item;
                    newItemComponent.Equip(this, item);
                }
            }
        }
    }

    public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        // Photon passes the player first and the changed properties second.
        PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
        ExitGames.Client.Photon.Hashtable props = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;
        if (photonView.owner == null) return;

        // Only the owning client's hero, for its own player, updates the local score labels.
        if ((photonView.isMine) && (player.ID == photonView.owner.ID))
        {
            if (props.ContainsKey("score"))
            {
                UIManager.Instance.KillsScore.text = PhotonNetwork.player.GetScore().ToString();
            }
            if (props.ContainsKey("deaths"))
            {
                UIManager.Instance.DeathsScore.text = PhotonNetwork.player.GetDeath().ToString();
            }
            // The match score is recalculated on any property change for that player, not just
            // score or deaths.
            UpdatePlayerMatchScore();
        }
    }

    public void UpdatePlayerMatchScore()
    {
        // Sums kills, personal captures and team captures, each weighted by its LevelsXP constant,
        // and always uses the local player.
        var totalKillPointsScore = PhotonNetwork.player.GetScore() * LevelsXP.KILL_POINTS;
        var totalPlayerCPScore = PhotonNetwork.player.GetScoreCP() * LevelsXP.PLAYER_CAPTURE_POINTS;
        var totalTeamCPScore = PhotonNetwork.player.GetTeam().GetTeamScoreCP() * LevelsXP.TEAM_CAPTURE_POINTS;
        UIManager.Instance.PlayerScore.text = (totalKillPointsScore + totalPlayerCPScore + totalTeamCPScore).ToString();
    }

    private void SetInMinimap()
    {
        // Only heroes on the local party's team get a minimap marker.
        if (PlayerTeam() == PartyManager.team)
            UIManager.Instance.Minimap.AssignMarker(this.transform);
    }
        
    public RangedWeapon GetRangedWeapon()
    {
        // Direct cast, so it throws InvalidCastException when the right-hand weapon is another
        // type; GetMeleeWeapon behaves the same.
        return (RangedWeapon)RhandWeapon;
    }

    public MeleeWeapon GetMeleeWeapon()
    {
        return (MeleeWeapon)RhandWeapon;
    }

    protected bool IsNullOrDestroyed(object obj)
    {
        // ReferenceEquals catches a true null, and Equals(null) also catches a Unity object that
        // was destroyed but is still referenced.
        return object.ReferenceEquals(obj, null) || obj.Equals(null);
    }
}
