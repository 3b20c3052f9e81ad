/*
 * Plain classes serialized to and from JSON for the backend calls. Request classes take their
 * values through constructors, and some fill device fields themselves from SystemInfo, the time
 * zone and the system language. Response classes are bare public fields; with Newtonsoft's default
 * settings, as used in EraDB, a JSON key with no matching field is dropped and a field with no key
 * keeps its default. The UUID and bug report requests read EraDB.GameDatabase, so an EraDB must
 * exist when they are built.
 */
using UnityEngine;
using Newtonsoft.Json;

/* Account Stuff */
public class AccountResponse
{
    public string key;
    public string name;
    public int user_id;
    public long expires;
}

public class UUID_Response{
    public string hash;
    public string status;
}

public class AccountRequest
{
    public string email;
    public string name;
    public string password;
    public int type;

    /// <summary>
    /// The user argument is stored as email, so it goes out under email next to name.
    /// </summary>
    public AccountRequest(string user, string name, string pass, int typeValue)
    {
        email = user;
        this.name = name;
        password = pass;
        type = typeValue;
    }
}

/* Status Stuff*/
public class ReadyRequest
{
    public int id;
    public int status;

    /// <summary>
    /// The character argument becomes id and ready becomes status.
    /// </summary>
    public ReadyRequest(int character, int ready)
    {
        id = character;
        status = ready;
    }
}
/// <summary>
/// Has no constructor: callers set only the fields they change, and with default serializer
/// settings the rest go out as null.
/// </summary>
public class UpdateUserRequest
{
    public string name;
    public string new_pass;
    public string current_pass;
    public string email;

}
public class JoinPartyRequest
{
    public int worldid;
    public int characterid;
    public int pcharacterid;
    public string pcharactername;

    /// <summary>
    /// Field names serialize as written, without separators, so the keys are worldid, characterid,
    /// pcharacterid and pcharactername.
    /// </summary>
    public JoinPartyRequest(int world, int character, int pcharacter, string pname)
    {
        worldid = world;
        characterid = character;
        pcharacterid = pcharacter;
        pcharactername = pname;
    }
}
public class StatusRequest
{
    public int id;
    public int world;
    /// <summary>
    /// uID goes out as id and wID as world.
    /// </summary>
    public StatusRequest(int uID, int wID)
    {
        id = uID;
        world = wID;
    }
}
/// <summary>
/// Spelled latinecy and longivity; a reply key has to match these spellings, or the field stays 0.
/// </summary>
public class WorldResponse
{
    public int id;
    public string ipAddress;
    public int port;
    public double latinecy;
    public double longivity;
}

/* Character Stuff */
public class CharacterCreateRequest
{
    public int type;

    public CharacterCreateRequest(int charClass)
    {
        type = charClass;
    }
}
public class CharacterCreateResponse
{
    public int id;

}
public class CharacterDataObj
{
    public int userId;
    public int characterId;
    public int characterType;
    public int level;
}
/// <summary>
/// Holds the character's stored totals; CharacterDataUpdateReq carries the same counters for an
/// update.
/// </summary>
public class CharacterDataInfo
{
    public int characterId;
    public int gold;
    public int experience;
    public int kills;
    public int deaths;
    public int wins;
    public int losses;
    public int medals;
}
public class CharacterDataUpdateReq
{
    /// <summary>
    /// The character goes out under id here, where CharacterDataInfo reads it as characterId.
    /// </summary>
    public int id;
    public int experience;
    public int gold;
    public int kills;
    public int deaths;
    public int wins;
    public int losses;
    public int medals;
}
/// <summary>
/// Wraps one int, so the body is a JSON object with a single id key.
/// </summary>
public class IDRequest
{
    public int id;
    public IDRequest(int ID)
    {
        id = ID;
    }
}
/// <summary>
/// Same content as IDRequest, but sent under the key character_id instead of id.
/// </summary>
public class cIDRequest
{
    public int character_id;
    public cIDRequest(int ID)
    {
        character_id = ID;
    }
}

