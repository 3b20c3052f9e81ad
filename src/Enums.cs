// The game's small enums. Numbers are given where the code or the server reads them as ints.

/// <summary>Equip slots: EquippedItems and the item id arrays are indexed by it.</summary>
public enum ItemType { Weapon = 0, Armor = 1 }

public enum ItemPurchaseStatus { UNKNOWN, CAN_UPGRADE, CANNOT_UPGRADE, MAX_LEVEL, CAN_BUY, CANNOT_BUY }

public enum SkillPurchaseStatus { UNKNOWN, BOUGHT, CANNOT_BUY_ITEM, CANNOT_BUY_LEVEL, CAN_BUY }

public enum TelegraphFillType { Scale, ScaleForward, ScaleForwardAspectRatio, Static }

/// <summary>Message.type values (EraDB's message constants); an _X value is the expanded form.</summary>
public enum MType { STANDART = 0, INVITE_CLAN = 3, REQUEST_CLAN = 4, REQUEST_CLAN_X = -4, JOINED_CLAN = 5 }

/// <summary>Message.type values of the invite and friend messages; an X value is the expanded form.</summary>
public enum MessageCategory
{
    BATTLE_INVITE_MESSAGE = 1, BATTLE_INVITEX_MESSAGE = -1,
    ADDFRIEND_MESSAGE = 2, ADDFRIENDX_MESSAGE = -2,
    CLAN_INVITE_MESSAGE = 3, CLAN_INVITEX_MESSAGE = -3
}

public enum CurrencyType { GOLD, RUBY }

public enum ClanDescriptionType { MY_CLAN, OTHER_CLAN }

/// <summary>The lobby's screens, in the order of MainLobbyView's screen and toggle lists.</summary>
public enum LobbyScreenType { HEROES = 0, BATTLE = 1, SHOP = 2, SOCIAL = 3, SETTINGS = 4 }

public enum CreateEditMode { CREATE = 0, EDIT = 1 }

public enum ShopWeaponItemType { UPGRADE, CANNOT_UPGRADE, BUY, CANNOT_BUY, MAXED }

public enum ShopSkillItemType { BOUGHT, BUY, CANNOT_BUY_ITEM, CANNOT_BUY_LEVEL }

public enum ShopSectionType { GOLD_SECTION, RUBY_SECTION }

public enum SocialSectionType { CLAN_SECTION }

public enum InGameAchievmentType { SingleKill, DoubleKill, TripleKill, UltraKill, Rampage, CapturePoint }

public enum LevelUpIconType { GEAR, SKILL }

public enum RequestType { GET, POST }

public enum NotificationAnimState { NONE, SHOWING, SHOWN, HIDING }

/// <summary>Leagues by medals, in the order of Medals' league configs.</summary>
public enum LeagueType { BRONZE = 0, SILVER = 1, GOLD = 2, SAPPHIRE, EMERALD, RUBY, DIAMOND, MYSTIC, ONYX }

/// <summary>Indexes Reward's mode screens.</summary>
public enum RewardStatus { LOCKED = 0, UNLOCKED = 1, UNAVAILABLE = 2 }

/// <summary>The server's daily challenge type numbers.</summary>
public enum DailyChallengeType { NONE = 0, KILL_OPPONENTS = 1, PLAY_MATCHES = 2, WIN_MATCHES = 3 }

public enum ProjectileType { HuntressArrow, MageSpell }

public enum FillType { Bottom, Center, Reverse }

/// <summary>AIPlayer picks one at random from 0 and 1: Capture stops chasing to take points.</summary>
public enum AIPlayStyle { Capture = 0, Hunt = 1 }
