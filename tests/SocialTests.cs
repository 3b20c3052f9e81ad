using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Chat, friends and the inbox on the host's Login scene against the server stand-in; a second user is played through the
// server's own calls.
public class SocialTests : GameTest
{
    // The engine's reset sends no OnDisable, so chat sections of earlier scenes stay subscribed to the chat's static events.
    public SocialTests() => ResetChatEvents();
    static void ResetChatEvents()
    {
        ChatManager.OnChangeChannel = (a, b) => { };
        ChatManager.OnAddMessage = (a, b, c) => { };
    }

    public override void Dispose()
    {
        ResetChatEvents();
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
    static T Hidden<T>() => GameObject.Find("Canvas").transform.Find(typeof(T).Name).GetComponent<T>();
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
        // Its party invite names him in the party invite dialog; its clan invite opens the clan invite dialog.
        section.GetComponentInChildren<SocialChatCellView>().OnButton();
        Find<SocialChatMessagePopup>().OnPartyInviteBtn();
        Assert.Equal("Bob", Find<InvitePartyMember>().GetComponentInChildren<InputField>().text);
        section.GetComponentInChildren<SocialChatCellView>().OnButton();
        Find<SocialChatMessagePopup>().OnClanInviteBtn();
        Assert.NotNull(Find<InviteClanMember>());

        // Party: a party of her own carries her line.
        PartyManager.Instance.CreateParty(false);
        Until(() => PartyManager.currentParty != null);
        Send((int)ChatManager.Channels.PARTY, "party on");
        Until(() => chat.GetChatMessages((int)ChatManager.Channels.PARTY).Any(m => m.message == "party on" && m.isMine));

        // Clan: refused while in no clan; once in Bob's clan, his line and hers reach the clan chat.
        Send((int)ChatManager.Channels.CLAN, "nobody hears");
        Until(() => Notice("Message Failed! no such clan"));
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

    [Fact]
    public void AddFriendTakesOnlyTheTypedNameOnceAndTheFriendPopupInvites()
    {
        Lobby("Alice");
        var bob = NewUser("Bob");
        NewUser("Zedd");
        var dialog = Hidden<AddFriendDialog>();
        foreach (var (name, notice) in new[] { ("Zed", "User not found. Please try again."), ("Bob", "Friend has been added"),
                     ("Bo", "User not found. Please try again."), ("Bob", "friend add failed! already friends with Bob"),
                     ("Zed ", "User not found. Please try again.") })
        {
            dialog.SetName(name);
            dialog.OnAddFriendButton();
            Until(() => Notice(notice));
        }
        Until(() => EraDB.friends.Count == 1);

        // The friends tab lists Bob; his row opens his popup, which invites him to a party or a clan by name.
        var friends = Hidden<SocialFriendsSection>();
        friends.gameObject.SetActive(true);
        Assert.Equal(new[] { "Bob" }, Texts(friends, "_nameText"));
        friends.GetComponentInChildren<SocialFriendCellView>().OnButton();
        var popup = Find<SocialFriendMessagePopup>();
        Assert.Equal("Bob", Texts(popup, "_nameText").Single());
        popup.OnPartyInviteBtn();
        Assert.Equal("Bob", Find<InvitePartyMember>().GetComponentInChildren<InputField>().text);
        popup.OnClanInviteBtn();
        Assert.Equal("Bob", Find<InviteClanMember>().GetComponentInChildren<InputField>().text);

        // Once Bob is renamed, the next reload counts Robert as a friend, and Bob no more.
        Call(bob, "POST", "/users/" + bob.Id, new { name = "Robert" });
        dialog.SetName("Zedd");
        dialog.OnAddFriendButton();
        Until(() => EraDB.isFriend("Zedd"));
        Assert.False(EraDB.isFriend("Bob"));
    }

    static SocialInboxCellView Cell(int type) =>
        Find<SocialInboxSection>().GetComponentsInChildren<SocialInboxCellView>().Single(c => c.data.type == type);
    static string Label(Button b) => b.gameObject.activeSelf ? b.GetComponentInChildren<Text>().text : null;

    [Fact]
    public void InboxMessagesFillTheirCellsAndPopupsAndTheirButtonsAct()
    {
        User alice = Lobby("Alice"), bob = NewUser("Bob");
        string party = (string)Call(bob, "POST", "/party", new { character_id = bob.Hero })["party_key"];
        int clan = (int)Call(bob, "POST", "/clans", new { clan_name = "Knights", type = 0 })["id"];
        Call(bob, "POST", "/users/" + bob.Id + "/friends", new { friendId = alice.Id, action = "friend" });
        foreach (var (type, content) in new[] { (MType.STANDART, "hi"), ((MType)MessageCategory.BATTLE_INVITE_MESSAGE, party),
                     (MType.INVITE_CLAN, clan + ",Knights"), (MType.REQUEST_CLAN, "Bob"), (MType.JOINED_CLAN, "Bob") })
            Call(bob, "POST", "/message", new Message((int)type, "userId:" + alice.Id, content, bob.Id, bob.Name, 0));
        Until(() => Find<SocialInboxSection>().GetComponentsInChildren<SocialInboxCellView>().Length == 6);
        Assert.Equal(new[] { "Friend Add from Bob", "New Message from Bob", "Battle Invite from Bob", "Clan Invite from Bob",
                "Join clan request from Bob", "Join clan notification !" },
            SocialInboxSection.messages.Select(m => Cell(m.type).subjectText.text.Split(" (")[0].Trim()));
        Assert.Equal(new[] { " Only add them back if you know this person.", "hi", " Join my team for a battle.", " Join the clan \"Knights\"",
                "Bob wants to join your clan!", "Bob has joined your clan!" },
            SocialInboxSection.messages.Select(m => Cell(m.type).descriptionText.text));

        // The popups come one at a time; Add Back opens the friend dialog, Accept joins the battle party.
        var popup = Find<SocialPopupNotification>();
        var seen = new System.Collections.Generic.List<string>();
        while (seen.Count < 6)
        {
            Until(() => popup.subjectText.text != seen.LastOrDefault() && GameObject.Find("Popup") != null);
            seen.Add(popup.subjectText.text);
            (seen.Count == 1 || seen.Count == 3 ? popup.leftButton : popup.rightButton).onClick.Invoke();
        }
        Assert.Equal(new[] { "Bob added you as a friend!", "Bob sent you a message!", "Bob wants you to join the battle!", "Bob wants you to join a clan!",
            "Bob wants to join your clan!", "Bob has joined your clan!" }, seen);
        Assert.Equal("Bob", Find<AddFriendDialog>().GetComponentInChildren<InputField>().text);
        Assert.Equal(party, PartyManager.partyRef.Key);

        // A collapsed cell's main button opens its expanded form with two buttons; the right one folds it back.
        foreach (var (type, left, right) in new[] { ((int)MessageCategory.ADDFRIEND_MESSAGE, "Add Back", "Block"),
                     ((int)MessageCategory.BATTLE_INVITE_MESSAGE, "Battle", "Decline"), ((int)MType.REQUEST_CLAN, "Accept", "Decline") })
        {
            Cell(type).mainButton.onClick.Invoke();
            var open = Cell(-type);
            Assert.Equal((null, left, right), (Label(open.mainButton), Label(open.leftButton), Label(open.rightButton)));
            open.rightButton.onClick.Invoke();
            Assert.True(Cell(type).mainButton.gameObject.activeSelf);
        }
        // An expanded join request's Accept opens the clan invite screen with the sender.
        Cell((int)MType.REQUEST_CLAN).mainButton.onClick.Invoke();
        Cell((int)MType.REQUEST_CLAN_X).leftButton.onClick.Invoke();
        Assert.Equal("Bob", Find<InviteClanMember>().GetComponentInChildren<InputField>().text);
    }

    [Fact]
    public void TheOlderChatPanelListsItsChannelsAndShowsTheJoinedChannelsMessages()
    {
        Lobby("Alice");
        var panel = Hidden<UIPanelChat>();
        panel.gameObject.SetActive(true);
        Until(() => panel.channels.Count == 4);
        Assert.Equal(new[] { "Get-Wrecked 0", "Get-Wrecked 1", "Get-Wrecked 2", "Get-Wrecked 3" }, Texts(panel, "nameText"));

        // Joining channel 1 shows its message tab; my line and another's show there, a line for an unjoined channel does not.
        panel.channels[1].OnClick();
        Frames(2);
        panel.GetComponentInChildren<InputField>().text = "hi all";
        panel.SendButton_OnClick();
        panel.ReceiveMessage(new ChatMessage(1, "Bob", "hi Alice", false) { senderID = 99 });
        panel.ReceiveMessage(new ChatMessage(2, "Bob", "elsewhere", false) { senderID = 99 });
        panel.ReceiveMessage(new ChatMessage(1, "Alice", "hi all", true) { senderID = EraDB.GameDatabase.CurrentUserID });
        Assert.Equal(new[] { "hi all", "hi Alice" }, panel.GetComponentsInChildren<UIChatMessage>().Select(m => m.messageText.text));
        Assert.Equal(new[] { true, false }, panel.GetComponentsInChildren<UIChatMessage>().Select(m => m.isMine));

        // A channel keeps its last 10 lines.
        for (int i = 0; i < 10; i++) panel.ReceiveMessage(new ChatMessage(1, "Bob", "line " + i, false) { senderID = 99 });
        Assert.Equal(10, panel.channels[1].msgs.Count);
        Assert.Equal("line 0", panel.channels[1].msgs[0].message);
    }
}
