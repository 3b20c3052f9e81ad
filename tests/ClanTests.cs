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
    public override void Dispose()
    {
        ((IDictionary<int, BaseMessageController>)typeof(BaseMessageController)
            .GetField("_messageControllers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        SocialInboxSection.messages.Clear();
        base.Dispose();
    }

    // Logged in through the Login scene, then the social panel's clan section opened.
    static SocialClanSection OpenClans()
    {
        StartLogin();
        Until(() => UIHeroCustomizeMenu.Instance != null && UIHeroCustomizeMenu.Instance.isLoggedIn);
        var panel = Object.FindObjectOfType<UILobbyController>().transform.parent.GetComponentInChildren<SocialPanel>(true);
        panel.gameObject.SetActive(true);
        panel.activeSocial = SocialSectionType.CLAN_SECTION;
        Frames(2);
        return Object.FindObjectOfType<SocialClanSection>();
    }

    // The leaderboard's rows as shown: rank, name, medals, members.
    static string[][] Rows() => Object.FindObjectsOfType<SocialClanListCellView>().Where(c => c.active)
        .OrderBy(c => -c.transform.localPosition.y)
        .Select(c => c.GetComponentsInChildren<Text>().Select(t => t.text).ToArray()).ToArray();

    static string Text(Component root, string name) => root.GetComponentsInChildren<Text>(true).First(t => t.name == name).text;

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

        // The players' tab ranks each named player by medals; the friends' tab only the player's friends.
        section.clanLeaderboard.LoadPlayerStats();
        Until(() => Rows().Length == 2 && Rows()[0][1] == "Carol");
        Assert.Equal(new[] { "2", "Bob", "0", "" }, Rows()[1]);
        Call(bob, "POST", "/users/" + bob.Id + "/friends", new { action = "friend", friendId = EraDB.GameDatabase.CurrentUserID });
        section.clanLeaderboard.LoadFriendStats();
        Until(() => Rows().Length == 1);
        Assert.Equal(new[] { "1", "Bob", "0", "" }, Rows()[0]);
    }
}
