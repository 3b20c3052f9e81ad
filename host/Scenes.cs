// The game's scenes and prefabs as data: objects by the components they hold (type names) and a few serialized values;
// the engine wires every other reference they hold.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// Turns the spec strings below into engine objects. Register indexes every engine-object type by
/// its simple name, builds each prefab and hero template at once, and gives each scene a closure
/// that builds its objects only when the scene loads. Every spec goes through Fill, which names the
/// object, adds its components and feeds the JSON to the first component through FieldsOnly. Inside
/// that JSON, ObjectConverter resolves references and builds nested objects with Build, which
/// records each one by name in named. The static owner tells the converter which object a "." or
/// "=" refers to, and types must be filled before any spec is read.
/// </summary>
public static class Scenes
{
    // An object: "-Name: TypeA !TypeB @x,y,z #Layer {json}" ('-' builds it inactive; without a name it is named after its first
    // type): its components ('!' adds one disabled), its local position, its layer, and the JSON of the first one's serialized fields,
    // where an engine object is "=object" (a part below or a line, built under it), "." the object itself, a number the data
    // asset of that id, a resource path, or null (a reference the scene leaves empty).
    static readonly Dictionary<string, string[]> SceneRoots = new Dictionary<string, string[]>
    {
        ["Login"] = new[]
        {
            "EraDB", "LoginSceneController", "DatabaseContainer", "HeroData", "HeroInventory",
            "PartyManager", "ChatManager", "ClanManager",
            "BattleObjectiveHandler {'_stages':[{'id':0,'title':'Skirmish','description':'Two teams fight for the capture points.','sprite':'stage_skirmish'},"
                + "{'id':1,'title':'Clan War','description':'Your clan against another clan.','sprite':'stage_clanwar'},"
                + "{'id':2,'title':'Ranked','description':'Win medals to climb the leagues.','sprite':'stage_ranked'}]}",
            "RewardManager", "Options", "SoundManager {'AudioSourceObject':'Audio/AudioSourceController'}", "AudioSettings {'_poolObjPrefab':'Audio/SoundPoolObj'}", "LogReporter",
            "UINotification Canvas CanvasGroup", "EventSystem", "Camera AudioListener", "LobbyDebugAPI",
        },
        ["ArenaTemplate"] = new[]
        {
            "GameManager: SpawnPoints GameManager PhotonView {'RedSpawnPoints':[{'x':-30,'y':0,'z':0}],'BlueSpawnPoints':[{'x':30,'y':0,'z':0}]}",
            "SceneBundleManager", "AIManager PhotonView {'redNexus':'=RedNexus','blueNexus':'=BlueNexus','NPCDatabase':[{'nObject':'NPC/Minion','nType':'MeleeMinion'},"
                + "{'nObject':'NPC/Minion','nType':'RangedMinion'},{'nObject':'NPC/HealingCrystal','nType':'HealingCrystal'}]}",
            "AIPlayerManager PhotonView {'capturePoints':['=PointA','=PointB','=PointC']}",
            "HeroCamera Camera AudioListener", "TelegraphManager", "PerformanceManager",
            "EventSystem",
        },
        ["Arena"] = new string[0],
    };

