/*
 * Drives party and matchmaking through the logged-in client and checks the result in three places:
 * text written to the captured console (Seen), the names in PartyView's slots (Slots), and the
 * shared tree under FirebaseDatabase.Root (Members, Tree). Other players act through Line, which
 * runs a host input line as that player and uses placeholders such as $hero and $party_key. The
 * constructor sends Console output to a StringWriter and turns on ShowScreen. Dispose reverses
 * both and clears the static state of PartyManager, GameManager, the notice lists and the gateway,
 * so the next test starts clean.
 */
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
    /// <summary>
    /// Kept so Dispose can restore the real console output.
    /// </summary>
    readonly TextWriter console = Console.Out;
    /// <summary>
    /// Collects all console output during the test; Seen searches it.
    /// </summary>
    readonly StringWriter screen = new StringWriter();

    public PartyTests()
    {
        Console.SetOut(screen);
        Engine.ShowScreen = true;
    }

    public override void Dispose()
    {
        Console.SetOut(console);
        Engine.ShowScreen = false;
        PartyManager.currentParty = null;
        PartyManager.currentMmc = null;
        // Each event is replaced with a handler that does nothing, which drops the subscriptions
        // made during this test.
        PartyManager.OnPartyCreated = PartyManager.OnPartyDeleted = PartyManager.OnAddOrUpdateParty = () => { };
        PartyManager.OnAddMember = PartyManager.OnRemoveMember = p => { };
        EraDB.inBattle = EraDB.lockBattleStart = false;
        Hero.LocalHero = null;
        // GameManager's private static events are set to null, and BattleStartNotice's private
        // list is cleared, both through reflection.
        foreach (var e in new[] { "OnTick", "OnMatchStart", "OnCharacterLoad", "OnMatchEnd" })
            typeof(GameManager).GetField(e, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ((System.Collections.IList)typeof(BattleStartNotice).GetField("noticeList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        SocialInboxSection.messages.Clear();
        FirebaseGW.ResetParty();
        FirebaseGW.ResetMMC();
        // The notification list is reached by reflection and emptied through its own Clear method,
        // since its type is not named here.
        var notices = typeof(UINotification).GetField("_dataList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        notices.GetType().GetMethod("Clear").Invoke(notices, null);
        base.Dispose();
    }

    /// <summary>
    /// Matches only after a ": " separator, so the text must follow a label in the captured output;
    /// Seen("3!") matches ": 3!".
    /// </summary>
    bool Seen(string text) => screen.ToString().Contains(": " + text);

    // This device's account with a name and a hero wearing three skills (in a clan, when given); the game logs it in and lists the hero.
    User Login(string name, string clan = null)
    {
        var me = ThisDevice(name, 1);
        // EquipThreeSkills gives the hero the three skills that a battle start requires.
        EquipThreeSkills(me);
        // Asks to join the first clan that the name search returns.
        if (clan != null) Call(me, "POST", "/clans/requestinvite", new { clan_id = (int)Call(me, "GET", "/clans?type=4&search=" + clan)[0]["id"] });
        StartLogin();
        // Waits until the hero list has a button for this hero before setting the state that
        // picking it would set.
        Until(() => UnityEngine.Object.FindObjectsOfType<MenuCharBtn>().Any(b => b.char_id == me.Hero));
        // As picking the hero leaves it (MenuCharBtn.InputAction, whose hero and inventory loads are another job's).
        HeroData.Instance.charId = me.Hero;
        HeroData.Instance.classId = 1;
        HeroData.Instance.charName = name;
        HeroInventory.Instance().GetEquippedSkills();
        PlayerPrefs.SetInt("char_id", me.Hero);
        MainLobbyView.Instance().EnableAllButtons();
        FirebaseGW.ListenToMessages();
        // Waits until the equipped skills have loaded, so start attempts see three skills.
        Until(() => HeroData.Instance.charId == me.Hero && HeroInventory.Instance().IsSkillsEquipped());
        // The second comma-separated field of the session becomes the key that Call uses.
        me.Key = EraDB.GameDatabase.CurrentSession.Split(',')[1];
        return me;
    }

    // Another player's client finds the party of the named player and writes its own entry into it, as the host's input lines do.
    static void Join(string name, string owner, string lastPing = "$now", string skills = "1,2,3")
    {
        // The lookup comes first so the SET that follows can name the owner's party as $party_key.
        Line(name + "> GET /party?username=" + owner);
        // lastPing defaults to $now, and a timestamp in the past makes the member look idle;
        // skills fills visibleSkills, so "1,2" gives a member only two.
        Line(name + "> SET parties/$party_key/players/$user_id {\"id\":$user_id,\"name\":\"" + name + "\",\"lastPing\":" + lastPing
            + ",\"character\":{\"id\":$hero,\"type\":1,\"level\":1,\"visibleSkills\":[" + skills + "],\"visibleItems\":[0,0]}}");
    }

    // Another player makes a party of their own through the server; its key.
    static string NewParty(string name)
    {
        Line(name + "> POST /party {\"character_id\":$hero}");
        // Takes the id of the last child under parties, which relies on the new party being
        // written last.
        return (string)FirebaseDatabase.Root.Child("parties").GetValue().Value.Children<JProperty>().Last().Value["id"];
    }

    /// <summary>
    /// Player names in the tree, sorted so that comparisons ignore order.
    /// </summary>
    static string[] Members(string party) => Tree<JObject>("parties/" + party + "/players").Properties().Select(p => (string)p.Value["name"]).OrderBy(n => n).ToArray();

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
        // Opening the tab must leave a party whose only member is this player.
        Until(() => PartyManager.currentParty != null && Slots().SequenceEqual(new[] { me }));
    }

    [Fact]
    public void TheBattleTabMakesAPartyAndJoiningAnotherByAMembersNameShowsTheMembers()
    {
        Login("Alice");
        OpenBattleTab("Alice");
        string mine = PartyManager.currentParty.id;

        JoinByName("Nobody");
        Until(() => Seen("Get party by username failed! no player named Nobody"));

        // Bob's party lists him from the server; Carol's client adds her.
        string bobs = NewParty("Bob");
        Join("Carol", "Bob");
        JoinByName("Bob");
        Until(() => PartyManager.currentParty?.id == bobs && Slots().SequenceEqual(new[] { "Alice", "Bob", "Carol" }));
        // Joining Bob's party ends Alice's own party, whose status becomes TERMINATED_STATE.
        Assert.Equal(PartyManager.TERMINATED_STATE, (int)FirebaseDatabase.Root.Child("parties/" + mine + "/status").GetValue().Value);

        // Dave's party of four takes no fifth member.
        string daves = NewParty("Dave");
        // Three joins fill Dave's party to four, so Alice's attempt is refused and the tree still
        // lists the same four.
        foreach (var name in new[] { "Erin", "Finn", "Gina" }) Join(name, "Dave");
        JoinByName("Dave");
        Until(() => Seen("Party is full! Please remove some of the party member first."));
        Assert.Equal(new[] { "Dave", "Erin", "Finn", "Gina" }, Members(daves));
    }

    /// <summary>
    /// The filled slot that shows the given name; First throws if there is none.
    /// </summary>
    static PartyItem Slot(string name) => View.GetComponentsInChildren<PartyItem>().First(i => i.isInParty &&
        i.GetComponentsInChildren<Text>().Any(t => t.name == "_nameText" && t.text == name));

    /// <summary>
    /// Reads one path of the tree and converts it to T, such as an int status or a JObject of
    /// players.
    /// </summary>
    static T Tree<T>(string path) => FirebaseDatabase.Root.Child(path).GetValue().Value.ToObject<T>();

    [Fact]
    public void AnInviteGoesToEachInviteeAndAcceptingOneJoinsTheInvitersParty()
    {
        // Carol exists only on the server, so an invite to her lands in her message list.
        var carol = NewUser("Carol");
        var alice = Login("Alice");
        OpenBattleTab("Alice");
        string mine = PartyManager.currentParty.id;

        // An empty slot opens the invite dialog; Alice finds Carol by name, picks her and invites.
        View.GetComponentsInChildren<PartyItem>().First(i => !i.isInParty).OnClick();
        var dialog = View.inviteDialog;
        Assert.True(dialog.gameObject.activeSelf);
        // A partial name is enough for the search; the matching cell shows Carol as online.
        dialog.GetComponentInChildren<InputField>().text = "Car";
        InviteCellView cell = null;
        Until(() => (cell = UnityEngine.Object.FindObjectsOfType<InviteCellView>().FirstOrDefault(c => c.data != null && c.data.name == "Carol")) != null);
        Assert.Equal("Carol (online)", cell.charNameText.text);
        cell.OnCick();
        dialog.OnInviteFriends();
        // Waits for Carol's message list, then expects one message of type 1 that carries Alice's
        // party id and name.
        Until(() => FirebaseDatabase.Root.Child("messages/userId:" + carol.Id).GetValue().Exists);
        var sent = ((JObject)FirebaseDatabase.Root.Child("messages/userId:" + carol.Id).GetValue().Value).Properties().Single().Value;
        Assert.Equal((1, mine, "Alice"), ((int)sent["type"], (string)sent["content"], (string)sent["fromName"]));

        // Bob invites Alice to his party: the popup asks her, and accepting joins his party.
        string bobs = NewParty("Bob");
        // A type 1 message from Bob with his party key makes Alice's client show the join popup;
        // its left button accepts.
        Line("Bob> POST /message {\"type\":1,\"destination\":\"userId:$me\",\"content\":\"$party_key\",\"fromId\":$user_id,\"fromName\":\"Bob\"}");
        Until(() => Seen("Bob wants you to join the battle!"));
        UnityEngine.Object.FindObjectOfType<SocialPopupNotification>().leftButton.onClick.Invoke();
        Until(() => PartyManager.currentParty?.id == bobs && Slots().SequenceEqual(new[] { "Alice", "Bob" }));
    }

    [Fact]
    public void TheOwnerKicksIdleAndChosenMembersAndClosesThePartyAMemberAddsFriendsAndLeaves()
    {
        var alice = Login("Alice");
        OpenBattleTab("Alice");
        string mine = PartyManager.currentParty.id;

        // Bob's client stopped syncing six minutes ago: the owner's client removes him.
        Join("Bob", "Alice", (FirebaseGW.GetFirebaseTime() - 360000).ToString());
        Join("Carol", "Alice");
        Until(() => Slots().SequenceEqual(new[] { "Alice", "Bob", "Carol" }));
        // The second argument widens the wait, so the owner's idle removal has time to happen.
        Until(() => Seen("Removed party member Bob due to inactivity: ") && Slots().SequenceEqual(new[] { "Alice", "Carol" }), 60);
        Assert.Equal(new[] { "Alice", "Carol" }, Members(mine));

        // The owner kicks Carol from her slot, then closes the party from his own.
        var details = View.detailsPopup;
        Slot("Carol").OnClick();
        // The popup's mode depends on whose slot is clicked: KICK for another member when you own
        // the party, and CLOSE_PARTY for your own slot.
        Assert.Equal(PartyMemberDetailsMode.KICK, details.mode);
        details.OnKickButton();
        Until(() => Slots().SequenceEqual(new[] { "Alice" }));
        Assert.Equal(new[] { "Alice" }, Members(mine));
        Slot("Alice").OnClick();
        Assert.Equal(PartyMemberDetailsMode.CLOSE_PARTY, details.mode);
        details.OnClosePartyButton();
        // Closing ends the party and gives Alice a new one of her own.
        Until(() => PartyManager.currentParty != null && PartyManager.currentParty.id != mine && Slots().SequenceEqual(new[] { "Alice" }));
        Assert.Equal(PartyManager.TERMINATED_STATE, Tree<int>("parties/" + mine + "/status"));

        // In Dave's party Alice adds him as a friend, then leaves.
        string daves = NewParty("Dave");
        JoinByName("Dave");
        Until(() => PartyManager.currentParty?.id == daves && Slots().SequenceEqual(new[] { "Alice", "Dave" }));
        Slot("Dave").OnClick();
        // In a party she does not own, another member's slot offers ADD_FRIEND and her own slot
        // offers LEAVE.
        Assert.Equal(PartyMemberDetailsMode.ADD_FRIEND, details.mode);
        details.OnAddFriendButton();
        Until(() => Call(alice, "GET", "/users/" + alice.Id + "/friends").Any(f => (string)f["name"] == "Dave"));
        Slot("Alice").OnClick();
        Assert.Equal(PartyMemberDetailsMode.LEAVE, details.mode);
        details.OnLeaveButton();
        // Right after leaving, a single member icon remains before the new party fills in.
        Assert.Single(View.GetComponentsInChildren<MemberIcon>());
        Until(() => PartyManager.currentParty != null && PartyManager.currentParty.id != daves && Slots().SequenceEqual(new[] { "Alice" }));
        Assert.Equal(new[] { "Dave" }, Members(daves));
    }

    [Fact]
    public void OnlyTheOwnerSwitchesMatchTypesAndStartsAndOnlyWithThreeSkillsEach()
    {
        var alice = Login("Alice");
        OpenBattleTab("Alice");
        string mine = PartyManager.currentParty.id;
        var stages = BattleObjectiveHandler.Instance;

        // Next moves to Clan War; without a clan the client says so, yet the title and the tree's
        // matchType still change, and Prev returns to Skirmish.
        stages.Next();
        Until(() => Seen("You are not in a clan!"));
        Assert.Equal("Clan War", stages.titleText.text);
        Assert.Equal(1, Tree<int>("parties/" + mine + "/matchType"));
        stages.Prev();
        Until(() => Seen("0 playing now!") && stages.titleText.text == "Skirmish");

        // A member with two skills stops the start.
        Join("Carol", "Alice", skills: "1,2");
        Until(() => Slots().Length == 2);
        PartyManager.Instance.StartBattleAttempt();
        Until(() => Seen("The party member 'Carol' has less than three (3) skills equipped!"));

        // In Bob's party Alice can neither switch the match type nor start.
        string bobs = NewParty("Bob");
        JoinByName("Bob");
        Until(() => PartyManager.currentParty?.id == bobs && Slots().SequenceEqual(new[] { "Alice", "Bob" }));
        stages.Next();
        Until(() => Seen("Only the party owner can switch match types."));
        PartyManager.Instance.StartBattleAttempt();
        Until(() => Seen("Only the party owner can start a battle! "));
        // Bob's party status stays 0 because no start went through.
        Assert.Equal(0, Tree<int>("parties/" + bobs + "/status"));

        // Without three skills worn nobody starts.
        Call(alice, "POST", "/character/skill/unequip", new { id = alice.Hero, abilityid = Call(alice, "GET", "/character/skill/worn/" + alice.Hero)["ids"][0] });
        HeroInventory.Instance().GetEquippedSkills();
        Until(() => !HeroInventory.Instance().IsSkillsEquipped());
        PartyManager.Instance.StartBattleAttempt();
        Until(() => Seen("Please equip 3 skills in your heroes tab!"));
    }

    [Fact]
    public void FightFindsAMatchCountsDownAndLoadsTheArena()
    {
        Login("Alice");
        OpenBattleTab("Alice");

        // Alone in Skirmish, the start finds a match, counts down from 3 and lists Alice in one of
        // the two lineups.
        PartyManager.Instance.StartBattleAttempt();
        Until(() => Seen("Finding Battle"));
        var starting = UnityEngine.Object.FindObjectOfType<BattlePanel2>()._matchStarting;
        Until(() => starting.gameObject.activeInHierarchy && Seen("3!") && screen.ToString().Contains("_noticeText: 3"));
        Assert.Equal("Skirmish", starting.stage.title);
        Assert.Contains("Alice", starting.partyLineup.GetComponentsInChildren<Text>().Select(t => t.text).Concat(
            starting.partyLineupOpponent.GetComponentsInChildren<Text>().Select(t => t.text)));

        Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ArenaTemplate");
        Assert.True(EraDB.inBattle);
        Assert.True(Seen("Loading Battle.."));
    }

    [Fact]
    public void AGameModeIsJoinedDirectlyWhenTheServerAllowsItAndTheLobbyStartsTheNextBattle()
    {
        Login("Alice");
        OpenBattleTab("Alice");
        var panel = UnityEngine.Object.FindObjectOfType<BattlePanel2>();

        // The server refuses mode 1 here; mode 0 joins straight into the arena with a local hero
        // named Alice.
        panel.JoinMatch(1);
        Until(() => Seen("Join Match of mode 1 Failed! "));
        panel.JoinMatch(0);
        Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ArenaTemplate" && Hero.LocalHero != null, 30);
        Assert.Equal("Alice", Hero.LocalHero.uiPlayerNameText.text);

        // After the match the lobby starts another battle.
        GameManager.Instance.photonView.RPC("AddTeamScore", PhotonTargets.All, (int)PunTeams.Team.red, GameManager.Instance.winScore);
        Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Login" && !EraDB.inBattle, 30);
        PartyManager.Instance.StartBattleAttempt();
        Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ArenaTemplate" && Hero.LocalHero != null, 30);
    }

    [Fact]
    public void ClanWarWaitsForFourPartiesASideThenCountsDownAndLoadsTheArena()
    {
        // Bob and Erin (i 0 and 3) create Wolves and Bears and the others ask to join, so Wolves
        // has Bob, Carol and Dave plus Alice, and Bears has Erin, Finn, Gina and Hugo.
        var others = new[] { "Bob", "Carol", "Dave", "Erin", "Finn", "Gina", "Hugo" };
        foreach (var (name, i) in others.Select((n, i) => (n, i)))
        {
            string clan = i < 3 ? "Wolves" : "Bears";
            if (i == 0 || i == 3) Line(name + "> POST /clans {\"clan_name\":\"" + clan + "\",\"type\":0}");
            else
            {
                Line(name + "> GET /clans?type=4&search=" + clan);
                Line(name + "> POST /clans/requestinvite {\"clan_id\":$id}");
            }
        }
        Login("Alice", "Wolves");
        OpenBattleTab("Alice");
        // Switched to Clan War before the start; with only Alice searching, the panel waits for
        // the match to fill and shows no countdown.
        BattleObjectiveHandler.Instance.Next();
        PartyManager.Instance.StartBattleAttempt();
        var starting = UnityEngine.Object.FindObjectOfType<BattlePanel2>()._matchStarting;
        Until(() => starting.gameObject.activeInHierarchy && Seen("Waiting for match fill!"));
        Assert.False(Seen("3!"));

        // The other seven search Clan War from parties of their own.
        foreach (var name in others)
        {
            NewParty(name);
            Line(name + "> POST /match/selectgamemode {\"id\":$hero,\"gamemode\":1}");
        }
        Until(() => Seen("3!"));
        // Keeps only player names from a lineup's texts, sorted and joined, so the two sides
        // compare as single strings.
        string Lineup(PartyLineup l) => string.Join(",", l.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => others.Contains(t) || t == "Alice").OrderBy(t => t));
        Assert.Equal(("Alice,Bob,Carol,Dave", "Erin,Finn,Gina,Hugo"), (Lineup(starting.partyLineup), Lineup(starting.partyLineupOpponent)));
        Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ArenaTemplate" && Hero.LocalHero != null, 30);
    }
}
