using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Clan jobs from the host's Login scene: the social panel's clan section against the server stand-in; other players are
// played through the server's own paths.
public class ClanTests : GameTest
{
    const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;

    // The message controllers' static table outlives a scene; each test's scene registers its own.
    static void ForgetControllers() =>
        ((IDictionary<int, BaseMessageController>)typeof(BaseMessageController).GetField("_messageControllers", Hidden).GetValue(null)).Clear();

    public ClanTests() => ForgetControllers();

    public override void Dispose()
    {
        ForgetControllers();
        SocialInboxSection.messages.Clear();
        // The queued notices the messages left (GameTest clears the queued popups).
        var notices = typeof(UINotification).GetField("_dataList", Hidden);
        notices.FieldType.GetMethod("Clear").Invoke(notices.GetValue(null), null);
        FirebaseGW.StopClanChannel();
        base.Dispose();
    }

    // This device's player, named and with a hero, logged in through the Login scene; picking the hero unlocks the lobby's
    // tabs (without one the hero list locks them), then the social panel's clan section opened.
    SocialClanSection OpenClans()
    {
        var me = ThisDevice("Alice", 1);
        StartLogin();
        MenuCharBtn hero = null;
        Until(() => (hero = Object.FindObjectsOfType<MenuCharBtn>().FirstOrDefault(b => b.char_id == me.Hero)) != null);
        hero.InputAction();
        Line("MainLobbyView.ManualScreenSelect 3");
        Frames(2);
        return Object.FindObjectOfType<SocialClanSection>();
    }

    // The leaderboard's rows as shown: rank, name, medals, members.
    static string[][] Rows() => Object.FindObjectsOfType<SocialClanListCellView>().Where(c => c.active)
        .OrderBy(c => -c.transform.localPosition.y)
        .Select(c => c.GetComponentsInChildren<Text>().Select(t => t.text).ToArray()).ToArray();

    static string[][] Members(Component desc) => desc.GetComponentsInChildren<SocialClanMemberCellView>().Where(c => c.active)
        .OrderBy(c => -c.transform.localPosition.y).Select(c => c.GetComponentsInChildren<Text>().Select(t => t.text).ToArray()).ToArray();
    static void Open(string clan) => Object.FindObjectsOfType<SocialClanListCellView>().First(c => c.active && c.GetComponentsInChildren<Text>().Any(t => t.text == clan)).OnButton();

    // The inbox opened, as the social screen shows it, and its cells as drawn.
    static SocialInboxSection Inbox()
    {
        var inbox = Object.FindObjectOfType<UILobbyController>().GetComponentInChildren<SocialInboxSection>(true);
        inbox.gameObject.SetActive(true);
        inbox.Refresh();
        return inbox;
    }
    static SocialInboxCellView Cell(SocialInboxSection inbox) => inbox.GetComponentsInChildren<SocialInboxCellView>().Single(c => c.active);

    static string Text(Component root, string name) => root.GetComponentsInChildren<Text>(true).First(t => t.name == name).text;
    static InputField Input(Component root, string name) => root.GetComponentsInChildren<InputField>(true).First(t => t.name == name);
    static string Notice() => Text(Object.FindObjectOfType<UINotification>(), "_notificationMessage");
    static bool Shown(Component root, string name) => root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject.activeInHierarchy;