/* Version Stuff */
public class VersionRequest
{
    public string version;
    public string deviceInfo; 

    /// <summary>
    /// deviceInfo repeats, field by field, the comma-joined string that EraDB.GetDeviceInfo
    /// returns, so both go out in the same form.
    /// </summary>
    public VersionRequest(string version)
    {
        this.version = version;
        this.deviceInfo = SystemInfo.deviceUniqueIdentifier + "," + SystemInfo.deviceType + "," + SystemInfo.deviceModel + "," + SystemInfo.deviceName + "," + SystemInfo.operatingSystem;
    }
}
/* Session Stuff */
public class SessionValidationRequest
{
    public int id;
    public string key;

    /// <summary>
    /// Splits an id,key session string at commas, so 42,abc gives id 42 and key abc. Any other part
    /// count, such as a string without a comma or a key holding a comma, gives id 0 and key none. A
    /// first part that is not an integer makes int.Parse throw.
    /// </summary>
    public SessionValidationRequest(string usersessionkey)
    {
        string[] splitted = usersessionkey.Split(',');
        if (splitted.Length == 2)
        {
            this.id = int.Parse(splitted[0]);
            this.key = splitted[1];
        }
        else
        {
            this.id = 0;
            this.key = "none";
        }
    }
}

/* Unique ID Stuff */

public class UUIDGenerateRequest
{
    public string timezone;
    public string model;
    public string language;
    public string unity_uuid;


    /// <summary>
    /// Every field comes from the device: the model, the standard-time zone name even during
    /// daylight time, the system language name, and the Unity device id with EraDB's manual id
    /// appended.
    /// </summary>
    public UUIDGenerateRequest(int user_id = -1)
    {
        model = SystemInfo.deviceModel;
        timezone = System.TimeZone.CurrentTimeZone.StandardName;
        language = Application.systemLanguage.ToString();
        unity_uuid = SystemInfo.deviceUniqueIdentifier + EraDB.GameDatabase.manualDeviceUniqueIdentifier ;
    }
}

public class UUIDLogin
{
    public string timezone;
    public string model;
    public string language;
    public int user_id;
    public string unity_uuid;
    public string uuid;

    /// <summary>
    /// When no user id is given, user_id is sent as -1.
    /// </summary>
    public UUIDLogin(string ID, int userIdInput = -1)
    {
        uuid = ID;
        user_id = userIdInput;
        model = SystemInfo.deviceModel;
        timezone = System.TimeZone.CurrentTimeZone.StandardName;
        language = Application.systemLanguage.ToString();
        unity_uuid = SystemInfo.deviceUniqueIdentifier + EraDB.GameDatabase.manualDeviceUniqueIdentifier;
    }
}

public class UUIDAccountLinkRequest
{
    public string name;
    public string password;
    public int type;
    public string uuid;

    /// <summary>
    /// Takes the uuid as the third argument and the type as the fourth.
    /// </summary>
    public UUIDAccountLinkRequest(string nameInput, string passwordInput, string ID, int typeInput)
    {
        name = nameInput;
        password = passwordInput;
        type = typeInput;
        uuid = ID;
    }
}

/// <summary>
/// EraDB reads errorMessage from these to build its failure notices.
/// </summary>
public class ErrorResponse
{
    public string className;
    public int httpStatusCode;
    public int errorId;
    public string errorMessage;

    // A refusal's body; an empty body or one that is not JSON gives the status text as its errorMessage.
    public static ErrorResponse Of(HTTP.Response response)
    {
        // Marking each parse error handled keeps a bad body from throwing; when the call yields
        // null, ?? builds a new object that carries the status text.
        return JsonConvert.DeserializeObject<ErrorResponse>(response.Text, new JsonSerializerSettings { Error = (o, a) => a.ErrorContext.Handled = true })
            ?? new ErrorResponse { errorMessage = response.message };
    }
}
public class UserIdResponse
{
    public int userId;
}

public class ErrorReport
{
    public string error;

