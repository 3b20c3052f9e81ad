using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Chat, friends and the inbox on the host's Login scene against the server stand-in; a second user is played through the
// server's own calls.
public class SocialTests : GameTest
{
    public override void Dispose()
    {
        SocialInboxSection.messages.Clear();
        PartyManager.currentParty = null;
        FirebaseGW.ResetParty();
        FirebaseGW.StopClanChannel();
        EraDB.friends.Clear();
        EraDB.friendNames.Clear();
        base.Dispose();
    }

    // A fresh device logged in by the Login scene, named through the server as the alias window would, listening to its
    // inbox and the global chat with a hero picked, as picking a hero leaves it.
    User Lobby(string name)
    {
        StartLogin();
        Until(() => EraDB.GameDatabase != null && EraDB.GameDatabase.IsLogin());
        var me = new User { Id = EraDB.GameDatabase.CurrentUserID, Key = EraDB.GameDatabase.CurrentToken, Name = name };
        Call(me, "POST", "/users/" + me.Id, new { name });
        HeroData.Instance.charId = (int)Call(me, "POST", "/character", new { type = 1 })["id"];
        HeroData.Instance.classId = 1;
        FirebaseGW.ListenToMessages();
        FirebaseGW.SetGlobalChannel();
        FirebaseGW.ListenToGlobalMessages();
        return me;
    }

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static string[] Texts(Component under, string name) =>
        under.GetComponentsInChildren<Text>().Where(t => t.name == name).Select(t => t.text).ToArray();
    static bool Notice(string text) => Object.FindObjectsOfType<Text>().Any(t => t.name == "_notificationMessage" && t.text == text);

    static void Send(int channel, string text)
    {
        Find<SocialChatSection>().SetCurrentChannel(channel);
        Find<SocialChatSendMessage>().GetComponentInChildren<InputField>().text = text;
        Find<SocialChatSendMessage>().OnButton();
    }

    [Fact]
    public void ChatOnEachChannelReachesTheSectionAndItsPopupAddsTheSenderAsFriend()
    {
        Lobby("Alice");
        User bob = NewUser("Bob");
        var chat = ChatManager.Instance;
        var section = Find<SocialChatSection>();

        // The party channel refuses without a party and keeps the text.
        Send((int)ChatManager.Channels.PARTY, "anyone?");
        Until(() => Notice("You're not in a party!"));
        Assert.Equal("anyone?", Find<SocialChatSendMessage>().GetComponentInChildren<InputField>().text);

        // Global: Bob's line shows in the section; tapping his name opens the popup, whose add friend adds him.
        section.SetCurrentChannel((int)ChatManager.Channels.ALL);
        Call(bob, "POST", "/message", new Message((int)MType.STANDART, "global:all", "hello from Bob", bob.Id, bob.Name, 0));
        Until(() => Texts(section, "_messageText").Contains("hello from Bob"));
        Assert.Equal(new[] { "Bob" }, Texts(section, "_nameText"));
        section.GetComponentInChildren<SocialChatCellView>().OnButton();
        Assert.Equal("Bob", Texts(Find<SocialChatMessagePopup>(), "_nameText").Single());
        Find<SocialChatMessagePopup>().OnAddFriendBtn();
        Assert.Null(Find<SocialChatMessagePopup>());
        Assert.Equal("Bob", Find<AddFriendDialog>().GetComponentInChildren<InputField>().text);
        Find<AddFriendDialog>().OnAddFriendButton();
        Until(() => Notice("Friend has been added") && EraDB.isFriend("Bob"));

        // Party: a party of her own carries her line.
        PartyManager.Instance.CreateParty(false);
        Until(() => PartyManager.currentParty != null);
        Send((int)ChatManager.Channels.PARTY, "party on");
        Until(() => chat.GetChatMessages((int)ChatManager.Channels.PARTY).Any(m => m.message == "party on" && m.isMine));

        // Clan: once in Bob's clan, his line and hers reach the clan chat.
        int clan = (int)Call(bob, "POST", "/clans", new { clan_name = "Knights", type = 0 })["id"];
        Call(new User { Id = EraDB.GameDatabase.CurrentUserID, Key = EraDB.GameDatabase.CurrentToken }, "POST", "/clans/requestinvite", new { clan_id = clan });
        EraDB.GameDatabase.GetClan();
        Until(() => ClanManager.Instance.playerClanId == clan);
        Send((int)ChatManager.Channels.CLAN, "for the clan");
        Call(bob, "POST", "/message", new Message((int)MType.STANDART, "clan:" + clan, "welcome", bob.Id, bob.Name, 0));
        Until(() => Texts(section, "_messageText").Intersect(new[] { "for the clan", "welcome" }).Count() == 2);

        // A channel keeps its last 100 lines.
        for (int i = 1; i <= 100; i++)
            Call(bob, "POST", "/message", new Message((int)MType.STANDART, "global:all", "line " + i, bob.Id, bob.Name, 0));
        var global = chat.GetChatMessages((int)ChatManager.Channels.ALL);
        Until(() => global.Last().message == "line 100");
        Assert.Equal(100, global.Count);
        Assert.Equal("line 1", global[0].message);
    }
}