    // The scene's UI: its canvas, then the objects under it.
    static readonly Dictionary<string, string[]> SceneCanvas = new Dictionary<string, string[]>
    {
        ["Login"] = new[]
        {
            "Canvas: UILobbyController Canvas CanvasScaler",
            "TopPanel", "MenuController", "UIHeroCustomizeMenu {'_medals':'=Medals','itemBadge':['badge_equipped','badge'],'SkillPreviewObj':'=SkillPreview','charList':'=CharList'}",
            "MainLobbyView {'_lobbyMainToggles':['=LobbyToggle','=LobbyToggle','=LobbyToggle','=LobbyToggle','=LobbyToggle'],"
                + "'_lobbyScreenList':['=HeroesScreen: CharactersPanel','=BattleScreen','=ShopScreen','=SocialScreen','=-SettingsScreen: SettingsPanel']}",
            "LoadScreen", "UIConfirmPanel", "UIHeroInventory {'previewHero':null,'tabButtonGroup':'=HeroTabs','ItemGrid':'=ItemGrid: UIItemButtonGroup',"
                + "'SkillGrid':'=SkillGrid: UISkillButtonGroup','ItemSlotPrefab':'UI/ItemSlot','SkillSlotPrefab':'UI/SkillSlot',"
                + "'equipBgSprites':['slot','slot_equipped','slot_empty'],'equippedSkillBgs':['=SkillBg0: Image','=SkillBg1: Image','=SkillBg2: Image'],'equippedSkillIcons':['=SkillIcon0: Image','=SkillIcon1: Image','=SkillIcon2: Image'],"
                + "'miniEquippedSkillBgs':['=MiniSkillBg0: Image','=MiniSkillBg1: Image','=MiniSkillBg2: Image'],'miniEquippedSkillIcons':['=MiniSkillIcon0: Image','=MiniSkillIcon1: Image','=MiniSkillIcon2: Image'],"
                + "'previewRawImages':['=PreviewImage0: RawImage','=PreviewImage1: RawImage'],'equippedSkillDropTargets':['=SkillDrop0','=SkillDrop1','=SkillDrop2']}",
            "UIHeroCreationWindow: ScrollerClassList UIHeroCreationWindow {'cellViewClassBtnPrefab':'UI/MenuClassBtn','scroller':'=ClassScroller: ScrollSnapRect'}", "VersionNumber", "-UIBadVersionPanel",
            "MediaPlayerCtrl", "AnnouncementWindow", "NewsPanel", "-UIPanelChat {'channelPrefab':'UI/ChatChannel','messagePrefab':'UI/ChatMessage','myMessagePrefab':'UI/ChatMyMessage'}",
            "UICharacterMenu {'charButtonPrefab':'UI/MenuCharBtn','SkillPreviewObj':'@SkillPreview','statusLbl':'=statusLbl: Text Animator'}",
            "UIMenuInventory {'itemMiniPrefab':'UI/ItemMini','skillMiniPrefab':'UI/SkillMini'}",
            "UIHeroesPreviewer Animator {'heroPositions':['=HeroPos0','=HeroPos1','=HeroPos2']}",
            "Reward {'_modeScreens':['=LockedScreen:','=-UnlockedScreen:','=-UnavailableScreen:'],'_openChest':'=-OpenChest: OpenChestAnim Image Animator'}", "-RewardUnlockDialog Animator",
            "UnityAds {'androidGameId':'arena'}",
            "BattleStartNotice", "-InvitePartyMember",
            "-BattleRecap {'_summary':'=Summary','_capitolLineup':'=Lineup','_wildlingsLineup':'=Lineup'}", "-BattleMatchStarting {'partyLineup':'=Lineup','partyLineupOpponent':'=Lineup'}", "-BattleLevelUpDialog", "-RateBadScreen", "-RateGameDialog",
            "-BattleTutorialDialog", "-BugReportDialog", "-SocialSharePromotion {'shareImage':'UI/ShareImage'}",
            "-LinkEraDialog", "-LinkFacebookDialog", "-EmailEraDialog", "-PasswordEraDialog", "-UIReferalScreen {'usernameField':'=ReferralInputField: InputField Text {\"m_TextComponent\":\".\"}'}", "-UIChangeUsername {'usernameField':'=UsernameInputField: InputField Text {\"m_TextComponent\":\".\"}'}",
            "-AddFriendDialog", "-InvitePartyMember", "-InviteClanMember", "SocialChatMessagePopup", "SocialFriendMessagePopup", "-SocialFriendsSection {'_cellPrefab':'UI/SocialFriendCell'}",
            "SocialChatSection {'_socialChatCellPrefab':'UI/SocialChatCell'}", "SocialChatSendMessage", "SocialInboxSection {'_cellPrefab':'UI/SocialInboxCell'}",
            "SocialPopupNotification {'_popup':'=Popup','leftButton':'@Left','rightButton':'@Right','subjectText':'@Subject','messageTypeIcon':'@TypeIcon'}",
            "StandartMessageController", "AddFriendMessageController {'_ctrlGameObjects':['@AddFriendDialog']}", "AddFriendXMessageController {'_ctrlGameObjects':['@AddFriendDialog']}",
            "InviteBattleMessageController", "InviteBattleXMessageController", "InviteClanMessageController {'_ctrlGameObjects':['@SocialInboxSection']}",
            "InviteClanXMessageController {'_ctrlGameObjects':['@SocialInboxSection']}", "RequestClanMessageController", "RequestClanXMessageController",
            "JoinedClanMessageController", "JoinedClanXMessageController",
            "-NoGoldDialog", "-NoRubiesDialog", "-ShopWeaponBuyConfirm {'_noGoldDialog':'@NoGoldDialog'}", "-ShopWeaponUpgradeConfirm {'_noGoldDialog':'@NoGoldDialog'}",
            "UIItemDetails {'pointers':['=Pointer:']}", "UIItemDetailsMini {'popup':'=MiniPopup: UIItemDetailsMiniPopup PopupEventHandler','pointers':['=Pointer:','=Pointer:']}",
            "-ShopSkillBuyConfirm {'_noGoldDialog':'@NoGoldDialog'}", "-CreateEditClanDialog {'_createEditButton':'=SaveButton: Button Text'}", "-JoinClanDialog",
        },
        ["ArenaTemplate"] = new[]
        {
            "Canvas CanvasScaler",
            "UIManager {'Minimap':'=Minimap'}", "UIInGameAnnouncement",
            "AttackButton: UIAbilityButton Button {'Action':'Attack'}", "Skill1Button: UIAbilityButton Button {'Action':'Skill1'}",
            "Skill2Button: UIAbilityButton Button {'Action':'Skill2'}", "Skill3Button: UIAbilityButton Button {'Action':'Skill3'}", "UIPauseButton", "leaveButton",
            "UIConfirmPanel", "InGameDisconnectScreen",
        },
        ["Arena"] = new[] { "Canvas" },
    };

