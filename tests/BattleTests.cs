using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The battle on the Photon stand-in: the host's Login scene, a match container for the player's party, and the host's
// "ArenaTemplate" loaded as the lobby loads it when the match starts.
public partial class BattleTests : GameTest
{
    public override void Dispose()
    {
        PartyManager.currentParty = null;
        PartyManager.currentMmc = null;
        EraDB.inBattle = EraDB.lockBattleStart = false;
        Hero.LocalHero = null;
        foreach (var e in new[] { "OnTick", "OnMatchStart", "OnCharacterLoad", "OnMatchEnd" })
            typeof(GameManager).GetField(e, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        base.Dispose();
    }

    // This device's account with a hero (a Huntress unless told) wearing its weapon and three skills, picked in the lobby;
    // then the party's match container, whose start time has passed, as matchmaking leaves it.
    void EnterArena(bool withMatch = true, int classId = 1, params int[] skills)
    {
        var me = ThisDeviceWithAHero("Alice", classId, skills);
        StartLogin();
        Until(() => EraDB.GameDatabase != null && EraDB.GameDatabase.IsLogin() && HeroData.Instance != null);
        HeroData.Instance.SetData(me.Hero, me.Name, classId);
        Until(() => HeroInventory.Instance().IsSkillsEquipped() && HeroInventory.Instance().EquippedItems[0] != null);
        // The lobby shows the hero list with the hero picked.
        Until(() => GameUI.UIHeroCustomizeMenu.Instance.charBtnGroup.buttons?.FirstOrDefault() != null);
        PartyManager.currentParty = new Party { id = "party-1", ownerId = me.Id, players = new List<PartyPlayer> { new PartyPlayer(me.Id, new PartyCharacter(me.Hero, classId, 1, new[] { 1, 2, 3 }, new int[0]), me.Name) } };
        if (withMatch) Match("match-1");
        else SceneManager.LoadScene("ArenaTemplate");
    }

    // A match container for the party, its start time passed, as the realtime server hands it over.
    static void Match(string id) => PartyManager.Instance.StartCoroutine(PartyManager.Instance.SetCurrentMMC(new MultiMatchContainer
        { id = id, redTeam = new List<Party> { PartyManager.currentParty }, blueTeam = new List<Party>(), startTime = 1 }));

    static Hero[] Bots(PunTeams.Team team) => Object.FindObjectsOfType<Hero>().Where(h => h.IsCharacterAI() && h.PlayerTeam() == team).ToArray();
    static string Shown(string name) => Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name == name && t.gameObject.activeInHierarchy)?.text;

    [Fact]
    public void TheMatchLoadsTheArenaSpawnsTheHeroAndTheBotsPlay()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        Assert.Equal("ArenaTemplate", SceneManager.GetActiveScene().name);
        Assert.Equal("Joining Game...", Shown("downloadStatus"));
        Assert.True(PhotonNetwork.inRoom);

        var hero = Hero.LocalHero;
        Assert.Equal("Huntress(Clone)", hero.name);
        Assert.Equal(("Alice", "Lvl 1"), (hero.uiPlayerNameText.text, hero.uiPlayerLevelText.text));
        Assert.Equal(PunTeams.Team.red, PhotonNetwork.player.GetTeam());
        Assert.Equal(-30f, hero.transform.position.x);
        Assert.Same(hero.transform, HeroCamera.Instance.followTarget);
        Assert.IsType<RangedWeapon>(hero.RhandWeapon);
        Until(() => Shown("pingText") == "0 ms"); // SetPlayerPing reaches the master's PingHandler and the HUD