    /// <summary>
    /// Wraps the report text under the key error.
    /// </summary>
    public ErrorReport(string report)
    {
        error = report;
    }
}

public class BugReport
{
    public string bugtitle;
    public string bug;

    //pre-fill
    public string timezone;
    public string model;
    public string language;
    public int user_id;
    public string unity_uuid;
    public string uuid;

    /// <summary>
    /// The caller supplies the title, text, uuid and user id; the device fields are filled as in
    /// UUIDLogin.
    /// </summary>
    public BugReport(string titleInput, string bugInput, string uuid, int userId)
    {
        bugtitle = titleInput;
        bug = bugInput;
        this.uuid = uuid;
        user_id = userId;
        //pre-fill fields
        model = SystemInfo.deviceModel;
        timezone = System.TimeZone.CurrentTimeZone.StandardName;
        language = Application.systemLanguage.ToString();
        unity_uuid = SystemInfo.deviceUniqueIdentifier + EraDB.GameDatabase.manualDeviceUniqueIdentifier;
    }
}
/* UserData Stuff */
public class UserIDRequest
{
    /// <summary>
    /// Serializes like IDRequest, as a single id key.
    /// </summary>
    public int id;

    public UserIDRequest(int idInput)
    {
        id = idInput;
    }
}
public class UserSaveNameRequest
{
    public string name;

    public UserSaveNameRequest(string nameInput)
    {
        name = nameInput;
    }
}

/* Store Stuff */
public class CurrencyGetResponse
{
    public int rubies;
    public int gold;
}
public class StoreRubyBuyRequest
{
    public int rubiesbought;
    /// <summary>
    /// Only the number of rubies bought is sent, under rubiesbought.
    /// </summary>
    public StoreRubyBuyRequest(int rubiesBoughtInput)
    {
        rubiesbought = rubiesBoughtInput;
    }
}
public class StoreGoldBuyRequest
{
    public int id;
    public int goldbought;
    /// <summary>
    /// Unlike the ruby request, the gold purchase also sends an id beside the amount.
    /// </summary>
    public StoreGoldBuyRequest(int idInput, int goldBoughtInput)
    {
        id = idInput;
        goldbought = goldBoughtInput;
    }
}

/* Social Stuff */
public class InviteFriendRequest
{
    public int id;
    public string sendername;
    public string receiver;

    /// <summary>
    /// The sender is given by id and name, and the receiver by a single string.
    /// </summary>
    public InviteFriendRequest(int idInput, string senderInput, string receiverInput)
    {
        id = idInput;
        sendername = senderInput;
        receiver = receiverInput;
    }
}

public class Message
{
    /// <summary>
    /// Only one code is named, CLAN_INVITE = 3, the same value as EraDB.INVITE_TO_JOIN_CLAN.
    /// </summary>
    public enum MessageType { CLAN_INVITE = 3 }
    public int handled;
    public long createdAt;
    public int type;
    public string fromName; // message display name
    public int fromId;
    public string content;
    public string destination;

    public Message(int typeInput, string destinationInput, string messageInput, int fromIdInput, string fromNameInput, int handledInput)
    {
        type = typeInput;
        destination = destinationInput;
        content = messageInput;
        fromId = fromIdInput;
        fromName = fromNameInput;
        handled = handledInput;
    }
    /// <summary>
    /// Casts the enum to its int code and sets handled to 0, so a CLAN_INVITE message goes out with
    /// type 3.
    /// </summary>
    public Message(MessageType typeInput, string destinationInput, string messageInput, int fromIdInput, string fromNameInput) : this((int)typeInput, destinationInput, messageInput, fromIdInput, fromNameInput, 0) { }

    /// <summary>
    /// Lowercase, so it is separate from object.ToString, and string concatenation or Debug.Log
    /// won't use it. It joins type, destination, content, fromId, fromName and handled with commas
    /// and leaves out createdAt.
    /// </summary>
    public string toString()
    {
        return "" + type + "," + destination + "," + content + "," + fromId + "," + fromName + "," + handled;
    }
}

