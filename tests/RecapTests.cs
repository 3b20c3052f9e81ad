using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Recap, rewards, level-up and rewarded ads: the host's Login scene, a match played in "ArenaTemplate" to its end, and the
// lobby's recap, level-up, chest and rating dialogs against the server stand-in.
public class RecapTests : GameTest
{
    // The video callback is static: each test starts with no listeners on it.
    public RecapTests() => NoVideoListeners();

    static void NoVideoListeners() =>
        typeof(ChartboostSDK.Chartboost).GetField("didCompleteRewardedVideo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);

    public override void Dispose()
    {
        PartyManager.currentParty = null;
        PartyManager.currentMmc = null;
        EraDB.inBattle = EraDB.lockBattleStart = EraDB.returnFromBattle = false;
        NoVideoListeners();
        base.Dispose();
    }

    User me;

    // This device's account with a Huntress, picked in the lobby.
    void Lobby()
    {
        me = ThisDeviceWithAHero("Alice", 1);
        StartLogin();
        Until(() => EraDB.GameDatabase != null && EraDB.GameDatabase.IsLogin() && HeroData.Instance != null);
        me.Key = EraDB.GameDatabase.CurrentSession.Split(',')[1];
        Until(() => GameUI.UIHeroCustomizeMenu.Instance.charBtnGroup.buttons?.FirstOrDefault() != null);
        GameUI.UIHeroCustomizeMenu.Instance.charBtnGroup.buttons[0].InputAction();
        Until(() => HeroInventory.Instance().IsSkillsEquipped() && HeroInventory.Instance().EquippedItems[0] != null);
    }

    // A match for the player's party on the red team, played until the winner reaches the winning score.
    void PlayMatch(PunTeams.Team winner)
    {
        var party = new Party { id = "party-1", ownerId = me.Id, players = new List<PartyPlayer>() };
        PartyManager.currentParty = party;
        PartyManager.team = PunTeams.Team.red;
        PartyManager.currentMmc = new MultiMatchContainer { id = "match-1", redTeam = new List<Party> { party }, blueTeam = new List<Party>(), startTime = 1 };
        Until(() => Hero.LocalHero != null, 30);
        GameManager.Instance.photonView.RPC("AddTeamScore", PhotonTargets.All, (int)winner, GameManager.Instance.winScore);
    }

    [Fact]
    public void ALostMatchCostsMedalsButNeverBelowZero()
    {
        Lobby();
        PlayMatch(PunTeams.Team.blue);
        Until(() => SceneManager.GetActiveScene().name == "Login" && Shown("_medals") != null);
        Assert.Equal(("WILDLINGS", "-5 medals", LevelsXP.MATCH_COMPLETION_POINTS + " xp"), (Shown("_winnerText"), Shown("_medals"), Shown("_xp")));
        Until(() => (int)Call(me, "GET", "/character/" + me.Hero + "/data")["losses"] == 1);
        Assert.Equal(0, (int)Call(me, "GET", "/character/" + me.Hero + "/data")["medals"]);
    }

    static string Shown(string name) => Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name == name && t.gameObject.activeInHierarchy)?.text;

    [Fact]
    public void AWonMatchShowsTheRecapSavesTheProgressAndReturnsToTheLobby()
    {
        Lobby();
        HeroData.Instance.experience = 1000;
        PlayMatch(PunTeams.Team.red);
        Until(() => SceneManager.GetActiveScene().name == "Login" && Shown("_coins") != null);
        int xp = LevelsXP.WIN_POINTS + LevelsXP.MATCH_COMPLETION_POINTS, gold = Mathf.RoundToInt(xp * LevelsXP.XP_TO_GOLD);
        Assert.Equal(("CAPITOL", xp + " xp", gold + " coins", "5 medals", "0 points"),
            (Shown("_winnerText"), Shown("_xp"), Shown("_coins"), Shown("_medals"), Shown("_points")));
        Until(() => (int)Call(me, "GET", "/character/" + me.Hero + "/data")["wins"] == 1);
        var saved = Call(me, "GET", "/character/" + me.Hero + "/data");
        Assert.Equal((1000 + xp, 5, 0), ((int)saved["experience"], (int)saved["medals"], (int)saved["losses"]));

        // The extra-gold video: no ad network, so no ad and no reward; a finished video (reported here) pays gold times AD_WATCH_MULTIPLIER.
        var summary = UILobbyController.Instance.matchRecap.recapScreen.GetComponent<RecapSummary>();
        summary.WatchVideo();
        Frames(5);
        Assert.Null(Shown("ExtraText"));
        ChartboostSDK.Chartboost.ReportRewardedVideoCompleted(ChartboostSDK.CBLocation.Default, 0);
        int extra = (int)(gold * float.Parse(GameDatabase.GetGameData("AD_WATCH_MULTIPLIER")));
        Assert.Equal("+" + extra + " extra gold", Shown("ExtraText"));
        Until(() => (int)Call(me, "GET", "/character/" + me.Hero + "/data")["gold"] == HeroData.Instance.gold);
        Assert.Equal((int)saved["gold"] + extra, HeroData.Instance.gold);

        // "Continue": the match took the hero to level 2, so the level-up dialog shows first; its "Continue" closes the recap,
        // a played match is counted toward the rating prompt and the lobby loads again.
        var recap = UILobbyController.Instance.matchRecap;
        var dialog = UILobbyController.Instance.levelUpDialog;
        Object.FindObjectOfType<RecapProgression>().OnContinueButton();
        Assert.Equal("Level 2", dialog.GetComponentsInChildren<Text>().First(t => t.name == "_levelText").text);
        dialog.OnContinue();
        Until(() => SceneManager.GetActiveScene().name == "Login" && !PhotonNetwork.inRoom && EraDB.GameDatabase.IsLogin());
        Assert.False(recap.gameObject.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("PlayedMatchsToShowRateScreen"));

        // Once the recap screen is destroyed, a video finished later pays nothing.
        Object.Destroy(recap.recapScreen);
        Frames(1);
        int kept = HeroData.Instance.gold;
        ChartboostSDK.Chartboost.ReportRewardedVideoCompleted(ChartboostSDK.CBLocation.Default, 0);
        Assert.Equal(kept, HeroData.Instance.gold);
    }

