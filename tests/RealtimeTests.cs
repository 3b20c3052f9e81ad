using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Parties, chat, matchmaking and currency through the game's code against the server stand-in; a second user is played
// through the server's own calls and the shared realtime tree.
public class RealtimeTests : GameTest
{
    public override void Dispose()
    {
        PartyManager.currentParty = null;
        SocialInboxSection.messages.Clear();
        PartyManager.currentMmc = null;
        FirebaseGW.ResetParty();
        FirebaseGW.ResetMMC();
        FirebaseDatabase.Reset();
        base.Dispose();
    }

    // The lobby's persistent objects the realtime jobs run through; the engine wires the rest.
    void Lobby(User me)
    {
        Engine.RegisterScene("Login", () =>
        {
            foreach (var t in new[] { typeof(EraDB), typeof(HeroData), typeof(HeroInventory), typeof(PartyManager), typeof(BattleObjectiveHandler),
                         typeof(ChatManager), typeof(ClanManager), typeof(UINotification) })
                new GameObject(t.Name).AddComponent(t);
            var canvas = new GameObject("Canvas");
            foreach (var t in new[] { typeof(UILobbyController), typeof(TopPanel), typeof(GameUI.LoadScreen), typeof(GameUI.UIHeroInventory), typeof(SocialChatSendMessage) })
                new GameObject(t.Name).AddComponent(t).transform.SetParent(canvas.transform);
            canvas.GetComponentInChildren<GameUI.UIHeroInventory>().previewRawImages =
                new[] { new GameObject("Preview0").AddComponent<UnityEngine.UI.RawImage>(), new GameObject("Preview1").AddComponent<UnityEngine.UI.RawImage>() };
            // The lobby's tabs and screens, in LobbyScreenType order, as the scene lists them.
            var view = new GameObject("MainLobbyView").AddComponent<MainLobbyView>();
            view.transform.SetParent(canvas.transform);
            var tabs = Enum.GetNames(typeof(LobbyScreenType));
            Serialized(view, "_lobbyMainToggles", tabs.Select(n => new GameObject(n + "Toggle").AddComponent<LobbyToggle>()).ToList());
            Serialized(view, "_lobbyScreenList", tabs.Select(n => new GameObject(n)).ToList());
        });
        SceneManager.LoadScene("Login");
        Frames(2);
        EraDB.GameDatabase.Auth(me.Id.ToString(), me.Key, "device-" + me.Name, me.Name);
        // The picked hero, as the hero list leaves it.
        HeroData.Instance.charId = me.Hero;
        HeroData.Instance.classId = 1;
        HeroData.Instance.charName = me.Name;
    }