    // Objects built where a JSON names them ("=name"); "spec | child | child" builds children under the first.
    static readonly Dictionary<string, string> Parts = new Dictionary<string, string>
    {
        ["Medals"] = "Medals {'_medalIcons':['=BronzeIcon:','=SilverIcon:','=GoldIcon:','=SapphireIcon:','=EmeraldIcon:','=RubyIcon:','=DiamondIcon:','=MysticIcon:','=OnyxIcon:']}",
        ["Lineup"] = "PartyLineup {'_itemList':['=LineupItem','=LineupItem','=LineupItem','=LineupItem']}",
        ["LineupItem"] = "PartyLineupItem {'_memberIcon':'=MemberIconLineup {\"_iconHeads\":[\"=Head0: Image\",\"=Head1: Image\",\"=Head2: Image\"]}'}",
        ["Summary"] = "RecapSummary {'watchVideoButton':'=WatchVideo: Button Animator Image','_extraText':'=-ExtraText: Text','_capitolScores':['=RecapSummaryScore','=RecapSummaryScore','=RecapSummaryScore','=RecapSummaryScore'],"
            + "'_wildlingsScores':['=RecapSummaryScore','=RecapSummaryScore','=RecapSummaryScore','=RecapSummaryScore']} | Continue: RecapProgression Button {'_points':null,'_medals':null,'_xp':null,'_coins':null}",
        ["Minimap"] = "UIMinimap {'otherPlayersMarker':['=Marker0:','=Marker1:','=Marker2:'],'mapSize':{'x':256,'y':256},'sceneSize':{'x':100,'y':100}}",
        ["RedNexus"] = "RedNexus: Nexus PhotonView Animator SphereCollider @-40,0,0 #Minion {'ownerTeam':'red','characterAnimator':'.','uiText':'=HitTexts: UITextView {\"textPrefab\":\"UI/HitText\"}'}",
        ["BlueNexus"] = "BlueNexus: Nexus PhotonView Animator SphereCollider @40,0,0 #Minion {'ownerTeam':'blue','characterAnimator':'.','uiText':'=HitTexts: UITextView {\"textPrefab\":\"UI/HitText\"}'}",
        ["PointA"] = "PointA: CapturePoint PhotonView @0,0,-20 {'NPCToSpawn':'MeleeMinion'}", ["PointB"] = "PointB: CapturePoint PhotonView @0,0,0 {'NPCToSpawn':'HealingCrystal'}",
        ["PointC"] = "PointC: CapturePoint PhotonView @0,0,20 {'NPCToSpawn':'RangedMinion'}",
        ["HeroTabs"] = "UITabButtonGroup {'buttons':['=Tab0','=Tab1','=Tab2'],'tabPanels':['=ItemsPanel:','=-StatsPanel:','=-SkillsPanel:'],'normalSprites':['tab','tab','tab']}",
        ["BattleScreen"] = "BattleScreen: BattlePanel2 {'_partyView':'=PartyView'}",
        ["PartyView"] = "PartyView {'_itemList':['=PartySlot','=PartySlot','=PartySlot','=PartySlot'],"
            + "'joinDialog':'=-JoinDialog: JoinPartyDialog','detailsPopup':'=-MemberDetails: PartyMemberDetails'}",
        ["PartySlot"] = "PartyItem {'_memberIcon':'=MemberIcon'}",
        ["HeroPos0"] = "HeroPos0: | HeroModel0: CharacterRotater", ["HeroPos1"] = "HeroPos1: | HeroModel1: CharacterRotater",
        ["HeroPos2"] = "HeroPos2: | HeroModel2: CharacterRotater",
        ["CharList"] = "CharList: ScrollerCharList {'scroller':'=CharScroller: ScrollSnapRect'}",
        ["SkillPreview"] = "SkillPreview: Animator" + string.Concat(Enumerable.Range(0, 10).Select(i => " | Skill" + i + ": UISkillPreview")),
        ["SkillDrop0"] = "SkillDrop0: UIDropTarget UIEquipIcon {'myTarget':'Skill1'}", ["SkillDrop1"] = "SkillDrop1: UIDropTarget UIEquipIcon {'myTarget':'Skill2'}",
        ["SkillDrop2"] = "SkillDrop2: UIDropTarget UIEquipIcon {'myTarget':'Skill3'}",
        ["ShopScreen"] = "-ShopScreen: ShopPanel {'_sections':['=GoldSection:','=-RubySection:']}"
            + " | ShopWeaponSection {'scroller':'=WeaponScroller: EnhancedScroller','_weaponItemPrefab':'UI/ShopWeaponItem'}"
            + " | ShopSkillSection {'scroller':'=SkillScroller: EnhancedScroller','_skillItemPrefab':'UI/ShopSkillItem'}",
        ["SocialScreen"] = "-SocialScreen: SocialCenters | SocialPanel {'_sections':['=ClanSection']}",
        ["Popup"] = "-Popup: | Left: Button Text | Right: Button Text | Subject: Text | TypeIcon: Image",
        ["Tab0"] = "UITabButton Button {'id':0}", ["Tab1"] = "UITabButton Button {'id':1}", ["Tab2"] = "UITabButton Button {'id':2}",
        ["ClanSection"] = "SocialClanSection {'_clanLeaderboard':'=ClanLeaderboard','_clanDescription':'=ClanDescription'}",
        ["ClanLeaderboard"] = "SocialClanLeaderboard {'_clanButtons':['=ViewMyClanButton:','=CreateJoinButtons:'],"
            + "'_firstText':'=RankHeader: Text','_secondText':'=NameHeader: Text','_thirdText':'=MedalsHeader: Text','_fourthText':'=MembersHeader: Text'}",
        ["InboxCell"] = "SocialInboxCellView {'mainButton':'=MainButton: Button Text','leftButton':'=LeftButton: Button Text','rightButton':'=RightButton: Button Text'}",
        ["ClanDescription"] = "SocialClanDescription {'_clanButtons':['=MyClanButtons:','=OtherClanButtons:','=JoinButton:','=RequestButton:']}",
    };