    [Fact]
    public void TheDailyChallengeDoneByMatchesUnlocksAChestWhoseRewardsAreClaimed()
    {
        Lobby();
        var rm = RewardManager.Instance;
        Until(() => rm.hasDailyChallenge && Reward.Instance.status == RewardStatus.LOCKED);
        Assert.StartsWith("Time left: ", Shown("_lockedTimeText"));
        Assert.Equal(rm.GetStatDescription(), Shown("_lockedStatDescriptionText"));
        // A press on the locked chest is refused once its opening has played; a match hides and shows the lobby again.
        Reward.Instance.OnButton();
        Until(() => Shown("_notificationMessage") == "Unlock chest failed! no chest to open");
        Frames(45);
        PlayMatch(PunTeams.Team.red);
        Until(() => SceneManager.GetActiveScene().name == "Login" && Shown("_coins") != null);

        // Ten minutes in the lobby, then matches as the recap reports them, until the challenge is done: the server counts a
        // chest, and the wait for the next challenge counts down from the server's.
        Frames(1, 600);
        while (rm.hasDailyChallenge && rm.currentChallengeCounter < rm.currentChallengeMaxCount) rm.SetMatchAchievements(rm.currentChallengeMaxCount, true);
        string rewards = "/rewards?charId=" + me.Hero;
        Until(() => (int)Call(me, "GET", rewards)["availableChests"] == 1 && !rm.hasDailyChallenge && rm.currentSecondsUntilNext > 0);
        Assert.InRange(rm.currentSecondsUntilNext, (double)Call(me, "GET", rewards)["secondsUntilNextTask"] - 60, double.MaxValue);
        Assert.Equal(RewardStatus.UNLOCKED, Reward.Instance.status);
        Assert.Equal(1, rm.availableChests);

        // The chest: its animation's end shows the dialog with what the server granted; claiming adds it.
        int gold = CurrencyManager.Gold, exp = HeroData.Instance.experience;
        Reward.Instance.OnButton();
        var dialog = Object.FindObjectOfType<CanvasScaler>().GetComponentInChildren<RewardUnlockDialog>(true);
        Until(() => dialog.gameObject.activeSelf);
        Assert.Equal("100", Shown("_coinsRewardText"));
        Assert.Equal(("250", "1"), (Shown("_xpRewardText"), Shown("_rubiesRewardText")));
        dialog.OnClaim();
        Assert.Equal((gold + 100, exp + 250), (CurrencyManager.Gold, HeroData.Instance.experience));
        Until(() => rm.availableChests == 0 && Reward.Instance.status == RewardStatus.UNAVAILABLE);
        Assert.StartsWith("in ", Shown("_unavailableTimeText"));
    }

    [Fact]
    public void ReachingLevelThreeShowsItsUnlockedBowAndSkillOnceAndVisitShopOpensTheShop()
    {
        Lobby();
        var dialog = UILobbyController.Instance.levelUpDialog;
        HeroData.Instance.experience = HeroData.expForLevel(3) + 1;
        Assert.True(dialog.Show());
        Assert.Equal("Level 3", dialog.GetComponentsInChildren<Text>().First(t => t.name == "_levelText").text);
        // The Huntress's Long Bow and Volley require level 3.
        var icons = dialog.GetComponentsInChildren<BattleLevelUpIcon>().Where(i => i.transform.parent.name == "_iconContainer").ToArray();
        Assert.Equal(2, icons.Length);
        Assert.Equal(new[] { "item_long_bow", "skill_Volley" }, icons.Select(i => i.GetComponentsInChildren<Image>(true).Last().sprite?.name).ToArray());

        dialog.OnVisitButton();
        Assert.False(dialog.gameObject.activeSelf);
        Assert.True(Object.FindObjectOfType<ShopPanel>() != null);
        Assert.False(dialog.Show());
    }

    [Fact]
    public void TheThirdPlayedMatchAsksForARatingAndABadOneOpensTheBugReport()
    {
        Lobby();
        var lobby = UILobbyController.Instance;
        var rate = lobby.GetComponentInChildren<RateGameDialog>(true);
        lobby.PlayedMatch();
        lobby.PlayedMatch();
        Assert.False(rate.gameObject.activeSelf);
        lobby.PlayedMatch();
        Assert.True(rate.gameObject.activeSelf);

        rate.RateGameBad();
        Assert.False(rate.gameObject.activeSelf);
        Assert.True(rate.rateBadScreen.gameObject.activeInHierarchy);
        rate.rateBadScreen.HelpRateBad();
        Assert.False(rate.rateBadScreen.gameObject.activeSelf);
        Assert.True(Object.FindObjectOfType<BugReportDialog>() != null);
    }
}