    [Fact]
    public void LeaderboardsListClansPlayersAndFriendsWithTheirMedals()
    {
        User bob = NewUser("Bob"), carol = NewUser("Carol");
        Call(bob, "POST", "/clans", new { clan_name = "Knights", clan_motto = "ni", type = 0 });
        Call(carol, "POST", "/clans", new { clan_name = "Rooks", clan_motto = "", type = 1 });
        Call(carol, "POST", "/character/data/update", new { id = carol.Hero, experience = 0, gold = 0, kills = 0, deaths = 0, wins = 0, losses = 0, medals = 12345 });
        var section = OpenClans();

        Until(() => Rows().Length == 2);
        Assert.Equal(new[] { "1", "Rooks", "12k", "1" }, Rows()[0]);
        Assert.Equal(new[] { "2", "Knights", "0", "1" }, Rows()[1]);
        Assert.Equal("Members", Text(section, "MembersHeader"));

        // The first enable asks for the clans twice (OnEnable and Start): the second answer lands before the tab switches.
        for (int i = 0; i < 30; i++) { Frames(1); System.Threading.Thread.Sleep(10); }
        // The search lists the clans whose names hold the text typed.
        Input(section, "_searchInput").text = "rook";
        section.clanLeaderboard.OnSearchButton();
        Until(() => Rows().Length == 1);
        Assert.Equal("Rooks", Rows()[0][1]);
        // The players' tab ranks each named player by medals; the friends' tab only the player and the player's friends.
        section.clanLeaderboard.LoadPlayerStats();
        Until(() => Rows().Length == 3 && Rows()[0][1] == "Carol");
        Assert.Equal(new[] { "2", "Bob", "0", "" }, Rows()[1]);
        Assert.Equal(new[] { "3", "Alice", "0", "" }, Rows()[2]);
        var me = new User { Id = EraDB.GameDatabase.CurrentUserID, Key = EraDB.GameDatabase.CurrentToken };
        Call(me, "POST", "/users/" + me.Id + "/friends", new { action = "friend", friendId = bob.Id });
        section.clanLeaderboard.LoadFriendStats();
        Until(() => Rows().Length == 2);
        Assert.Equal(new[] { "1", "Bob", "0", "" }, Rows()[0]);
    }

    [Fact]
    public void CreatingAClanMakesThePlayerItsOwnerAndEditingPostsTheChanges()
    {
        var bob = NewUser("Bob");
        var section = OpenClans();
        var board = section.clanLeaderboard;
        Assert.True(Shown(board, "CreateJoinButtons"));
        var dialog = Object.FindObjectOfType<UILobbyController>().GetComponentInChildren<CreateEditClanDialog>(true);

        // An empty name is refused with the server's reason.
        board.OnCreateButton();
        Assert.Equal("Create Clan", Text(dialog, "_titleText"));
        dialog.OnSave();
        Until(() => Notice() == "Create clan failed! a clan name has 3 to 24 characters");
        Assert.Null(ClanManager.Instance.playerClan);

        board.OnCreateButton();
        Input(dialog, "_clanNameText").text = "Wolves";
        Input(dialog, "_clanMottoText").text = "We hunt";
        dialog.isPrivate = true;
        dialog.OnSave();
        Until(() => ClanManager.Instance.playerClan != null && Rows().Length == 1);
        Assert.Equal("Might owner of Wolves", Text(ClanManager.Instance, "myClanText"));
        Assert.Equal(new[] { "1", "Wolves", "0", "1" }, Rows()[0]);
        Assert.True(Shown(board, "ViewMyClanButton"));

        // The clan's chat channel is listened to.
        int id = ClanManager.Instance.playerClanId;
        var clanChat = ChatManager.Instance.GetChatMessages((int)ChatManager.Channels.CLAN);
        Call(bob, "POST", "/message", new Message((int)MType.STANDART, "clan:" + id, "hi wolves", bob.Id, bob.Name, 0));
        Until(() => clanChat.Count == 1);
        Assert.Equal("hi wolves", clanChat[0].message);

        // The owner views the clan and edits it: the description shows the change and the server keeps it.
        board.OnViewMyClanButton();
        var desc = section.clanDescription;
        Assert.Equal(("Wolves", "We hunt", "Private"), (Text(desc, "_nameText"), Text(desc, "_mottoText"), Text(desc, "_typeText")));
        desc.OnInfoButton();
        Assert.Equal(("Edit Clan", "Wolves"), (Text(dialog, "_titleText"), Input(dialog, "_clanNameText").text));
        Input(dialog, "_clanMottoText").text = "We howl";
        dialog.isPublic = true;
        var before = ClanManager.Instance.playerClan;
        dialog.OnSave();
        Assert.Equal(("We howl", "Public"), (Text(desc, "_mottoText"), Text(desc, "_typeText")));
        Until(() => ClanManager.Instance.playerClan != before);
        var stored = Call(bob, "GET", "/clans?type=4&search=Wolves")[0];
        Assert.Equal(("We howl", 0), ((string)stored["motto"], (int)stored["type"]));
    }