    // Prefabs loaded by name, each after the prefabs it names; a hero is named after its class, whose id it holds ({1}).
    static readonly string[] Heroes = { // in class id order
        "Barbarian", "Huntress", "Mage", "Warrior" };
    /// <summary>
    /// Format string for a hero template: {0} is the class name, which becomes the first component,
    /// and {1} is the class id written as 'data', which the converter reads as a number and turns
    /// into the data asset of that id. Doubled braces are the format escape for the JSON's own
    /// braces. With i = 2 it gives "Mage PhotonView … {'data':2,…}". AIPlayer is added disabled,
    /// and the weapon and the three skill slots are written as null so they stay empty.
    /// </summary>
    const string HeroTypes = "{0} PhotonView PhotonAnimatorView HeroView Animator CharacterController NavMeshAgent !AIPlayer "
        + "{{'data':{1},'RhandWeapon':null,'HeroSkills':[null,null,null],'uiText':'=HitTexts: UITextView {{\"textPrefab\":\"UI/HitText\"}}','characterAnimator':'.','tGraph':'=Telecast: UITelecast','Healthbar':'=PlayerScreenCanvas: CameraFacingBillboard UIHealthbar Canvas {{\"m_Camera\":null}}',"
        + "'uiStatusBar':'=StatusEffects: UIHeroStatusEffects {{\"IconPrefab\":\"UI/StatusIcon\"}}'}}";
    /// <summary>
    /// Maps a resource path to a spec. Each entry is built once, as an inactive template, when
    /// Register runs, and these paths are the ones the specs' JSON loads through Resources.Load.
    /// </summary>
    static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string>
    {
        ["UI/CanvasNotification"] = "UINotification Canvas CanvasGroup",
        ["UI/ItemMini"] = "UIItemButtonMini {'pointerPositions':['=Pointer:','=Pointer:']}",
        ["UI/ItemSlot"] = "UIItemButton {'slotEquipGO':'=-slotEquipGO:','pointerPositions':['=Pointer:']}",
        ["UI/SkillSlot"] = "UISkillButton",
        ["UI/SkillMini"] = "UISkillButtonMini",
        ["UI/ShopWeaponItem"] = "ShopWeaponItem",
        ["UI/ShopSkillItem"] = "ShopSkillItem",
        ["UI/MenuCharBtn"] = "MenuCharBtn",
        ["Models/Barbarian"] = "CharacterRotater", ["Models/Huntress"] = "CharacterRotater", ["Models/Mage"] = "CharacterRotater", ["Models/Warrior"] = "CharacterRotater",
        ["UI/MenuClassBtn"] = "MenuClassBtn {'itemMiniPrefab':'UI/ItemMini','skillMiniPrefab':'UI/SkillMini'}",
        ["Audio/SoundPoolObj"] = "SoundPoolObj AudioSource",
        ["Audio/AudioSourceController"] = "AudioSourceController AudioSource",
        ["UI/HitText"] = "HitTextObject Animator {'meshRenderers':['=Digit0: SkinnedMeshRenderer','=Digit1: SkinnedMeshRenderer','=Digit2: SkinnedMeshRenderer'],"
            + "'numberMeshes':['n0','n1','n2','n3','n4','n5','n6','n7','n8','n9']}",
        ["Items/MeleeWeapon"] = "MeleeWeapon",
        ["Items/Arrow"] = "Arrow: SphereCollider Projectile {'isTrigger':true}",
        ["Items/RangedWeapon"] = "RangedWeapon {'projectilePrefab':'Items/Arrow'}",
        ["FX/Effect"] = "Effect:",
        ["UI/StatusIcon"] = "StatusIcon: Image",
        ["FX/Particles"] = "Particles: ParticleSystem",
        ["Skills/EarthWall"] = "EarthWall: BoxCollider",
        ["NPC/Minion"] = "Minion NavMeshAgent Animator SphereCollider {'npcType':'MeleeMinion','characterAnimator':'.','navAgent':'.','uiText':'=HitTexts: UITextView {\"textPrefab\":\"UI/HitText\"}'}",
        ["NPC/HealingCrystal"] = "HealingCrystal Animator SphereCollider {'npcType':'HealingCrystal','characterAnimator':'.','uiText':'=HitTexts: UITextView {\"textPrefab\":\"UI/HitText\"}','tGraph':'=Telecast: UITelecast'}",
        ["UI/SocialChatCell"] = "SocialChatCellView", ["UI/SocialFriendCell"] = "SocialFriendCellView",
        ["UI/ChatChannel"] = "UIChannel", ["UI/ChatMessage"] = "UIChatMessage", ["UI/ChatMyMessage"] = "UIChatMessage",
        ["UI/SocialInboxCell"] = "SocialInboxCellView {'mainButton':'=Main: Button Text','leftButton':'=Left: Button Text','rightButton':'=Right: Button Text'}",
    };

