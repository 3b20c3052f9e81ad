/*
 * Tests drive the Login scene's account dialogs and menus through their own handlers, then read
 * the outcome from the on-screen notice, the EraDB singleton, PlayerPrefs or direct server calls.
 * A test usually logs in first, finds serialized parts by name with Part, fills inputs with Type
 * or Line, calls the handler, and waits on a condition with Until before asserting. Dispose resets
 * the static state that outlives each test instance: version, friend lists, game data, clan
 * channel, link flag, Facebook user, the notification queue and the gateway listener. Gateway
 * supplies a listener that answers every request with 502, for the server-down test.
 */
using System.Linq;
using Facebook.Unity;
using GameUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The account jobs from the host's Login scene against the server stand-in: version check, data, device login, linking,
// names, e-mail and password, log out, referral, the old name login.
public class AccountTests : GameTest
{
    public override void Dispose()
    {
        // Restores the version that AnOldClientIsShownTheUpdatePanels changes, so the next test
        // passes the version check.
        EraDB.GAME_VERSION = "1.0.60";
        EraDB.friends.Clear();
        EraDB.friendNames.Clear();
        GameDatabase.GetAllGameData().Clear();
        FirebaseGW.StopClanChannel();
        typeof(EraDB).GetProperty("CurrentUserIsLinked").SetValue(null, false);
        FB.SetSignedInUser(null, null);
        // Null unless the test called Gateway, hence the null-conditional close.
        gateway?.Close();
        typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
        ((System.Collections.Generic.Queue<NotificationData>)typeof(UINotification).GetField("_dataList", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
        base.Dispose();
    }

    /// <summary>
    /// Null until login creates it, which is why Login checks it before calling IsLogin, relying on
    /// &amp;&amp; short-circuiting.
    /// </summary>
    static EraDB Db => EraDB.GameDatabase;

    // A device logged in from the Login scene, as the start does.
    static void Login()
    {
        StartLogin();
        Until(() => Db != null && Db.IsLogin() && UIHeroCustomizeMenu.Instance.isLoggedIn);
    }

    // The object named `name` under `owner`, active or not (the serialized parts the scene holds).
    static T Part<T>(Component owner, string name) where T : Component =>
        owner.GetComponentsInChildren<T>(true).First(x => x.name == name);

    // A dialog of the canvas, opened as its button in the scene does.
    static T Open<T>() where T : Component
    {
        var dialog = InCanvas<T>();
        dialog.gameObject.SetActive(true);
        return dialog;
    }

    static T InCanvas<T>() where T : Component => Object.FindObjectOfType<CanvasScaler>().GetComponentsInChildren<T>(true).First();

    // The notice on screen now.
    static string Notice() =>
        Object.FindObjectOfType<UINotification>() is UINotification n ? Part<Text>(n, "_notificationMessage").text : null;

    /// <summary>
    /// A negative check: ten frames give a handler time to show a notice, and an empty or null
    /// message both count as none.
    /// </summary>
    static void NoNotice()
    {
        Frames(10);
        Assert.True(string.IsNullOrEmpty(Notice()));
    }

    /// <summary>
    /// Sets the field's text directly, as if the user had typed it.
    /// </summary>
    static void Type(Component owner, string field, string text) => Part<InputField>(owner, field).text = text;

    [Fact]
    public void AnOldClientIsShownTheUpdatePanels()
    {
        EraDB.GAME_VERSION = "0.9.0";
        StartLogin();
        Frames(1);
        // Part includes inactive children, so both panels can be fetched while the bad-version
        // panel is still hidden.
        var panel = InCanvas<UIBadVersionPanel>();
        GameObject required = Part<Transform>(panel, "updateRequiredPanel").gameObject, recommended = Part<Transform>(panel, "updateRecommendedPanel").gameObject;
        Until(() => panel.gameObject.activeSelf);
        Assert.True(required.activeSelf);
        Assert.False(recommended.activeSelf);

        // Closing first makes the next Until wait for the panel to reopen, rather than pass on the
        // one already showing.
        panel.ClosePanel();
        EraDB.GAME_VERSION = "1.0.1";
        LoginSceneController.Instance.CheckVersion();
        Until(() => panel.gameObject.activeSelf);
        Assert.True(recommended.activeSelf);
        Assert.False(required.activeSelf);
        Assert.False(Db.IsLogin());
    }

    [Fact]
    public void LoginLoadsTheGameConfigsAndTheItemAndSkillTables()
    {
        StartLogin();
        Frames(1);
        var item = DatabaseContainer.Instance.ItemDB.Items[0];
        var skill = DatabaseContainer.Instance.SkillDB.Skills[0];
        (string itemName, string skillName) = (item.gameData.itemName, skill.skillData.name);
        // Blanking both names means the wait can pass only once the tables are loaded again, and
        // the comparison shows the same names came back.
        item.gameData.itemName = skill.skillData.name = "";
        Until(() => GameDatabase.GetAllGameData().Count > 0 && item.gameData.itemName != "" && skill.skillData.name != "");
        Assert.Equal((itemName, skillName), (item.gameData.itemName, skill.skillData.name));
        Assert.Equal("5", GameDatabase.GetGameData("GAME_RESPAWN_TIME"));
    }

    [Fact]
    public void ADeviceLogsInAndSeesThePlayersOnline()
    {
        NewUser("Alice");
        Login();
        var counter = Part<Text>(Db, "totalOnlinePlayers");
        // The count text starts empty, so the test waits for it to be filled before comparing.
        Until(() => counter.text != "");
        Assert.Equal("2", counter.text);
        Assert.Equal("", PlayerPrefs.GetString("playerAlias"));
        Assert.True(string.IsNullOrEmpty(Db.CurrentUserName));
    }

    [Fact]
    public void TheDeviceIsLinkedToANewEmailAccount()
    {
        var bob = NewUser("Bob");
        Call(bob, "POST", "/users/uuid/update", new { name = "bob@arena.example", password = "secret1", type = 1 });
        Login();
        var dialog = Open<LinkEraDialog>();
        // No password is typed yet, so this first attempt must be turned down without any notice.
        Type(dialog, "_usernameInputField", "me@arena.example");
        dialog.OnLinkEraClicked();
        NoNotice();

        Type(dialog, "_passwordInputField", "mypass1");
        Type(dialog, "_usernameInputField", "bob@arena.example");
        dialog.OnLinkEraClicked();
        Until(() => Notice() == "Acct Linking Failed...Email already in use");

        // Reuses `dialog`: its password field still holds "mypass1", so only the username needs
        // retyping.
        Open<LinkEraDialog>();
        Type(dialog, "_usernameInputField", "me@arena.example");
        dialog.OnLinkEraClicked();
        Until(() => Notice() == "Linking account successfull.");
        Assert.False(dialog.gameObject.activeSelf);
        Assert.True(Part<Transform>(InCanvas<SettingsPanel>(), "_linkedAccountOptions").gameObject.activeSelf);
        Assert.True(Part<Transform>(UIHeroCustomizeMenu.Instance, "lobbyMainMenuAccountLinkedOptions").gameObject.activeSelf);
        // Asks the server directly, with this device's id and token, whether the account is now
        // linked.
        Assert.Equal("true", (string)Call(new User { Id = Db.CurrentUserID, Key = Db.CurrentToken }, "GET", "/users/uuid/linked")["hasUUID"]);
    }

    [Fact]
    public void ALinkedAccountSignsInOnThisDevice()
    {
        User alice = NewUser("Alice"), bob = NewUser("Bob");
        // Bob gets an e-mail login, a friend and a clan, so the sign-in can be checked by the
        // friend list and clan it loads.
        Call(bob, "POST", "/users/uuid/update", new { name = "bob@arena.example", password = "secret1", type = 1 });
        Call(bob, "POST", "/users/" + bob.Id + "/friends", new { action = "friend", friendId = alice.Id });
        Call(bob, "POST", "/clans", new { clan_name = "Wolves", type = 0 });
        Login();
        var dialog = Open<LinkEraDialog>();
        Type(dialog, "_usernameInputField", "bob@arena.example");
        Type(dialog, "_passwordInputField", "wrong12");
        dialog.OnExistingLink();
        Until(() => Notice() == "Acct Linking Failed...Wrong password/account combination");

        // The username field still holds Bob's address, so only the password is retyped.
        Open<LinkEraDialog>();
        Type(dialog, "_passwordInputField", "secret1");
        dialog.OnExistingLink();
        Until(() => Notice() == "Linking account successfull.");
        Assert.Equal((bob.Id, "Bob"), (Db.CurrentUserID, Db.CurrentUserName));
        Until(() => EraDB.friends.Count == 1);
        Assert.Equal("Alice", EraDB.friends[0].name);
        Until(() => ClanManager.Instance.playerClan != null);
        Assert.Equal("Wolves", ClanManager.Instance.playerClan.description.name);
    }

    [Fact]
    public void FacebookLinksAndSignsInOnlyWithASignedInUser()
    {
        var bob = NewUser("Bob");
        Call(bob, "POST", "/users/uuid/update", new { name = "fb-bob", password = "fb-bob:token", type = 2 });
        Login();
        var me = new User { Id = Db.CurrentUserID, Key = Db.CurrentToken };
        var dialog = Open<LinkFacebookDialog>();
        // With no Facebook user signed in, neither click may show a notice.
        dialog.OnLinkEraClicked();
        Frames(2);
        dialog.OnLinkEraClicked();
        NoNotice();

        // The link also sends the profile's e-mail as the account's.
        FB.SetSignedInUser("fb-me", "t1", "me@fb.example");
        dialog.OnLinkEraClicked();
        var shown = new System.Collections.Generic.HashSet<string>();
        // Every notice seen is collected, because one may replace the other between polls; the two
        // can come in either order.
        Until(() => { shown.Add(Notice()); return shown.Contains("Linking account successfull.") && shown.Contains("Succesfully updated email"); });
        Assert.Equal("true", (string)Call(me, "GET", "/users/uuid/linked")["hasUUID"]);
        // A second device links by the e-mail the Facebook link sent, with the password built from
        // the "fb:" prefix, user id and token given to SetSignedInUser.
        Call(null, "POST", "/users/uuid/link", new { name = "me@fb.example", password = "fb:fb-me:t1", type = 1, uuid = "other" });

        FB.SetSignedInUser("fb-bob", "t2");
        // An existing link with fb-bob's login switches this device to Bob's account.
        Open<LinkFacebookDialog>().OnExistingLink();
        Until(() => Db.CurrentUserID == bob.Id);
        Assert.Equal("Bob", Db.CurrentUserName);
    }

    [Fact]
    public void ANewPlayerChoosesAndChangesTheName()
    {
        // Bob's account takes the name "Bob", so the device's attempt to choose it must fail as
        // taken.
        NewUser("Bob");
        Login();
        var menu = MenuController.Instance;
        var alias = Part<InputField>(menu, "LobbyHeroAliasInputField");
        Until(() => alias.text != "");
        string first = alias.text;
        menu.GetRandomName();
        Assert.NotEqual(first, alias.text);

        alias.text = "";
        // An empty alias must be turned down without a notice.
        menu.LoginAliasToContinue();
        NoNotice();
        alias.text = "Bob";
        menu.LoginAliasToContinue();
        Until(() => Notice() == "Save username failed... the name Bob is taken");

        alias.text = "Newcomer";
        menu.LoginAliasToContinue();
        Until(() => Db.CurrentUserName == "Newcomer");
        Assert.Equal("Newcomer", PlayerPrefs.GetString("playerAlias"));
        Assert.False(menu.LobbyHeroAliasWindow.activeSelf);

        var change = Open<UIChangeUsername>();
        Line("UsernameInputField=Renamed");
        change.ChangeUsername();
        Until(() => Db.CurrentUserName == "Renamed");
        Assert.Equal("Renamed", Part<Text>(Db, "nameFieldOnHome").text);
    }

    [Fact]
    public void EmailAndPasswordChangeWithTheCurrentPassword()
    {
        Login();
        var me = new User { Id = Db.CurrentUserID, Key = Db.CurrentToken };
        // Gives the device account a known e-mail and password on the server, so the dialogs have
        // a current password to check.
        Call(me, "POST", "/users/uuid/update", new { name = "me@arena.example", password = "secret1", type = 1 });

        var pass = Open<PasswordEraDialog>();
        Type(pass, "_oldPasswordInputField", "secret1");
        Type(pass, "_passwordInputField1", "newpass1");
        Type(pass, "_passwordInputField2", "newpass2");
        pass.OnUpdatePassEraClicked();
        Until(() => Notice() == "Passwords are not equal or values are missing!");
        Type(pass, "_passwordInputField2", "newpass1");
        pass.OnUpdatePassEraClicked();
        Until(() => Notice() == "Succesfully updated pass");

        var email = Open<EmailEraDialog>();
        Type(email, "_emailInputField", "new@arena.example");
        Type(email, "_passwordInputField", "secret1");
        email.OnUpdateEmailEraClicked();
        // The password was changed just above, so the old one is now rejected.
        Until(() => Notice() == "Error! Wrong password/account combination");
        Type(email, "_passwordInputField", "newpass1");
        email.OnUpdateEmailEraClicked();
        Until(() => Notice() == "Succesfully updated email");
        // A fresh link from another device with the new address and password shows that both
        // changes reached the server.
        Call(null, "POST", "/users/uuid/link", new { name = "new@arena.example", password = "newpass1", type = 1, uuid = "other" });
    }

    [Fact]
    public void BackFromTheHeroListLogsOutAndSignsInAgain()
    {
        var me = ThisDevice("Alice", 1);
        Login();
        // Waits until the hero list shows a button for the device's hero before pressing back.
        Until(() => Object.FindObjectsOfType<MenuCharBtn>().Any(b => b.char_id == me.Hero));
        // Taken before going back; its becoming null shows the lobby scene was unloaded.
        var camera = Object.FindObjectOfType<Camera>();
        Line("MenuController.BackPress");
        // Checked straight after the press, with no wait: logging out happens at once.
        Assert.False(Db.IsLogin());
        Until(() => camera == null);
        Assert.Equal("Login", SceneManager.GetActiveScene().name);
        // The device signs in again by itself, and must come back as the same account.
        Until(() => Db.IsLogin() && UIHeroCustomizeMenu.Instance.isLoggedIn);
        Assert.Equal(me.Id, Db.CurrentUserID);
        // The new session saves a rename.
        var change = Open<UIChangeUsername>();
        Line("UsernameInputField=Renamed");
        change.ChangeUsername();
        Until(() => Db.CurrentUserName == "Renamed");
    }

    [Fact]
    public void AReferralIsStoredOnceTheServerTakesIt()
    {
        NewUser("Alice");
        Login();
        var screen = Open<UIReferalScreen>();
        Line("ReferralInputField=Nobody");
        screen.AddReferal();
        // An unknown name is turned down by the server, and the notice names it.
        Until(() => Notice() == "referral add failed! no player named Nobody");

        Open<UIReferalScreen>();
        Line("ReferralInputField=Alice");
        screen.AddReferal();
        // The screen closes straight away, while ReferralSet is stored only after the server
        // accepts the referral.
        Assert.False(screen.gameObject.activeSelf);
        Until(() => PlayerPrefs.GetInt("ReferralSet") == 1);
        Assert.False(LoadScreen.Instance.gameObject.activeSelf);
    }

    // A gateway in front of the server while the server is down: it answers 502 Bad Gateway with no body.
    System.Net.HttpListener gateway;
    string Gateway()
    {
        // Binding port 0 lets the system choose a free port; the probe is stopped so the
        // HttpListener can take that port.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        gateway = new System.Net.HttpListener();
        gateway.Prefixes.Add(url + "/");
        gateway.Start();
        // Each request is answered with 502 and closed at once, so the body is empty.
        System.Threading.Tasks.Task.Run(async () => { while (true) { var c = await gateway.GetContextAsync(); c.Response.StatusCode = 502; c.Response.Close(); } });
        return url;
    }

    [Fact]
    public void WithTheServerDownEachAccountRequestSaysSoAndEndsItsWait()
    {
        var bob = NewUser("Bob");
        Call(bob, "POST", "/users/uuid/update", new { name = "bob@arena.example", password = "secret1", type = 1 });
        Login();
        // The gateway replaces GAME_API_URL only after Login has finished, so the login itself
        // reached the server.
        System.Environment.SetEnvironmentVariable("GAME_API_URL", Gateway());
        var change = Open<UIChangeUsername>();
        Line("UsernameInputField=Renamed");
        change.ChangeUsername();
        // Each request must show its failure and also hide the load screen, so a failed request
        // can't leave the player waiting.
        Until(() => Notice() == "Save username failed... Bad Gateway" && !LoadScreen.Instance.gameObject.activeSelf);
        var referral = Open<UIReferalScreen>();
        Line("ReferralInputField=Bob");
        referral.AddReferal();
        Until(() => Notice() == "referral add failed! Bad Gateway" && !LoadScreen.Instance.gameObject.activeSelf);
        var dialog = Open<LinkEraDialog>();
        Type(dialog, "_usernameInputField", "bob@arena.example");
        Type(dialog, "_passwordInputField", "secret1");
        dialog.OnExistingLink();
        Until(() => Notice() == "Acct Linking Failed...Bad Gateway" && !dialog.gameObject.activeSelf && !LoadScreen.Instance.gameObject.activeSelf);
        // Game data is fetched directly here, since no dialog starts that fetch.
        GameDatabase.UpdateGameDataFromLogin();
        Until(() => Notice() == "Get All Game Data Failed! Bad Gateway");

        // No network: a new or existing link fails with the transport's message and ends its wait too.
        gateway.Stop();
        Open<LinkEraDialog>().OnLinkEraClicked();
        // StartsWith leaves room for whatever the transport appends after its message.
        Until(() => (Notice() ?? "").StartsWith("Acct Linking Failed...Connection refused") && !dialog.gameObject.activeSelf && !LoadScreen.Instance.gameObject.activeSelf);
        Open<LinkEraDialog>().OnExistingLink();
        // `dialog` is the same instance Open returns, so this checks the dialog the existing link
        // closes; only the end of the waits is checked here.
        Until(() => !dialog.gameObject.activeSelf && !LoadScreen.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void TheOldNameLoginLoadsTheNextScene()
    {
        StartLogin();
        Frames(1);
        var go = new GameObject("LocalPlayerInfo");
        // Built inactive so loginButton and nameInput are set before the component becomes active.
        go.SetActive(false);
        var info = go.AddComponent<LocalPlayerInfo>();
        info.loginButton = new GameObject("loginButton").AddComponent<Button>();
        info.nameInput = new GameObject("nameInput").AddComponent<InputField>();
        go.SetActive(true);
        info.loginButton.onClick.Invoke();
        // With an empty name, the scene must still be Login two frames after the click.
        Frames(2);
        Assert.Equal("Login", SceneManager.GetActiveScene().name);

        info.nameInput.text = "Hero";
        info.loginButton.onClick.Invoke();
        Until(() => SceneManager.GetActiveScene().name == "ArenaTemplate");
        Assert.Equal("Hero", info.GetPlayerName());
    }
}
