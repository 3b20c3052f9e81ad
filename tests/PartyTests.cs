using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameUI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Party and matchmaking jobs in the host's Login scene: the player logs in, picks a hero and opens the battle tab; other
// players are played through the server's own calls and the shared realtime tree.
public class PartyTests : GameTest
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter screen = new StringWriter();

    public PartyTests()
    {
        Console.SetOut(screen);
        Engine.ShowScreen = true;
    }

    public override void Dispose()
    {
        Console.SetOut(console); File.WriteAllText("/tmp/j13screen.txt", screen.ToString() + "\nSTATE " + (PartyManager.currentParty == null ? "noparty" : string.Join(",", PartyManager.currentParty.players.Select(p => p.name))) + " slots " + string.Join(",", Slots()));
        Engine.ShowScreen = false;
        PartyManager.currentParty = null;
        PartyManager.currentMmc = null;
        EraDB.inBattle = false;
        FirebaseGW.ResetParty();
        FirebaseGW.ResetMMC();
        ((System.Collections.ICollection)typeof(UINotification).GetField("_dataList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
            .GetType().GetMethod("Clear").Invoke(typeof(UINotification).GetField("_dataList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), null);
        base.Dispose();
    }

    bool Seen(string text) => screen.ToString().Contains(": " + text);

    // This device's account with a name and a hero wearing three skills; the game logs it in and lists the hero.
    User Login(string name)
    {
        var hash = (string)Call(null, "POST", "/uuid/generate", new { unity_uuid = SystemInfo.deviceUniqueIdentifier })["hash"];
        var login = Call(null, "POST", "/users/uuid", new { uuid = hash });
        var me = new User { Id = (int)login["user_id"], Key = (string)login["key"], Name = name };
        Call(me, "POST", "/users/" + me.Id, new { name });
        me.Hero = (int)Call(me, "POST", "/character", new { type = 1 })["id"];
        foreach (var skill in Call(me, "GET", "/character/skill/" + me.Hero)["ids"].Take(3))
            Call(me, "POST", "/character/skill/equip", new { id = me.Hero, abilityid = (int)skill });
        StartLogin();
        MenuCharBtn button = null;
        Until(() => (button = UnityEngine.Object.FindObjectsOfType<MenuCharBtn>().FirstOrDefault(b => b.char_id == me.Hero)) != null);
        // As picking the hero leaves it (MenuCharBtn.InputAction; its preview model fails in the host's hero prefab, another job's).
        HeroData.Instance.charId = me.Hero;
        HeroData.Instance.classId = 1;
        HeroData.Instance.charName = name;
        HeroInventory.Instance().GetEquippedSkills();
        MainLobbyView.Instance().EnableAllButtons();
        Until(() => HeroData.Instance.charId == me.Hero && HeroInventory.Instance().IsSkillsEquipped());
        me.Key = EraDB.GameDatabase.CurrentSession.Split(',')[1];
        return me;
    }

    // What another member's client writes into the party.
    static void Join(string party, User u, long lastPing = 0) => FirebaseDatabase.Root.Child("parties/" + party + "/players/" + u.Id).SetValue(new JObject
    {
        ["id"] = u.Id, ["name"] = u.Name, ["lastPing"] = lastPing == 0 ? JToken.FromObject(ServerValue.Timestamp) : lastPing,
        ["character"] = JObject.FromObject(new PartyCharacter(u.Hero, 1, 1, new[] { 1, 2, 3 }, new int[0])),
    });

    static PartyView View => UnityEngine.Object.FindObjectOfType<PartyView>();

    // The names the party slots show.
    static string[] Slots() => View == null ? new string[0] : View.GetComponentsInChildren<MemberIcon>()
        .Select(i => i.GetComponentsInChildren<Text>().First(t => t.name == "_nameText").text).Where(n => n != "").OrderBy(n => n).ToArray();

    static void JoinByName(string name)
    {
        View.OnJoinButton();
        View.joinDialog.GetComponentInChildren<InputField>().text = name;
        View.joinDialog.OnJoinPartyButton();
    }

    void OpenBattleTab(string me)
    {
        MainLobbyView.Instance().ManualScreenSelect((int)LobbyScreenType.BATTLE);
        Until(() => PartyManager.currentParty != null && Slots().SequenceEqual(new[] { me }));
    }

    [Fact]
    public void TheBattleTabMakesAPartyAndJoiningAnotherByNameShowsBothMembers()
    {
        var bob = NewUser("Bob");
        Login("Alice");
        OpenBattleTab("Alice");
        string mine = PartyManager.currentParty.id;

        JoinByName("Nobody");
        Until(() => Seen("Get party by username failed! no player named Nobody"));

        string bobs = (string)Call(bob, "POST", "/party", new { character_id = bob.Hero })["party_key"];
        Join(bobs, bob);
        JoinByName("Bob");
        Until(() => PartyManager.currentParty?.id == bobs && Slots().SequenceEqual(new[] { "Alice", "Bob" }));
        Assert.Equal(PartyManager.TERMINATED_STATE, (int)FirebaseDatabase.Root.Child("parties/" + mine + "/status").GetValue().Value);
    }
}
