/*
 * Drives the logged-in lobby through the GameTest helpers and asserts on three things: what the UI
 * shows, lines the Unity log carries, and what the host's server records in Server.Reports. Each
 * test starts with LoggedIn, which hooks the log and waits until EraDB.GameDatabase reports a
 * login. Later steps look in the captured log for lines such as "OpenURL: ..." to see that a link
 * was asked for. Until waits for its condition across frames, so each assertion after it relies on
 * the asynchronous replies having landed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// News, announcement, settings, tutorial prompt, bug report, error log, share, debug keys, battle level load and small effects in the host's scenes.
public class LobbyExtrasTests : GameTest
{
    /// <summary>
    /// Every Unity log message from LoggedIn onward, in order; tests search it for the lines the
    /// game writes when it opens links, posts or fails.
    /// </summary>
    readonly List<string> log = new List<string>();

    User LoggedIn()
    {
        // Hooked before StartLogin, so messages logged during the login are caught as well.
        Application.logMessageReceived += (text, stack, type) => log.Add(text);
        StartLogin();
        Until(() => EraDB.GameDatabase != null && EraDB.GameDatabase.IsLogin());
        // Carries the logged-in id and token, so Call can act against the server as this same
        // player.
        return new User { Id = EraDB.GameDatabase.CurrentUserID, Key = EraDB.GameDatabase.CurrentToken };
    }

    /// <summary>
    /// Throws if no active object has that name, because GameObject.Find skips inactive objects; it
    /// is used only once the element is expected on screen.
    /// </summary>
    static Text Shown(string name) => GameObject.Find(name).GetComponent<Text>();

    [Fact]
    public void NewsShowsTheBlogPostsAndTheAnnouncementOpensOncePerTitle()
    {
        LoggedIn();
        NewsItemView[] views = null;
        // Waits for exactly two filled news views; views with no item or an empty title are still
        // loading and are skipped.
        Until(() => (views = Object.FindObjectsOfType<NewsItemView>().Where(v => v.item != null && v.titleText.text != "").ToArray()).Length == 2);
        Assert.Equal(new[] { "Welcome to the arena", "Daily challenges and chests" }, views.Select(v => v.titleText.text));
        Assert.Equal("Finish the daily challenge to earn a chest.\nOpen it for gold, experience and rubies.", views[1].contentText.text);
        // The read-more action is judged by the log line that carries the item's own link.
        views[1].OnReadMoreClicked();
        Assert.Contains("OpenURL: " + views[1].item.link, log);

        var window = AnnouncementWindow.Instance;
        // Hidden first, so its reappearing proves that this GetAnnouncement call opened it.
        window.gameObject.SetActive(false);
        EraDB.GameDatabase.GetAnnouncement();
        Until(() => window.gameObject.activeSelf);
        Assert.Equal("Daily challenges and chests", window.titleText.text);
        window.OnMore();
        Assert.Contains(log, l => l.StartsWith("OpenURL: http") && l.EndsWith("threads/post.2"));
        window.gameObject.SetActive(false);
        // Asked again for the same title: the second success log line shows the reply arrived, so
        // the window still being hidden is the once-per-title rule and not a delay.
        EraDB.GameDatabase.GetAnnouncement();
        Until(() => log.Count(l => l.StartsWith("Get Announcement Successful!")) == 2);
        Assert.False(window.gameObject.activeSelf);
    }

    [Fact]
    public void SoundMusicAndNotificationChoicesOutliveARestartAndADeviceAccountShowsAsNotLinked()
    {
        LoggedIn();
        // A fresh install has all three choices on.
        Assert.True(Options.Sounds && Options.Music && Options.Notification);
        var settings = GameObject.Find("Canvas").transform.Find("MainLobbyView/SettingsScreen");
        // Selected until it shows: the lobby's own Start selects the first screen, and may come after the login.
        Until(() => { MainLobbyView.Instance().ManualScreenSelect(4); return settings.gameObject.activeSelf; });
        // Waiting for the sound toggle to read on means the screen has loaded the current choices
        // before they are switched off.
        Until(() => settings.Find("_soundToggle").GetComponent<Toggle>().isOn);
        foreach (var name in new[] { "_soundToggle", "_musicToggle", "_notificationToggle" }) settings.Find(name).GetComponent<Toggle>().isOn = false;
        // This device's account has no linked login, so the linked panel hides and the not-linked
        // panel shows.
        Until(() => !settings.Find("_linkedAccountOptions").gameObject.activeSelf);
        Assert.True(settings.Find("_notLinkedAccountOptions").gameObject.activeSelf);

        // Reset stands for a restart; PersistentDataPath is set back to the test's Folder so the
        // saved options are read from the same place.
        Engine.Reset();
        Engine.PersistentDataPath = Folder;
        StartLogin();
        Until(() => EraDB.GameDatabase != null && EraDB.GameDatabase.IsLogin());
        // All three off after the restart shows the choices were saved.
        Assert.False(Options.Sounds || Options.Music || Options.Notification);
    }

    [Fact]
    public void TheTutorialPromptShowsOnTheFirstVisitOnly()
    {
        LoggedIn();
        var dialog = GameUI.MenuController.Instance.TutorialDialog;
        // Not shown by itself after login; the test calls Show directly.
        Assert.False(dialog.gameObject.activeSelf);
        dialog.Show();
        Assert.True(dialog.gameObject.activeSelf);
        dialog.OnYes();
        Assert.Contains("OpenURL: https://youtube.com/watch?v=tutorial", log);
        // A second Show after the answer leaves it hidden, which is the first-visit-only rule.
        dialog.Show();
        Assert.False(dialog.gameObject.activeSelf);
    }

    [Fact]
    public void ABugReportFromTheRateScreenIsSentAndAnEmptyOneIsNot()
    {
        LoggedIn();
        var rateBad = GameObject.Find("Canvas").transform.Find("RateGameDialog").GetComponent<RateGameDialog>().rateBadScreen;
        // The help action on the bad-rating screen must open the bug report dialog and hide the
        // rating screen.
        rateBad.OpenRateBadDialog();
        rateBad.HelpRateBad();
        var dialog = Object.FindObjectOfType<BugReportDialog>();
        Assert.True(dialog != null && !rateBad.gameObject.activeSelf);
        dialog.transform.Find("_subjectInputField").GetComponent<InputField>().text = "Stuck";
        // With a subject alone, sending keeps the dialog open, and five frames later the server
        // still holds no report.
        dialog.OnSendClicked();
        Frames(5);
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Empty(Server.Reports);

        // With a message added, sending shows the thank-you notification, closes the dialog and
        // leaves exactly one report that contains the message.
        dialog.transform.Find("_messageInputField").GetComponent<InputField>().text = "The hero list stays empty.";
        dialog.OnSendClicked();
        Until(() => Shown("_notificationMessage").text == "Support Request! Thank you for your assistance...");
        Assert.False(dialog.gameObject.activeSelf);
        Assert.Contains("The hero list stays empty.", Server.Reports.Single());
    }

    [Fact]
    public void EachDistinctErrorIsUploadedOnce()
    {
        LoggedIn();
        // The same error twice and one different exception; the wait is for the exception, then
        // five more frames let any late duplicate of the first error arrive before exactly one is
        // required.
        Debug.LogError("first fault");
        Debug.LogError("first fault");
        Debug.LogException(new System.InvalidOperationException("second fault"));
        Until(() => Server.Reports.Count(r => r.Contains("second fault")) == 1);
        Frames(5);
        Assert.Single(Server.Reports, r => r.Contains("first fault"));
    }

    [Fact]
    public void DebugKeysSetGoldAndRubies()
    {
        var me = LoggedIn();
        // The account gets a name and a hero through the server, and the hero id is set so the
        // currency reads below use this hero.
        Call(me, "POST", "/users/" + me.Id, new { name = "Tester" });
        HeroData.Instance.charId = (int)Call(me, "POST", "/character", new { type = 1 })["id"];
        // Asks the server for one currency field each time it runs, so the Until loops see each
        // change.
        int Currency(string what) => (int)Call(me, "GET", "/character/currency?id=" + HeroData.Instance.charId)[what];

        // F1 sets gold to 100000, F2 rubies to 10000, F4 rubies to 0 and F3 gold to 1000000; each
        // result is awaited before the next key is pressed, so the effects never overlap.
        Input.PressKey(KeyCode.F1);
        Until(() => Currency("gold") == 100000);
        Input.PressKey(KeyCode.F2);
        Until(() => Currency("rubies") == 10000);
        Input.PressKey(KeyCode.F4);
        Until(() => Currency("rubies") == 0);
        Input.PressKey(KeyCode.F3);
        Until(() => Currency("gold") == 1000000);
        // The load screen text shown while the keys act must be gone at the end.
        Until(() => !GameUI.LoadScreen.Instance.loadingInfo.gameObject.activeInHierarchy);
    }

    [Fact]
    public void TwitterShareAsksForTheCodeKeepsTheSessionAndTweetsTheInvitation()
    {
        LoggedIn();
        var share = GameObject.Find("Canvas").transform.Find("SocialSharePromotion").GetComponent<SocialSharePromotion>();
        share.OpenSocialSharingDialog();
        // The share dialog gets a frame to open before the first share attempt.
        Frames(1);
        share.ShareTwitter();
        // With nobody signed in, the token request fails and the failure is logged.
        Assert.Contains("OnRequestTokenCallback - failed.", log);

        // A signed-in user exists only for the middle steps; finally clears it so later tests
        // start signed out.
        Twitter.API.SetSignedInUser(new Twitter.AccessTokenResponse { UserId = "7", ScreenName = "arena_fan", Token = "t", TokenSecret = "s" });
        try
        {
            // The first share asks for confirmation, submitting stores the screen name in
            // PlayerPrefs, and the next share goes straight to the tweet screen.
            share.ShareTwitter();
            Assert.True(share.transform.Find("twitterConfimationDialogScreen").gameObject.activeSelf);
            share.SubmitTwitterConfimationText();
            Assert.Equal("arena_fan", PlayerPrefs.GetString("TwitterUserScreenName"));
            share.ShareTwitter();
            Assert.True(share.transform.Find("twitterTweetScreen").gameObject.activeSelf);
            share.TweetMessage();
            var status = share.transform.Find("twitterLoadingText").GetComponent<Text>();
            // The status reads Tweeting... at once and Tweet sent! two frames later, and the log
            // line shows the invitation text that was built.
            Assert.Equal("Tweeting...", status.text);
            Frames(2);
            Assert.Equal("Tweet sent!", status.text);
            Assert.Contains(log, l => l.StartsWith("Twitter: no tweet posted here: Join me") && l.EndsWith("as a referral"));
        }
        finally { Twitter.API.SetSignedInUser(null); }
        // Shared twice with frames in between; only the logged analytics event is checked.
        share.ShareFacebook();
        Frames(1);
        share.ShareFacebook();
        Frames(2);
        Assert.Contains("Mixpanel event: FbShare", log);
        share.ShareWhatsapp();
        // The WhatsApp share writes ShareImage.png into the persistent data path.
        Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/ShareImage.png"));
    }

    [Fact]
    public void TheConfirmPanelRunsTheChosenActionAndTheLoadScreenShowsItsText()
    {
        LoggedIn();
        GameUI.LoadScreen.Instance.On("Test! Set gold...");
        // On shows the given text; after Off, GameObject.Find no longer sees loadingInfo because
        // it skips inactive objects.
        Assert.Equal("Test! Set gold...", Shown("loadingInfo").text);
        GameUI.LoadScreen.Instance.Off();
        Assert.Null(GameObject.Find("loadingInfo"));

        bool confirmed = false;
        // The action runs from the confirm button, and the panel is hidden by shrinking its scale
        // to zero.
        UIConfirmPanel.Instance.ShowConfirm(true, () => confirmed = true);
        UIConfirmPanel.Instance.transform.Find("btnConfirm").GetComponent<Button>().onClick.Invoke();
        Assert.True(confirmed);
        Assert.Equal(Vector3.zero, UIConfirmPanel.Instance.transform.localScale);
    }

    [Fact]
    public void TheSmallEffectsRunEachFrame()
    {
        LoggedIn();
        var go = new GameObject("Effects", typeof(MeshFilter), typeof(MeshRenderer));
        // uv[1] starts at (1, 1); the FPS label reads 30.0, so 90 frames are 3 seconds, and a
        // USpeed of 0.5 moves u by 1.5, which fits the asserted 2.5.
        go.GetComponent<MeshFilter>().sharedMesh = new Mesh { uv = new[] { Vector2.zero, Vector2.one } };
        var uv = go.AddComponent<UVAnimator>();
        // USpeed is a private field, so reflection sets it.
        typeof(UVAnimator).GetField("USpeed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(uv, 0.5f);
        var fps = go.AddComponent<FramesPerSecond>();
        fps.label = new GameObject("label").AddComponent<Text>();
        go.AddComponent<MaterialFallback>();
        go.AddComponent<TransparencyAnim>();
        var scroll = new GameObject("Scroll").AddComponent<UIScrollText>();
        var plane = new GameObject("Plane").AddComponent<ScalePlane>();
        Frames(90);

        Assert.Equal(2.5f, go.GetComponent<MeshFilter>().sharedMesh.uv[1].x, 2);
        Assert.Equal("FPS. 30.0", fps.label.text);
        // A bare UIScrollText has turned itself off by the end, and the scale plane has a positive
        // width.
        Assert.False(scroll.gameObject.activeSelf);
        Assert.True(plane.transform.localScale.x > 0);
    }

    [Fact]
    public void TheEffectsFollowTheirSettingsAndTheCamera()
    {
        LoggedIn();
        // Particles scaled by the set amount; a transparency effect finds its renderer's material.
        var fx = new GameObject("Fx", typeof(MeshRenderer));
        var particles = new GameObject("Sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        particles.transform.SetParent(fx.transform);
        // The object is inactive while the components are added, so their Awake runs only on
        // activation, after scaleAmount is already 2.
        fx.SetActive(false);
        fx.AddComponent<ParticleScale>().scaleAmount = 2;
        fx.AddComponent<TransparencyAnim>();
        fx.SetActive(true);
        Frames(1);
        // After one frame the child's start size reads 2, the set scale amount.
        Assert.Equal(2f, particles.startSize);
        Assert.NotNull(typeof(TransparencyAnim).GetField("_material", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(fx.GetComponent<TransparencyAnim>()));

        // The backdrop plane stays ahead of a camera turned sideways.
        var cam = Camera.main.transform;
        // Turned 90 degrees, the camera looks along +x, so the plane must sit that way at near
        // clip plus 10 plus zoomAmount from the camera.
        cam.rotation = Quaternion.Euler(0, 90, 0);
        var plane = new GameObject("Plane").AddComponent<ScalePlane>();
        Frames(1);
        Assert.True(Vector3.Distance(cam.position + cam.forward * (Camera.main.nearClipPlane + 10 + plane.zoomAmount), plane.transform.position) < 0.01f);

        // A UV offset on a shared mesh, started again (a copy of its object), is not applied twice.
        var uvs = new GameObject("Uvs", typeof(MeshFilter));
        uvs.GetComponent<MeshFilter>().sharedMesh = new Mesh { uv = new[] { Vector2.zero } };
        uvs.SetActive(false);
        // The same inactive setup makes the offset of 0.25 apply on activation.
        uvs.AddComponent<UVEditor>().uOffset = 0.25f;
        uvs.SetActive(true);
        Frames(1);
        // The copy starts up again on the same shared mesh; u must stay 0.25 and not become 0.5.
        Object.Instantiate(uvs);
        Frames(1);
        Assert.Equal(0.25f, uvs.GetComponent<MeshFilter>().sharedMesh.uv[0].x);
    }

    [Fact]
    public void MusicPlaysOneTrackAtATimeAndVoiceLinesComeBackWithTheSound()
    {
        LoggedIn();
        var settings = GameObject.Find("Canvas").transform.Find("MainLobbyView/SettingsScreen");
        Until(() => { MainLobbyView.Instance().ManualScreenSelect(4); return settings.gameObject.activeSelf; });
        Until(() => settings.Find("_soundToggle").GetComponent<Toggle>().isOn);
        Toggle sound = settings.Find("_soundToggle").GetComponent<Toggle>(), music = settings.Find("_musicToggle").GetComponent<Toggle>();

        // Music: the lobby's track, then the battle's; music off and on again, then the lobby's track gone and a third one.
        var clips = new[] { "Lobby", "Battle", "Victory" }.Select(n => new AudioClip { name = n, length = 60 }).ToArray();
        // Two Play calls followed by music off and on must leave only Battle playing.
        MusicAsset.Play(clips[0]);
        MusicAsset.Play(clips[1]);
        music.isOn = false;
        music.isOn = true;
        string[] Playing() => Object.FindObjectsOfType<MusicAsset>().Select(m => m.GetComponent<AudioSource>()).Where(a => a.isPlaying).Select(a => a.clip.name).ToArray();
        Assert.Equal(new[] { "Battle" }, Playing());
        // Object.Destroy takes effect at the end of the frame, so one frame passes before Victory
        // plays; after that only Victory may be playing.
        Object.Destroy(GameObject.Find("Lobby"));
        Frames(1);
        MusicAsset.Play(clips[2]);
        Assert.Equal(new[] { "Victory" }, Playing());

        // A hero's voice lines while the sound is off play nothing, and do not silence the later ones.
        SoundManager.Instance.sounds = System.Enum.GetNames(typeof(SoundManager.Sounds)).Select(n => new AudioClip { name = n, length = 2 }).ToArray();
        Frames(100);
        sound.isOn = false;
        // Ten tries with sound off, then ten with it on; at least one source playing
        // HuntressTaunt1 must remain.
        for (int i = 0; i < 10; i++) SoundManager.Instance.PlaySpeechSound(SoundManager.Sounds.HuntressTaunt1, Vector3.zero);
        sound.isOn = true;
        for (int i = 0; i < 10; i++) SoundManager.Instance.PlaySpeechSound(SoundManager.Sounds.HuntressTaunt1, Vector3.zero);
        Assert.Contains(Object.FindObjectsOfType<AudioSourceController>(), c => c.GetComponent<AudioSource>().isPlaying && c.GetComponent<AudioSource>().clip.name == "HuntressTaunt1");
    }

    [Fact]
    public void TheBattleLevelLoadsFromTheBuildOrThroughTheBundleManager()
    {
        LoggedIn();
        SceneManager.LoadScene("ArenaTemplate");
        // The arena load shows Joining Game... once SceneBundleManager exists; the status is then
        // cleared to see whether the level load writes it again.
        Until(() => SceneBundleManager.Instance != null && Shown("downloadStatus").text == "Joining Game...");
        var bundles = SceneBundleManager.Instance;
        var status = Shown("downloadStatus");
        status.text = "";
        bool loaded = false;
        // Initialize is started by name, then InitializeLevelAsync for the configured scene, with
        // a callback that sets loaded.
        bundles.StartCoroutine("Initialize");
        bundles.StartCoroutine(bundles.InitializeLevelAsync(bundles.bundleSettings.sceneName, true, () => loaded = true));
        Until(() => loaded);
        Assert.Equal("Joining Game...", status.text);
        // This log line shows the level came from the build rather than from a bundle server.
        Assert.Contains("AssetBundleManager: no bundle server here; levels load from the build.", log);
    }
}