    // Animator controllers, by the type of the object's first component (or a base type): state, tag, clip length, the
    // parameter that enters it, behaviours ("TypeA TypeB {json}", the JSON for the last one).
    static readonly (string name, string tag, float length, string when, string behaviours)[] HeroStates = new[]
    {
        ("Idle", "", 1f, null, null),
        ("Dead", "", 1f, "Dead", null),
        ("Stunned", "", 1f, "Stunned", null),
        ("Attack", "attack", 0.8f, "Attack",
            "MeleeAttackBehaviour ParameterControllerBehaviour {'EnterParameters':[{'ParameterName':'Attacking','Status':true}],'ExitParameters':[{'ParameterName':'Attacking','Status':false}]}"),
        ("Moving", "", 1f, "Moving", null),
    }
    .Concat(new[] { "OverheadSwing", "GreaterSwing", "Backlash", "TripleSlash", "Meteor", "EvasiveShot", "CrystalTomb", "Brimstone", "Blink", "WarCry", "Shockwave" }
        .Select(t => (t, "", 1f, t, "CastAnimBehaviour")))
    .Concat(new[] { "Whirlwind", "TachyonRay", "IceBarrage", "Escaping", "Dash" }.Select(b => (b, "", 1f, b, (string)null))).ToArray();
    /// <summary>
    /// Looked up by type name, starting from the first component's type and moving up through its
    /// base types; the first type that has an entry wins.
    /// </summary>
    static readonly Dictionary<string, (string name, string tag, float length, string when, string behaviours)[]> Controllers =
        new Dictionary<string, (string, string, float, string, string)[]>
    {
        // 21 states: five basic ones, eleven skill casts that each carry a CastAnimBehaviour, and
        // five more with no behaviours. Every state except Idle is entered by a parameter of its
        // own name.
        ["Hero"] = HeroStates,
        ["Nexus"] = new[] { ("Idle", "", 1f, (string)null, (string)null), ("Attack", "attack", 1f, "Attack", null), ("Die", "", 2f, "Dead", "OnNexusAnimationDie") },
        ["OpenChestAnim"] = new[] { ("Closed", "", 1f, (string)null, (string)null), ("OpenChest", "", 1f, "play", null) },
        ["HitTextObject"] = new[] { ("Idle", "", 1f, (string)null, (string)null), ("HitTextRise", "", 1f, null, null) },
    };