/* Match Stats Stuff */

public class MatchPlayerNumberGetRequest
{
    public int gametype;

    public MatchPlayerNumberGetRequest(int gametypeInput)
    {
        gametype = gametypeInput;
    }
}
public class MatchPlayerNumberGetResponse
{
    public int players;
}
public class MatchJoinRequest
{
    public int id;
    public int gamemode;

    /// <summary>
    /// The character id goes out under id and the mode under gamemode.
    /// </summary>
    public MatchJoinRequest(int charIDInput, int gamemodeInput)
    {
        id = charIDInput;
        gamemode = gamemodeInput;
    }
}

/* UUID Stuff */
public class LinkedCheckGetResponse
{
    public string hasUUID;
}

/* Inventory Stuff */
public class InventoryGetResponse
{
    public int characterId;
    public int itemId;
}
public class InventoryItemDataResponse
{
    public int itemId;
    public bool active;
    public int categoryId;
    public int itemSlot;
    public string itemName;
    public string description;
    public string className;
    public int itemGrade;
    public int requiredLevel;
    public string baseItemName;
    public int baseItemId;
    public string upgradeItemName;
    public int upgradeItemId;
    public int upgradeCost;
    public int goldValue;
    public string attackType;
    public float attackDamageBasePlusItem;
    public float attackDamageItem;
    public float defenceBonusBasePlusItem;
    public float defenceBonusBaseItem;
    public float attackSpeedBasePlusItem;
    public float attackSpeedBaseItemPercentage;
    public float damagePerSecond;
    public float movementSpeed;
}
/// <summary>
/// The skill record; names such as debuffTachyonStack must match the reply keys as spelled.
/// </summary>
public class InventorySkillDataResponse
{
    public int id;
    public int weaponBinding;
    public string classification;
    public string name;
    public string description;
    public int requiredLevel;
    public int upgradeCost;
    public int goldValue;
    public string attackType;
    public bool canMoveDuringCharge;
    public float minChargeTime;
    public float maxChargeTime;
    public float reactivationDelay;
    public string telegraph;
    public float projectileSpeed;
    public float projectileArmour;
    /// <summary>
    /// minAttackDamage and maxAttackDamage are arrays, so a reply must send them as JSON lists;
    /// without the keys they stay null.
    /// </summary>
    public float[] minAttackDamage;
    public float[] maxAttackDamage;
    public string debuffType;
    public float debuffDamagePerSecond;
    public float debuffPoison;
    public float debuffBurn;
    public float debuffTachyonStack;
    public float debuffSlowDownMultiplier;
    public float debuffRoot;
    public float debuffStun;
    public float debuffKnockBack;
    public float debuffBlind;
    public float debuffSelfDamage;
    public float debuffRedirectionDamage;
    public float debuffVulnerabilityMultiplier;
    public float buffSizeMultiplier;
    public float buffEvasion;
    public float buffArmour;
    public float buffMovementMultiplier;
    public float buffDash;
    public float buffInvulnerable;
    public float buffCooldownReduction;
    public float buffPenetratingBasicAttack;
    public float buffAttackSpeedMultiplier;
    public float buffHealing;
    public float buffStrengthMultiplier;
    public float buffVision;
    public float buffAttackRangeMultiplier;
    public float duration;
    public float cooldownPeriod;
}
public class InventoryBuyRequest
{
    public int id;
    public int weapon;

    public InventoryBuyRequest(int idInput, int weaponInput)
    {
        id = idInput;
        weapon = weaponInput;
    }
}
public class SkillBuyEquipUnequipRequest
{
    public int abilityid;
    public int id;

    public SkillBuyEquipUnequipRequest(int abilityidInput, int idInput)
    {
        abilityid = abilityidInput;
        id = idInput;
    }
}
public class SkillGetResponse
{
    /// <summary>
    /// The reply is an object holding an ids array, not a bare array.
    /// </summary>
    public int[] ids;
}

//POST

public class EmptyPostRequest{ }