    static void Serialized(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

    // What a member's own client writes into the party (as FirebaseGW.PlayerSync does), for a user played by hand.
    static void Join(string party, User u) => FirebaseDatabase.Root.Child("parties/" + party + "/players/" + u.Id).SetValue(new JObject
    {
        ["id"] = u.Id, ["name"] = u.Name, ["lastPing"] = JToken.FromObject(ServerValue.Timestamp),
        ["character"] = JObject.FromObject(new PartyCharacter(u.Hero, 1, 1, new[] { 1, 2, 3 }, new int[0])),
    });

    static string[] Members() => PartyManager.currentParty.players.Select(p => p.name).OrderBy(n => n).ToArray();

    [Fact]
    public void APartyCreatedByOneAndJoinedByAnotherShowsBothToEach()
    {
        User alice = NewUser("Alice"), bob = NewUser("Bob"), carol = NewUser("Carol");
        Lobby(alice);

        // Alice creates a party; Bob finds it by her name and joins.
        PartyManager.Instance.CreateParty(false);
        Until(() => PartyManager.currentParty != null && PartyManager.currentParty.players.Count == 1);
        string party = PartyManager.currentParty.id;
        Assert.Equal(alice.Id, PartyManager.currentParty.ownerId);
        Join((string)Call(bob, "GET", "/party?username=Alice")["party_key"], bob);
        Until(() => PartyManager.currentParty.players.Count == 2);
        Assert.Equal(new[] { "Alice", "Bob" }, Members());

        // Carol creates a party; Alice joins it by Carol's name, leaving her own, which ends for Bob.
        string carols = (string)Call(carol, "POST", "/party", new { character_id = carol.Hero })["party_key"];
        Join(carols, carol);
        PartyManager.Instance.FindParty("Carol");
        Until(() => PartyManager.currentParty != null && PartyManager.currentParty.id == carols && PartyManager.currentParty.players.Count == 2);
        Assert.Equal(new[] { "Alice", "Carol" }, Members());
        var inTree = (JObject)FirebaseDatabase.Root.Child("parties/" + carols + "/players").GetValue().Value;
        Assert.Equal(new[] { alice.Id.ToString(), carol.Id.ToString() }, inTree.Properties().Select(p => p.Name).OrderBy(n => n));
        Assert.True((long)inTree[alice.Id.ToString()]["lastPing"] > 0);
        Assert.Equal(PartyManager.TERMINATED_STATE, (int)FirebaseDatabase.Root.Child("parties/" + party + "/status").GetValue().Value);
    }

    [Fact]
    public void ChatAndInboxMessagesReachTheReceivingSide()
    {
        User alice = NewUser("Alice"), bob = NewUser("Bob");
        Lobby(alice);
        // As picking a hero does.
        FirebaseGW.ListenToMessages();
        FirebaseGW.SetGlobalChannel();
        FirebaseGW.ListenToGlobalMessages();
        var global = ChatManager.Instance.GetChatMessages((int)ChatManager.Channels.ALL);

        // Bob's client posts to the global channel and invites Alice to his party.
        Call(bob, "POST", "/message", new Message((int)MType.STANDART, "global:all", "hello from Bob", bob.Id, bob.Name, 0));
        Call(bob, "POST", "/message", new Message((int)MessageCategory.BATTLE_INVITE_MESSAGE, "userId:" + alice.Id, "p:77", bob.Id, bob.Name, 0));
        Until(() => global.Count == 1 && SocialInboxSection.messages.Count == 1);
        Assert.Equal(("Bob", "hello from Bob", false), (global[0].sender, global[0].message, global[0].isMine));
        Assert.Equal(("Bob", "p:77"), (SocialInboxSection.messages[0].fromName, SocialInboxSection.messages[0].content));

        // Alice answers through the chat box: it reaches the channel every client reads, and her own chat.
        var box = UnityEngine.Object.FindObjectOfType<SocialChatSendMessage>();
        box.GetComponentInChildren<UnityEngine.UI.InputField>().text = "hi Bob";
        ChatManager.Instance.currentChannel = (int)ChatManager.Channels.ALL;
        box.OnButton();
        Until(() => global.Count == 2);
        Assert.Equal(("Alice", "hi Bob", true), (global[1].sender, global[1].message, global[1].isMine));
        var sent = ((JObject)FirebaseDatabase.Root.Child("messages/global:all").GetValue().Value).Properties().Last().Value;
        Assert.Equal(("hi Bob", alice.Id), ((string)sent["content"], (int)sent["fromId"]));
    }

    [Fact]
    public void ASearchingPartyGetsAMatchContainer()
    {
        var alice = NewUser("Alice");
        Lobby(alice);
        PartyManager.Instance.CreateParty(false);
        Until(() => PartyManager.currentParty != null && PartyManager.currentParty.players.Count == 1);

        // The owner sets the party searching, as "Fight" does once its checks pass.
        FirebaseGW.SetPartyStatus(1);
        Until(() => PartyManager.currentMmc != null);
        var mmc = PartyManager.currentMmc;
        Assert.Contains(mmc.redTeam.Concat(mmc.blueTeam), p => p.id == PartyManager.currentParty.id);
        Assert.Contains(PartyManager.Instance.redPartyMembers.Concat(PartyManager.Instance.bluePartyMembers), p => p.id == alice.Id);
        Assert.True(mmc.startTime > FirebaseGW.GetFirebaseTime());
        Assert.Equal(mmc.id, PartyManager.currentParty.mmcId);
    }

    [Fact]
    public void CurrencyRetrievalFiresWithTheServersValues()
    {
        var alice = NewUser("Alice");
        Lobby(alice);
        Call(alice, "POST", "/test/setgold", new { id = alice.Hero, gold = 1234 });
        Call(alice, "POST", "/test/setrubies", new { rubies = 56 });
        Call(alice, "GET", "/character/" + alice.Hero + "/data");
        var got = new List<(bool, int, int)>();
        Action<bool, int, int> seen = (ok, ruby, gold) => got.Add((ok, ruby, gold));
        CurrencyManager.OnRetrieveCurrencyData += seen;
        try
        {
            CurrencyManager.RetrieveCurrencyDataFromServer();
            Until(() => got.Count > 0);
        }
        finally { CurrencyManager.OnRetrieveCurrencyData -= seen; }
        Assert.Equal((true, 56, 1234), got[0]);
        Assert.Equal(1234, CurrencyManager.Gold);
        Assert.Equal(56, CurrencyManager.Ruby);
    }
}