    // States whose clip moves the root forward (backward when negative): units per second, and the float parameter that scales them.
    static readonly Dictionary<string, (float speed, string multiplier)> RootMotion = new Dictionary<string, (float, string)> { ["Moving"] = (4.5f, "MoveSpeedMod"), ["EvasiveShot"] = (-6f, null) };
    // States whose clip ends with an animation event: the function it calls.
    static readonly Dictionary<string, string> EndEvents = new Dictionary<string, string> { ["OpenChest"] = "OnOpenChestAnimeFinish" };
    // States whose clip plays a float field of the object's script: the field, from and to.
    static readonly Dictionary<string, (string field, float from, float to)> Curves = new Dictionary<string, (string, float, float)> { ["HitTextRise"] = ("alpha", 1f, 0f) };

    /// <summary>
    /// Maps a simple type name to its type across the engine, Photon and game assemblies. It is
    /// null until Register runs, so Fill and Behaviours depend on Register having started.
    /// </summary>
    static Dictionary<string, Type> types;
    /// <summary>
    /// Type names already warned about, so each missing name is reported once, however many specs
    /// use it.
    /// </summary>
    static readonly HashSet<string> missing = new HashSet<string>();
    /// <summary>
    /// Settings used for every JSON fill: FieldResolver picks fields rather than properties, and
    /// ObjectConverter turns strings and numbers into engine objects.
    /// </summary>
    static readonly JsonSerializerSettings FieldsOnly = new JsonSerializerSettings { ContractResolver = new FieldResolver(), Converters = { new ObjectConverter() } };

    // Registers both scenes and the prefabs; the engine builds a scene on SceneManager.LoadScene.
    public static void Register()
    {
        types = new Dictionary<string, Type>();
        // Only types deriving from UnityEngine.Object are kept, because specs name components and
        // behaviours. The game assembly is read last, so its type replaces an engine or Photon
        // type with the same simple name.
        foreach (var asm in new[] { typeof(Engine).Assembly, typeof(PhotonView).Assembly, Assembly.Load("Game") })
            foreach (var t in asm.GetTypes()) if (typeof(UnityEngine.Object).IsAssignableFrom(t)) types[t.Name] = t;
        foreach (var scene in SceneRoots.Keys)
            Engine.RegisterScene(scene, () =>
            {
                // Roots are built first, unparented and in list order, so anything built later can
                // reach them through "@name".
                foreach (var spec in SceneRoots[scene]) Build(spec, null);
                // The first canvas entry becomes the parent of the rest; for Arena it is the only
                // object.
                var canvas = Build(SceneCanvas[scene][0], null);
                // The rest go under the canvas in list order, which matters because an "@name" in
                // one entry must name an object built by an earlier entry.
                foreach (var spec in SceneCanvas[scene].Skip(1)) Build(spec, canvas.transform);
            });
        // Templates are built now, at registration, unlike scenes; any objects their JSON builds
        // with "=" are also recorded in named.
        foreach (var prefab in Prefabs) Engine.RegisterResource(prefab.Key, Template(prefab.Value));
        for (int i = 0; i < Heroes.Length; i++)
        {
            // Class ids follow the array index, from Barbarian as 0 to Warrior as 3.
            var hero = Template(string.Format(HeroTypes, Heroes[i], i));
            // HeroTypes names no '#' layer, so the layer is set here, after the template is
            // filled.
            hero.layer = LayerMask.NameToLayer("Player"); // the heroes' layer, which hits, bots and capture points look for
            // Registered under the bare class name rather than a folder path.
            Engine.RegisterResource(Heroes[i], hero);
        }
    }

    /// <summary>
    /// A prefab template is always inactive, whatever its spec says, and is not recorded in named,
    /// although the objects its JSON builds are.
    /// </summary>
    static GameObject Template(string spec)
    {
        var go = new GameObject();
        // Deactivated before Fill adds any components, just as Build does for a '-' spec.
        go.SetActive(false);
        return Fill(go, spec);
    }

