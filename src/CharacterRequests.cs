/*
 * Holds plain data classes whose public fields carry request and response values, with
 * constructors that only copy their arguments into those fields. CharacterSaveRequest is the only
 * one with rules of its own: it drops stats that are not positive, takes the match type from the
 * current party when there is one, and can work out a level from an experience total.
 * Newtonsoft.Json serializes public fields by default, so the field names as written are the JSON
 * keys.
 */
using UnityEngine;
using Newtonsoft.Json;

public class CreatePartyRequest
{
    public int character_id;

    public CreatePartyRequest(int idInput)
    {
        character_id = idInput;
    }
}

public class ReferralRequest
{
    public string referral;
    public ReferralRequest(string referral)
    {
        this.referral = referral;
    }
}

public class AddFriendRequest
{
    public int friendId;
    public string action;
    public AddFriendRequest(int friendIdInput, string actionInput)
    {
        friendId = friendIdInput;
        action = actionInput;

    }
}

public class PlayerResponse
{
    public int players;
    public int lobbyPlayers;
    public int matchPlayers;
    public int forumPlayers;
    public int playersFromClanPlayingClanwars;
    public int[] playersPerMatchType;
}

public class PartyResponse
{
    public string party_key;
}

public class InventoryUpgradeRequest
{
    public int id;
    public int itemid;

    public InventoryUpgradeRequest(int idInput, int itemidInput)
    {
        id = idInput;
        itemid = itemidInput;
    }
}

public class ChatMessage
{
    public int channelID;
    public int senderID;
    public string sender;
    public string message;
    public bool isMine;
    /// <summary>
    /// senderID is not set by this constructor, so it stays 0 unless a caller assigns it
    /// afterwards.
    /// </summary>
    public ChatMessage(int channelIdInput, string senderInput, string messageInput, bool isMineInput)
    {
        channelID = channelIdInput;
        sender = senderInput;
        message = messageInput;
        isMine = isMineInput;
    }
}

public class Announcement
{
    public string title;
    public string announcement;
    public string imageLink;
    public string link;
}

public class TestSetRubyRequest
{
    public int rubies;

    public TestSetRubyRequest(int rubiesInput)
    {
        rubies = rubiesInput;
    }
}

public class TestSetGoldRequest
{
    public int id;
    public int gold;

    public TestSetGoldRequest(int idInput, int goldInput)
    {
        id = idInput;
        gold = goldInput;
    }
}

public class TestResetWeaponRequest
{
    public int id;
    public int weapon;

    public TestResetWeaponRequest(int idInput, int weaponInput)
    {
        id = idInput;
        weapon = weaponInput;
    }
}

public class User
{
    public int id;
    public string name;
    public bool online;
    public bool isSelected = false;

    public User(int idInput, string nameInput, bool onlineInput)
    {
        id = idInput;
        name = nameInput;
        online = onlineInput;
    }
}

public class CharacterSaveRequest
{
    public int id;
    public int experience;
    public int gold;
    public int kills;
    public int deaths;
    public int wins;
    public int losses;
    public int medals;
    /// <summary>
    /// The field initializer runs before the constructor body, so level is 1 even when the
    /// constructor returns early.
    /// </summary>
    public int level = 1;
    public int matchType;
    public CharacterSaveRequest(int idInput, int expInput, int goldInput, int killInput, int deathInput, int winInput, int loseInput, int medalsInput)
    {
        // An id of zero or less returns at once and leaves every other field at its default: 0 for
        // the stats, 0 for matchType and 1 for level.
        if (idInput > 0)
            id = idInput;
        else
            return;

        // Stats that are zero or negative are skipped and stay 0. For example, expInput -5 leaves
        // experience at 0.
        if (expInput > 0)
            experience = expInput;
        if (goldInput > 0)
            gold = goldInput;
        if (killInput > 0)
            kills = killInput;
        if (deathInput > 0)
            deaths = deathInput;
        if (winInput > 0)
            wins = winInput;
        if (loseInput > 0)
            losses = loseInput;
        // matchType is copied only when a party manager exists, a current party exists and its
        // matchType is above 0. Otherwise it stays 0.
        if (PartyManager.Instance != null && PartyManager.currentParty != null && PartyManager.currentParty.matchType > 0)
        {
            matchType = PartyManager.currentParty.matchType;
        }
       
        // Unlike the stats above, medals is copied as given, including zero and negative values.
        medals = medalsInput;
    }

    /// <summary>
    /// Starts at level 1 and counts up while exp is strictly greater than HeroData.expForLevel for
    /// the current level, then returns the result without setting the level field. If expForLevel
    /// returned 100 for level 1 and 300 for level 2, exp 100 would return 1 and exp 150 would
    /// return 2.
    /// </summary>
    public int CalcLevel(int exp)
    {
        int tempLevel = 1;

        while(exp > HeroData.expForLevel(tempLevel))
        {
            tempLevel++;
        }

        return tempLevel;
    }
}

public class StoreVerifyInAppRequest
{
    public string productid;
    public string token;
    public string store;

    public StoreVerifyInAppRequest(string idInput, string tokenInput)
    {
        productid = idInput;
        token = tokenInput;
        // store is always set to "android", whatever the caller passes.
        store = "android";
    }
}

public class InventoryGetEquipResponse
{
    public int itemId;
    public int slot;
}

public class InventorySetEquipRequest
{
    public int id;
    public int itemid;
    public int slot;

    public InventorySetEquipRequest(int idInput, int itemIdInput, int slotInput)
    {
        id = idInput;
        itemid = itemIdInput;
        slot = slotInput;
    }
}

public class ClanCreateRequest
{
    public string clan_name;
    public string clan_motto;
    public int type;
    public ClanCreateRequest(string clan_name, string clan_motto, int type)
    {
        this.clan_name = clan_name;
        this.clan_motto = clan_motto;
        this.type = type;
    }
}

public class ClanEditRequest
{
    public string clan_name;
    public string clan_motto;
    public int clan_type;
    /// <summary>
    /// Only clan_name is set here. clan_motto stays null and clan_type stays 0 unless they are
    /// assigned afterwards.
    /// </summary>
    public ClanEditRequest(string clan_name)
    {
        this.clan_name = clan_name;
    }


}

public class ClanRequestJoinRequest
{
    public int clan_id;
    public ClanRequestJoinRequest(int clan_id)
    {
        this.clan_id = clan_id;
    }
}

public class InviteToClanRequest
{
    public string username;
    public InviteToClanRequest(string username)
    {
        this.username = username;
    }
}

public class ResultStringResponse
{
    public string result;
}

public class Challenge
{
    public int type;
    public string taskId;
    public long secondsLeft;
    public int count;
    public string description;
    public string statDescription;
}

public class RewardChallengeGetResponse
{
    public Challenge currentChallenge;
    public int availableChests;
    public long secondsUntilNextTask;
}

public class RewardChallengeCompleteRequest
{
    public int charId;
    public string taskId;

    public RewardChallengeCompleteRequest(int charId, string taskId)
    {
        this.charId = charId;
        this.taskId = taskId;
    }
}
public class RewardChestUnlockRequest
{
    public int charId;

    public RewardChestUnlockRequest(int charId)
    {
        this.charId = charId;
    }
}

public class RewardChestUnlockResponse
{
    public int rubiesGiven;
    public int goldGiven;
    public int expGiven;
}