    [Fact]
    public void APlayerViewsJoinsAndLeavesAPublicClanAndAsksToJoinAPrivateOne()
    {
        User bob = NewUser("Bob"), carol = NewUser("Carol");
        int knights = (int)Call(bob, "POST", "/clans", new { clan_name = "Knights", clan_motto = "ni", type = 0 })["id"];
        Call(carol, "POST", "/clans", new { clan_name = "Rooks", clan_motto = "", type = 1 });
        var section = OpenClans();
        var desc = section.clanDescription;
        Until(() => Rows().Length == 2);

        // A public clan's details and members; a member's popup.
        Open("Knights");
        Until(() => Members(desc).Length == 1);
        Assert.Equal(("Knights", "ni", "Public", "1"), (Text(desc, "_nameText"), Text(desc, "_mottoText"), Text(desc, "_typeText"), Text(desc, "_rankText")));
        Assert.Equal(new[] { "1", "Bob", "0", "1" }, Members(desc)[0]);
        Assert.True(Shown(desc, "JoinButton") && !Shown(desc, "RequestButton") && !Shown(desc, "MyClanButtons"));
        desc.GetComponentsInChildren<SocialClanMemberCellView>().First(c => c.active).OnButton();
        var popup = desc.GetComponentInChildren<ClanMemberPopup>();
        Assert.Equal("Bob", Text(popup, "_nameText"));
        Assert.False(Shown(popup, "_kickButton"));

        // Joining makes it the player's clan; leaving clears it, its label and its chat.
        desc.OnJoinButton();
        Until(() => Members(desc).Length == 2);
        Assert.Equal(knights, ClanManager.Instance.playerClanId);
        Assert.True(Shown(desc, "MyClanButtons") && !Shown(desc, "JoinButton"));
        Until(() => Text(ClanManager.Instance, "myClanText") == "Member of Knights");
        Call(bob, "POST", "/message", new Message((int)MType.STANDART, "clan:" + knights, "hi knights", bob.Id, bob.Name, 0));
        Until(() => ChatManager.Instance.GetChatMessages((int)ChatManager.Channels.CLAN).Count == 1);
        desc.OnLeaveButton();
        Until(() => Members(desc).Length == 1);
        Assert.Null(ClanManager.Instance.playerClan);
        Assert.Equal("", Text(ClanManager.Instance, "myClanText"));
        Assert.True(Shown(desc, "JoinButton"));
        Call(bob, "POST", "/message", new Message((int)MType.STANDART, "clan:" + knights, "anyone?", bob.Id, bob.Name, 0));
        desc.OnLeaveButton();
        Until(() => Notice() == "Leave clan failed! you are not in a clan");
        Assert.DoesNotContain(ChatManager.Instance.GetChatMessages((int)ChatManager.Channels.CLAN), m => m.message == "anyone?");

        // A private clan takes a request, which reaches its owner.
        desc.OnBackButton();
        Open("Rooks");
        Assert.True(Shown(desc, "RequestButton") && !Shown(desc, "JoinButton"));
        desc.OnRequestButton();
        Until(() => Server.Messages.ContainsKey("userId:" + carol.Id));
        Assert.Equal((int)MType.REQUEST_CLAN, (int)Server.Messages["userId:" + carol.Id][0]["type"]);
        Assert.Null(ClanManager.Instance.playerClan);

        // Joining again after leaving.
        desc.OnBackButton();
        Open("Knights");
        desc.OnJoinButton();
        Until(() => Text(ClanManager.Instance, "myClanText") == "Member of Knights");
    }