    /// <summary>
    /// Builds a scene object, which is inactive only when the spec starts with '-'.
    /// </summary>
    static GameObject Build(string spec, Transform parent)
    {
        var go = new GameObject();
        if (spec.StartsWith("-")) go.SetActive(false);
        // Passing false keeps local values, so a later '@' position is relative to the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        // Recorded under the name Fill gave it. A later object with the same name replaces the
        // entry, so with repeated names such as Lineup or Pointer, "@name" finds the one built
        // last.
        return named[Fill(go, spec).name] = go;
    }

    // Names the object and adds the components; a type not in the build is reported and left out.
    static GameObject Fill(GameObject go, string spec)
    {
        int brace = spec.IndexOf('{');
        // JSON starts at the first '{', so names and types cannot contain one. The leading '-' is
        // trimmed only here, for naming; Build reads it from the full spec. A negative coordinate
        // such as "@-40" comes after '@', so the trim leaves it alone.
        string json = brace < 0 ? null : spec.Substring(brace), head = (brace < 0 ? spec : spec.Substring(0, brace)).TrimStart('-');
        int colon = head.IndexOf(':');
        // With no colon, IndexOf returns -1 and Substring(0) keeps the whole head. For example,
        // "RedNexus: Nexus PhotonView Animator SphereCollider @-40,0,0 #Minion " splits at the
        // colon into the name RedNexus and six items. "Pointer:" gives a name and no items, and
        // "UIConfirmPanel" is named after its one type.
        var names = head.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        go.name = colon >= 0 ? head.Substring(0, colon) : names[0];
        Component first = null;
        foreach (var name in names)
        {
            if (name.StartsWith("@"))
            {
                // Invariant culture makes "-40" or "1.5" parse the same under any locale. The
                // first three comma-separated numbers become x, y and z.
                var xyz = name.Substring(1).Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                go.transform.localPosition = new Vector3(xyz[0], xyz[1], xyz[2]);
                continue;
            }
            // The layer is looked up by its name, for example "#Minion".
            if (name.StartsWith("#")) { go.layer = LayerMask.NameToLayer(name.Substring(1)); continue; }
            // '!' is stripped for the lookup. A missing type is warned about and skipped, so the
            // JSON then goes to the first listed type that does exist.
            if (!types.TryGetValue(name.TrimStart('!'), out var t)) { Missing(name); continue; }
            // A type already on the object, for example one listed twice, is reused rather than
            // added again.
            var c = go.GetComponent(t) ?? go.AddComponent(t);
            // '!' marks a component that starts disabled; because of the cast, only Behaviour
            // types can take it.
            if (name.StartsWith("!")) ((Behaviour)c).enabled = false;
            // Only the first component found becomes the JSON target.
            first = first ?? c;
        }
        if (json != null && first != null)
        {
            // owner is saved and restored because a nested "=" in this JSON calls Build and then
            // Fill, which sets owner to the nested object. In HeroTypes, 'uiText' builds HitTexts,
            // and restoring owner afterwards lets the later 'characterAnimator':'.' resolve to the
            // hero's own Animator.
            var outer = owner;
            owner = go.transform;
            // Sets fields on the first component only, and changes only the fields the JSON names.
            JsonConvert.PopulateObject(json, first, FieldsOnly);
            owner = outer;
            // Only top-level null properties are reported, such as 'RhandWeapon'; nulls inside an
            // array, such as those in 'HeroSkills', are not.
            foreach (var p in JObject.Parse(json).Properties()) if (p.Value.Type == JTokenType.Null) Engine.KeepUnset(first, p.Name);
        }
        if (go.GetComponent<Camera>() != null) go.tag = "MainCamera";
        // For example, RedNexus's first component is Nexus, so it gets the Nexus controller. An
        // object with no Animator, or with no component found, gets no states.
        if (go.GetComponent<Animator>() is Animator animator && first != null)
            for (var t = first.GetType(); t != null; t = t.BaseType)
                if (Controllers.TryGetValue(t.Name, out var states))
                {
                    // All states are added before the passes below, each of which names a state
                    // that must already exist. Behaviours builds new instances on every call, so
                    // each animator gets its own.
                    foreach (var st in states) animator.AddState(st.name, st.tag, st.length, st.when, Behaviours(st.behaviours));
                    // For example, Moving gets 4.5 units per second scaled by MoveSpeedMod, while
                    // EvasiveShot moves backward at 6 with no scaling parameter.
                    foreach (var st in states) if (RootMotion.TryGetValue(st.name, out var rm)) animator.SetRootMotion(st.name, rm.speed, rm.multiplier);
                    foreach (var st in states) if (EndEvents.TryGetValue(st.name, out var ev)) animator.SetEndEvent(st.name, ev);
                    foreach (var st in states) if (Curves.TryGetValue(st.name, out var c)) animator.SetCurve(st.name, c.field, c.from, c.to);
                    // Stops at the nearest type that has a controller, so an entry for a base type
                    // never adds to it.
                    break;
                }
        return go;
    }

