// The game's scenes and prefabs as data: objects by the components they hold (type names) and a few serialized values;
// the engine wires every other reference they hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class Scenes
{
    // An object: "-Name: TypeA TypeB {json}" ('-' builds it inactive; without a name it is named after its first type): its
    // components, and the JSON of the first one's serialized fields, where an engine object is "=object" (built under it),
    // a resource path, or null (a reference the scene leaves empty).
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
            "UINotification Canvas CanvasGroup", "EventSystem", "Camera AudioListener",
        },
        ["ArenaTemplate"] = new[]
        {
            "GameManager PhotonView",
            "SpawnPoints {'RedSpawnPoints':[{'x':-30,'y':0,'z':0}],'BlueSpawnPoints':[{'x':30,'y':0,'z':0}]}",
            "SceneBundleManager", "AIManager PhotonView", "AIPlayerManager PhotonView",
            "HeroCamera Camera AudioListener", "TelegraphManager", "PerformanceManager",
            "EventSystem",
        },
    };

    // The scene's UI, under one canvas.
    static readonly Dictionary<string, string[]> SceneCanvas = new Dictionary<string, string[]>
    {
        ["Login"] = new[]
        {
            "TopPanel", "UILobbyController", "MenuController", "UIHeroCustomizeMenu {'itemBadge':['badge_equipped','badge']}",
            "MainLobbyView {'_lobbyMainToggles':['=LobbyToggle','=LobbyToggle','=LobbyToggle','=LobbyToggle','=LobbyToggle'],"
                + "'_lobbyScreenList':['=HeroesScreen: CharactersPanel','=-BattleScreen:','=ShopScreen','=-SocialScreen: SocialCenters','=-SettingsScreen: SettingsPanel']}",
            "LoadScreen", "UIConfirmPanel", "UIHeroInventory {'previewHero':null,'tabButtonGroup':'=HeroTabs',"
                + "'ItemSlotPrefab':'UI/ItemSlot','ItemGrid':'=ItemGrid: UIItemButtonGroup','SkillSlotPrefab':'UI/SkillSlot','SkillGrid':'=SkillGrid: UISkillButtonGroup',"
                + "'equipBgSprites':['slot_set','slot_equipped','slot_empty'],'equippedSkillBgs':['=Image','=Image','=Image'],'equippedSkillIcons':['=Image','=Image','=Image'],"
                + "'miniEquippedSkillBgs':['=Image','=Image','=Image'],'miniEquippedSkillIcons':['=Image','=Image','=Image'],'previewRawImages':['=RawImage','=RawImage'],"
                + "'equippedSkillDropTargets':['=Skill1Slot','=Skill2Slot','=Skill3Slot']}",
            "UIHeroCreationWindow: ScrollerClassList UIHeroCreationWindow {'cellViewClassBtnPrefab':'UI/MenuClassBtn'}", "VersionNumber", "UIBadVersionPanel",
            "MediaPlayerCtrl", "AnnouncementWindow", "NewsPanel", "Reward", "-UIPanelChat",
            "UnityAds {'androidGameId':'arena'}",
            "-BattleRecap", "-BattleMatchStarting", "-BattleLevelUpDialog", "-RateGameDialog",
            "-NoGoldDialog", "-NoRubiesDialog", "-ShopWeaponBuyConfirm {'_noGoldDialog':'@NoGoldDialog'}", "-ShopWeaponUpgradeConfirm {'_noGoldDialog':'@NoGoldDialog'}",
            "UIItemDetails {'pointers':['=Pointer']}", "UIItemDetailsMini {'popup':'=MiniPopup: UIItemDetailsMiniPopup PopupEventHandler','pointers':['=Pointer','=Pointer']}",
            "ShopWeaponSection {'scroller':'=WeaponScroller: EnhancedScroller','_weaponItemPrefab':'UI/ShopWeaponItem'}",
            "-ShopSkillBuyConfirm {'_noGoldDialog':'@NoGoldDialog'}", "ShopSkillSection {'scroller':'=SkillScroller: EnhancedScroller','_skillItemPrefab':'UI/ShopSkillItem'}",
        },
        ["ArenaTemplate"] = new[]
        {
            "UIManager", "UIInGameAnnouncement", "UIPauseButton", "leaveButton",
            "UIConfirmPanel", "InGameDisconnectScreen",
        },
    };

    // Objects built where a JSON names them ("=name").
    static readonly Dictionary<string, string> Parts = new Dictionary<string, string>
    {
        ["HeroTabs"] = "UITabButtonGroup {'buttons':['=Tab0','=Tab1','=Tab2'],'tabPanels':['=ItemsPanel:','=-StatsPanel:','=-SkillsPanel:'],'normalSprites':['tab','tab','tab']}",
        ["Skill1Slot"] = "UIDropTarget {'myTarget':'Skill1'}", ["Skill2Slot"] = "UIDropTarget {'myTarget':'Skill2'}", ["Skill3Slot"] = "UIDropTarget {'myTarget':'Skill3'}",
        ["ShopScreen"] = "-ShopScreen: ShopPanel {'_sections':['=GoldSection:','=-RubySection:']}",
        ["Tab0"] = "UITabButton Button {'id':0}", ["Tab1"] = "UITabButton Button {'id':1}", ["Tab2"] = "UITabButton Button {'id':2}",
    };

    // Prefabs loaded by name, each after the prefabs it names; "{0}" in a hero's types is its class name.
    static readonly string[] Heroes = { "Barbarian", "Huntress", "Mage", "Warrior" };
    const string HeroTypes = "{0} PhotonView HeroView Animator CharacterController NavMeshAgent AIPlayer PhotonAnimatorView"
        + " {{'RhandWeapon':null,'tGraph':'=Telecast: UITelecast','Healthbar':'=PlayerScreenCanvas: Canvas UIHealthbar'}}";
    static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string>
    {
        ["UI/CanvasNotification"] = "UINotification Canvas CanvasGroup",
        ["UI/ItemMini"] = "UIItemButtonMini {'pointerPositions':['=Pointer','=Pointer']}",
        ["UI/SkillMini"] = "UISkillButtonMini",
        ["UI/MenuClassBtn"] = "MenuClassBtn {'itemMiniPrefab':'UI/ItemMini','skillMiniPrefab':'UI/SkillMini'}",
        ["Audio/SoundPoolObj"] = "SoundPoolObj AudioSource",
        ["Audio/AudioSourceController"] = "AudioSourceController AudioSource",
        ["UI/ItemSlot"] = "UIItemButton {'slotEquipGO':'=-slotEquipGO:','pointerPositions':['=Pointer']}",
        ["UI/SkillSlot"] = "UISkillButton",
        ["UI/ShopWeaponItem"] = "ShopWeaponItem",
        ["UI/ShopSkillItem"] = "ShopSkillItem",
        ["Items/MeleeWeapon"] = "MeleeWeapon",
        ["Items/RangedWeapon"] = "RangedWeapon",
    };

    // The heroes' animator controller: state, tag, clip length, the parameter that enters it, behaviours (type and JSON).
    static readonly (string name, string tag, float length, string when, string behaviours)[] HeroStates =
    {
        ("Idle", "", 1f, null, null),
        ("Dead", "", 1f, "Dead", null),
        ("Stunned", "", 1f, "Stunned", null),
        ("Attack", "attack", 0.8f, "Attack",
            "MeleeAttackBehaviour ParameterControllerBehaviour {'EnterParameters':[{'ParameterName':'Attacking','Status':true}],'ExitParameters':[{'ParameterName':'Attacking','Status':false}]}"),
        ("Moving", "", 1f, "Moving", null),
    };
    static readonly string[] CastTriggers = { "OverheadSwing", "GreaterSwing", "Backlash", "TripleSlash", "Meteor", "EvasiveShot", "CrystalTomb", "Brimstone", "Blink" };
    static readonly string[] CastBools = { "Whirlwind", "TachyonRay", "IceBarrage", "Escaping", "Dash" };

    static Dictionary<string, Type> types;
    static readonly HashSet<string> missing = new HashSet<string>();
    static readonly JsonSerializerSettings FieldsOnly = new JsonSerializerSettings { ContractResolver = new FieldResolver(), Converters = { new ObjectConverter() } };

    // Registers both scenes and the prefabs; the engine builds a scene on SceneManager.LoadScene.
    public static void Register()
    {
        types = new Dictionary<string, Type>();
        foreach (var asm in new[] { typeof(Engine).Assembly, typeof(PhotonView).Assembly, Assembly.Load("Game") })
            foreach (var t in asm.GetTypes()) if (typeof(UnityEngine.Object).IsAssignableFrom(t)) types[t.Name] = t;
        foreach (var scene in SceneRoots.Keys)
            Engine.RegisterScene(scene, () =>
            {
                foreach (var spec in SceneRoots[scene]) Build(spec, null);
                var canvas = Build("Canvas CanvasScaler", null);
                foreach (var spec in SceneCanvas[scene]) Build(spec, canvas.transform);
            });
        foreach (var prefab in Prefabs) Engine.RegisterResource(prefab.Key, Template(prefab.Value));
        foreach (var hero in Heroes)
        {
            var go = Template(string.Format(HeroTypes, hero));
            if (go.GetComponent<Animator>() is Animator animator) AddHeroStates(animator);
            Engine.RegisterResource(hero, go);
        }
    }

    static GameObject Template(string spec)
    {
        var go = new GameObject();
        go.SetActive(false);
        return Fill(go, spec);
    }

    static GameObject Build(string spec, Transform parent)
    {
        var go = new GameObject();
        if (spec.StartsWith("-")) go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return named[Fill(go, spec).name] = go;
    }

    // Names the object and adds the components; a type not in the build is reported and left out.
    static GameObject Fill(GameObject go, string spec)
    {
        int brace = spec.IndexOf('{');
        string json = brace < 0 ? null : spec.Substring(brace), head = (brace < 0 ? spec : spec.Substring(0, brace)).TrimStart('-');
        int colon = head.IndexOf(':');
        var names = head.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        go.name = colon >= 0 ? head.Substring(0, colon) : names[0];
        Component first = null;
        foreach (var name in names)
        {
            if (!types.TryGetValue(name, out var t)) { Missing(name); continue; }
            var c = go.GetComponent(t) ?? go.AddComponent(t);
            first = first ?? c;
        }
        if (json != null && first != null)
        {
            var outer = owner;
            owner = go.transform;
            JsonConvert.PopulateObject(json, first, FieldsOnly);
            owner = outer;
            foreach (var p in JObject.Parse(json).Properties()) if (p.Value.Type == JTokenType.Null) Engine.KeepUnset(first, p.Name);
        }
        if (go.GetComponent<Camera>() != null) go.tag = "MainCamera";
        return go;
    }

    static void Missing(string name)
    {
        if (missing.Add(name)) Debug.LogWarning("Host: no type " + name + " in the build");
    }

    static void AddHeroStates(Animator animator)
    {
        foreach (var s in HeroStates) animator.AddState(s.name, s.tag, s.length, s.when, Behaviours(s.behaviours));
        foreach (var t in CastTriggers) animator.AddState(t, "", 1f, t, Behaviours("CastAnimBehaviour"));
        foreach (var b in CastBools) animator.AddState(b, "", 1f, b);
    }

    // "TypeA TypeB {json}": behaviours of those types, the JSON setting the last one's fields.
    static StateMachineBehaviour[] Behaviours(string spec)
    {
        if (spec == null) return new StateMachineBehaviour[0];
        int brace = spec.IndexOf('{');
        var list = new List<StateMachineBehaviour>();
        foreach (var name in (brace < 0 ? spec : spec.Substring(0, brace)).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            if (types.TryGetValue(name, out var t)) list.Add(ScriptableObject.CreateInstance(t) as StateMachineBehaviour);
            else Missing(name);
        if (brace >= 0 && list.Count > 0) JsonConvert.PopulateObject(spec.Substring(brace), list.Last(), FieldsOnly);
        return list.ToArray();
    }

    // Serialized fields as Unity reads them: public or [SerializeField], whatever their access.
    class FieldResolver : DefaultContractResolver
    {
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
            p.Writable = true;
            return p;
        }
    }

    // An engine object in the JSON: "=spec" a new object under the one being built, "@name" one the scene built before, else
    // the path of a resource.
    static Transform owner;
    static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
    class ObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t);
        public override bool CanWrite => false;
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
        {
            if (!(reader.Value is string s)) return null;
            if (s.StartsWith("@")) return type == typeof(GameObject) ? named[s.Substring(1)] : (object)named[s.Substring(1)].GetComponent(type);
            if (!s.StartsWith("=")) return Resources.Load(s, type);
            var go = Build(Parts.TryGetValue(s.Substring(1), out var part) ? part : s.Substring(1), owner);
            return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
        }
    }
}