        // Three bots join the player's team and four the other; they set off toward the capture points.
        Assert.Equal(3, Bots(PunTeams.Team.red).Length);
        var bot = Bots(PunTeams.Team.blue)[0];
        Assert.Equal("Bot", bot.uiPlayerNameText.text);
        Vector3 start = bot.transform.position;
        Frames(60);
        Assert.True(Vector3.Distance(start, bot.transform.position) > 1f);
    }

    [Fact]
    public void ABotOnItsWayToAPointChasesAndStrikesAnEnemyItSees()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        // A melee bot heading for a point (not hunting heroes) sees the player eight units away: it chases and strikes.
        var style = typeof(AIPlayer).GetField("aiPlayStyle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        var bot = Bots(PunTeams.Team.blue).First(b => !b.GetComponent<RangedHero>() && (AIPlayStyle)style.GetValue(b.GetComponent<AIPlayer>()) == AIPlayStyle.Capture);
        var hero = Hero.LocalHero;
        hero.transform.position = new Vector3(0, 0, 40);
        bot.transform.position = hero.transform.position + new Vector3(8, 0, 0);
        Until(() => hero.CurrentHealth < hero.MaxHealth, 10);
    }

    [Fact]
    public void WithoutAMatchContainerTheArenaReturnsToLogin()
    {
        EnterArena(withMatch: false);
        Until(() => SceneManager.GetActiveScene().name == "Login");
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void KillingBotsScoresAnnouncesStreaksAndTheyRespawn()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        var bots = Bots(PunTeams.Team.blue);

        // The player's hits take a bot's whole health, as its attacks report them.
        bots[0].RequestHit(bots[0].MaxHealth, PhotonNetwork.time, PhotonNetwork.player.ID);
        Until(() => bots[0].characterAnimator.GetBool("Dead") && Shown("KillsScore") == "1");
        Assert.Equal(("You killed bot", "10"), (Shown("announcementText"), Shown("RedScore")));
        Assert.Equal(10, GameManager.Instance.GetTeamScore(PunTeams.Team.red));

        bots[1].RequestHit(bots[1].MaxHealth, PhotonNetwork.time, PhotonNetwork.player.ID);
        Until(() => Shown("announcementText") == "You: Double Kill!" && Shown("KillsScore") == "2");
        Assert.Equal("20", Shown("RedScore"));

        // A bot that kills the player: a death for the player and ten points for the bots' team.
        Hero.LocalHero.RequestHit(Hero.LocalHero.MaxHealth, PhotonNetwork.time, -1);
        Until(() => Shown("DeathsScore") == "1");
        Assert.Equal("10", Shown("BlueScore"));

        // After GAME_RESPAWN_TIME seconds the dead are back at their team's spawn with full health.
        Frames(5 * 30 + 5);
        Assert.False(bots[0].characterAnimator.GetBool("Dead"));
        Assert.Equal(bots[0].MaxHealth, bots[0].CurrentHealth);
        Assert.Equal(Hero.LocalHero.MaxHealth, Hero.LocalHero.CurrentHealth);
    }

    [Fact]
    public void TheWinScoreEndsTheMatchWithARecapInTheLobbyAndTheNextMatchStarts()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null);
        TeamExtensions.AddTeamScore(PunTeams.Team.red, int.Parse(GameDatabase.GetGameData("GAME_WIN_SCORE")));
        Until(() => SceneManager.GetActiveScene().name == "Login" && Shown("_winnerText") != null);
        Assert.Equal(("CAPITOL", "5 medals", "750 xp", "75 coins"), (Shown("_winnerText"), Shown("_medals"), Shown("_xp"), Shown("_coins")));
        Assert.False(PhotonNetwork.inRoom);

        // The finished match's container does not start it again; the next one does.
        Frames(30);
        Assert.Equal("Login", SceneManager.GetActiveScene().name);
        Match("match-2");
        Until(() => SceneManager.GetActiveScene().name == "ArenaTemplate" && Hero.LocalHero != null);
    }

    [Fact]
    public void LeavingTheMatchCountsALossLeavesTheContainerAndReturnsToLogin()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null);
        int losses = HeroData.Instance.losses;
        GameUI.UIPauseButton.Instance.TogglePanel();
        Object.FindObjectOfType<leaveButton>().OnClick();
        UIConfirmPanel.Instance.transform.Find("btnConfirm").GetComponent<Button>().onClick.Invoke();
        Until(() => SceneManager.GetActiveScene().name == "Login");
        Assert.Equal(losses + 1, HeroData.Instance.losses);
        Assert.Null(PartyManager.currentMmc);
        Assert.False(EraDB.inBattle || EraDB.lockBattleStart || PhotonNetwork.inRoom);
        Assert.Empty(Object.FindObjectsOfType<Hero>());
    }

    [Fact]
    public void PausingDropsTheConnectionAndTheHeroIsBackAfterReconnecting()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        Engine.Broadcast("OnApplicationPause", true);
        Until(() => Shown("loadingInfo") == "Connection lost. Reconnecting...");
        Assert.False(PhotonNetwork.inRoom);
        Assert.Empty(Object.FindObjectsOfType<Hero>());

        // Resuming while the screen shows reconnects at once; the retry ten seconds later finds the room joined.
        Engine.Broadcast("OnApplicationPause", false);
        Until(() => Hero.LocalHero != null && Shown("loadingInfo") == null);
        Frames(11 * 30);
        Assert.True(PhotonNetwork.inRoom);
        Assert.Equal(1, Object.FindObjectsOfType<Hero>().Count(h => !h.IsCharacterAI()));
        Assert.Equal(4, Bots(PunTeams.Team.blue).Length);
    }

    [Fact]
    public void AfterThreeDroppedReconnectsTheGameStopsReconnectingAndReturnsToLogin()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null);
        // The connection drops, and drops again each time the game has reconnected before the hero is back.
        PhotonNetwork.Disconnect();
        for (int i = 0; i < 2; i++)
        {
            Until(() => PhotonNetwork.inRoom);
            PhotonNetwork.Disconnect();
        }
        Until(() => SceneManager.GetActiveScene().name == "Login", 40);
        Frames(30);
        Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);
    }

    [Fact]
    public void BotsCaptureAPointWhichIsAnnouncedCountedAndScoresEachTick()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null);
        CapturePoint held = null;
        Until(() => (held = Object.FindObjectsOfType<CapturePoint>().FirstOrDefault(c => c.HoldingTeam != PunTeams.Team.none)) != null, 60);
        string team = held.HoldingTeam == PunTeams.Team.red ? "Red" : "Blue";
        Assert.Equal("Team " + team + " captured " + held.name, Shown("announcementText"));
        Assert.Equal("1 / 3", Shown(team + "CapturesText"));
        int score = GameManager.Instance.GetTeamScore(held.HoldingTeam);
        Frames(3 * 30);
        Assert.True(GameManager.Instance.GetTeamScore(held.HoldingTeam) >= score + 2 * int.Parse(GameDatabase.GetGameData("CAPTURE_POINT_TICK_SCORE")));
    }

    [Fact]
    public void TheAttackButtonShootsAnArrowThatHurtsTheEnemyInFront()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        var hero = Hero.LocalHero;
        var bot = Bots(PunTeams.Team.blue)[0];
        AIPlayerManager.Instance.ResetAllAIs(); // the bots stand still, as at a match's end
        bot.GetComponent<NavMeshAgent>().enabled = false;
        bot.transform.position = hero.transform.position + hero.transform.forward * 4;
        UIManager.Instance.GetButton(UIManager.ActionInput.Attack).OnPointerDown();
        Until(() => bot.CurrentHealth < bot.MaxHealth, 5);
        Assert.Equal(bot.MaxHealth - hero.data.baseAttackDamage, bot.CurrentHealth);
    }

    [Fact]
    public void TheNexusStrikesHeroesNearItAndItsFallScoresForTheOtherTeam()
    {
        EnterArena(true, 0); // a Barbarian
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        AIPlayerManager.Instance.ResetAllAIs(); // the bots stand still, as at a match's end
        var red = Object.FindObjectsOfType<Nexus>().First(n => n.ownerTeam == PunTeams.Team.red);
        var bot = Bots(PunTeams.Team.blue)[0];
        bot.GetComponent<NavMeshAgent>().enabled = false;
        bot.transform.position = red.transform.position + Vector3.forward * 3;
        Until(() => bot.CurrentHealth < bot.MaxHealth, 10);
        Assert.Equal(bot.MaxHealth - int.Parse(GameDatabase.GetGameData("NEXUS_ATTACK_DAMAGE")), bot.CurrentHealth);

        // The hero's swing hits the enemy nexus in front, worn down to its last point of health; its fall scores for the hero's team.
        var hero = Hero.LocalHero;
        var blue = Object.FindObjectsOfType<Nexus>().First(n => n.ownerTeam == PunTeams.Team.blue);
        hero.transform.position = blue.transform.position - hero.transform.forward * 2;
        blue.CurrentHealth = 1;
        int score = GameManager.Instance.GetTeamScore(PunTeams.Team.red);
        UIManager.Instance.GetButton(UIManager.ActionInput.Attack).OnPointerDown();
        Until(() => blue.characterAnimator.GetBool("Dead"), 5);
        Until(() => GameManager.Instance.GetTeamScore(PunTeams.Team.red) == score + int.Parse(GameDatabase.GetGameData("NEXUS_KILL_SCORE")));
    }
}