    static void Missing(string name)
    {
        // HashSet.Add returns false on a repeat, so each name is logged at most once per process.
        if (missing.Add(name)) Debug.LogWarning("Host: no type " + name + " in the build");
    }

    // "TypeA TypeB {json}": behaviours of those types, the JSON setting the last one's fields.
    static StateMachineBehaviour[] Behaviours(string spec)
    {
        // States with no behaviours get an empty array.
        if (spec == null) return new StateMachineBehaviour[0];
        int brace = spec.IndexOf('{');
        var list = new List<StateMachineBehaviour>();
        // Only the names before the first '{' are read. For Attack these are MeleeAttackBehaviour
        // and ParameterControllerBehaviour, and the JSON then fills the latter's enter and exit
        // parameter lists.
        foreach (var name in (brace < 0 ? spec : spec.Substring(0, brace)).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            if (types.TryGetValue(name, out var t)) list.Add(ScriptableObject.CreateInstance(t) as StateMachineBehaviour);
            else Missing(name);
        // The JSON goes to the last behaviour actually created, so if the last named type is
        // missing, it goes to the one before it. Without a '{', nothing is set.
        if (brace >= 0 && list.Count > 0) JsonConvert.PopulateObject(spec.Substring(brace), list.Last(), FieldsOnly);
        return list.ToArray();
    }

    // Serialized fields as Unity reads them: public or [SerializeField], whatever their access.
    class FieldResolver : DefaultContractResolver
    {
        /// <summary>
        /// Collects every instance field, public or private, declared on the type or on any base
        /// class up to object; properties are never included. DeclaredOnly lists each field once,
        /// at the level that declares it.
        /// </summary>
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var list = new List<MemberInfo>();
            for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return list;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            // Forced to writable so that non-public or readonly fields, which the default contract
            // would not set, still receive their JSON values.
            p.Writable = true;
            return p;
        }
    }

    // An engine object in the JSON: "." the object being built, "=spec" a new object under it, "@name" one the scene built
    // before, a number the data asset of that id, else the path of a resource.
    static Transform owner;
    static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
    class ObjectConverter : JsonConverter
    {
        /// <summary>
        /// Applies to any field or array element typed as an engine object, GameObject and
        /// components alike.
        /// </summary>
        public override bool CanConvert(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t);
        /// <summary>
        /// Only reads; no spec is ever written back.
        /// </summary>
        public override bool CanWrite => false;
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
        {
            // JSON integers arrive as long, so 'data':2 becomes Engine.DataAsset(type, 2).
            if (reader.Value is long id) return Engine.DataAsset(type, id);
            // A null, or any other token that is not a string, yields an empty reference.
            if (!(reader.Value is string s)) return null;
            // "@SkillPreview" returns the object built earlier under that name, or its component
            // of the field's type. The name must already be in named, so the object it refers to
            // has to come earlier in build order.
            if (s.StartsWith("@")) return type == typeof(GameObject) ? named[s.Substring(1)] : (object)named[s.Substring(1)].GetComponent(type);
            // "." returns the object being filled, for example its own Animator for
            // 'characterAnimator'.
            if (s == ".") return type == typeof(GameObject) ? owner.gameObject : (object)owner.GetComponent(type);
            // Any other string not starting with '=' is a resource path, such as 'UI/HitText' or a
            // sprite name.
            if (!s.StartsWith("=")) return Resources.Load(s, type);
            // After '=', a Parts key is replaced by its spec; otherwise the text itself is the
            // spec. " | " then splits it, so "=HeroPos0" builds HeroPos0 under owner and
            // HeroModel0 under HeroPos0. The split happens before any JSON is parsed, so a spec's
            // JSON must not contain " | ".
            var specs = (Parts.TryGetValue(s.Substring(1), out var part) ? part : s.Substring(1)).Split(" | ");
            // The first piece goes under the object whose JSON is being read.
            var go = Build(specs[0], owner);
            foreach (var child in specs.Skip(1)) Build(child, go.transform);
            // A field typed GameObject gets the object; any other field gets the object's
            // component of its type, so 'scroller':'=ClassScroller: ScrollSnapRect' gets the
            // ScrollSnapRect.
            return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
        }
    }
}