    [Fact]
    public void AnInvitedPlayerViewsTheClanFromTheInboxAndJoinsIt()
    {
        var carol = NewUser("Carol");
        int rooks = (int)Call(carol, "POST", "/clans", new { clan_name = "Rooks", clan_motto = "caw", type = 1 })["id"];
        var section = OpenClans();
        Call(carol, "POST", "/message", new Message((int)MType.INVITE_CLAN, "userId:" + EraDB.GameDatabase.CurrentUserID, rooks + ",Rooks", carol.Id, carol.Name, 0));
        Until(() => SocialInboxSection.messages.Count == 1);

        var inbox = Inbox();
        Assert.Equal(" Join the clan \"Rooks\"", Cell(inbox).descriptionText.text);
        Cell(inbox).mainButton.onClick.Invoke();
        Assert.Equal("View Clan", Cell(inbox).leftButton.GetComponentInChildren<Text>().text);
        Cell(inbox).leftButton.onClick.Invoke();
        var desc = section.clanDescription;
        Until(() => desc.gameObject.activeInHierarchy && Text(desc, "_nameText") == "Rooks");
        Assert.True(Shown(desc, "RequestButton"));

        // The invitation lets the player into the private clan.
        desc.OnRequestButton();
        Until(() => ClanManager.Instance.playerClan != null);
        Assert.Equal(rooks, ClanManager.Instance.playerClanId);
        Assert.Equal("Member of Rooks", Text(ClanManager.Instance, "myClanText"));
        Assert.True(Shown(desc, "MyClanButtons"));
    }

    [Fact]
    public void AnOwnerInvitesAPlayerWhoAskedToJoin()
    {
        var bob = NewUser("Bob");
        var section = OpenClans();
        var dialog = Object.FindObjectOfType<UILobbyController>().GetComponentInChildren<CreateEditClanDialog>(true);
        section.clanLeaderboard.OnCreateButton();
        Input(dialog, "_clanNameText").text = "Wolves";
        dialog.isPrivate = true;
        dialog.OnSave();
        Until(() => ClanManager.Instance.playerClan != null);
        int wolves = ClanManager.Instance.playerClanId;

        // Bob asks to join; the request's popup Accepts by opening the invite screen on his name.
        Assert.Equal("request_sent", (string)Call(bob, "POST", "/clans/requestinvite", new { clan_id = wolves })["result"]);
        Line("press Accept");
        var screen = Object.FindObjectOfType<InviteClanMember>();
        Until(() => screen.GetComponentsInChildren<InviteClanCellView>().Any(c => c.active && c.data.name == "Bob"));
        screen.GetComponentsInChildren<InviteClanCellView>().First(c => c.active && c.data.name == "Bob").OnCick();
        screen.OnInviteFriends();
        Until(() => Server.Messages.ContainsKey("userId:" + bob.Id));
        var invite = Server.Messages["userId:" + bob.Id][0];
        Assert.Equal(((int)MType.INVITE_CLAN, wolves + ",Wolves"), ((int)invite["type"], (string)invite["content"]));
        Assert.False(screen.gameObject.activeSelf);

        // With the invitation, Bob's request lets him in.
        Assert.Equal("joined_succesfully", (string)Call(bob, "POST", "/clans/requestinvite", new { clan_id = wolves })["result"]);

        // Carol's request is Accepted from its inbox row the same way.
        var carol = NewUser("Carol");
        Call(carol, "POST", "/clans/requestinvite", new { clan_id = wolves });
        Until(() => SocialInboxSection.messages.Count == 2);
        var inbox = Inbox();
        SocialInboxCellView Row() => inbox.GetComponentsInChildren<SocialInboxCellView>().First(c => c.active && c.data.fromName == "Carol");
        Row().mainButton.onClick.Invoke();
        Row().leftButton.onClick.Invoke();
        Until(() => screen.GetComponentsInChildren<InviteClanCellView>().Any(c => c.active && c.data.name == "Carol"));

        // Only Carol is selected and invited: Bob's earlier selection is gone.
        screen.GetComponentsInChildren<InviteClanCellView>().First(c => c.active && c.data.name == "Carol").OnCick();
        Until(() => screen.GetComponentsInChildren<InviteClanCellView>().Where(c => c.active).Select(c => c.data.name).SequenceEqual(new[] { "Carol" }));
        screen.OnInviteFriends();
        Until(() => Server.Messages.ContainsKey("userId:" + carol.Id));
        Assert.Single(Server.Messages["userId:" + bob.Id]);
    }
}
