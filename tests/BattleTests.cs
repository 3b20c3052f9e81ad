using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The battle on the Photon stand-in: the host's Login scene, a match container for the player's party, and the host's
// "ArenaTemplate" loaded as the lobby loads it when the match starts.
public class BattleTests : GameTest
{
    readonly List<string> log = new List<string>();

    public BattleTests() => Application.logMessageReceived += (text, stack, type) => log.Add(type + ": " + text + (type == LogType.Exception ? "\n" + stack : ""));

    public override void Dispose()
    {
        System.IO.File.WriteAllLines("/tmp/j16/log.txt", log);
        PartyManager.currentParty = null;
        PartyManager.currentMmc = null;
        EraDB.inBattle = EraDB.lockBattleStart = false;
        base.Dispose();
    }

    // This device's account with a Huntress wearing her weapon and three skills, picked in the lobby; then the party's
    // match container, whose start time has passed, as matchmaking leaves it.
    void EnterArena(bool withMatch = true)
    {
        string hash = (string)Call(null, "POST", "/uuid/generate", new { unity_uuid = SystemInfo.deviceUniqueIdentifier })["hash"];
        var login = Call(null, "POST", "/users/uuid", new { uuid = hash });
        var me = new User { Id = (int)login["user_id"], Key = (string)login["key"], Name = "Alice" };
        Call(me, "POST", "/users/" + me.Id, new { name = me.Name });
        me.Hero = (int)Call(me, "POST", "/character", new { type = 1 })["id"];
        Call(me, "POST", "/character/wearitem", new { id = me.Hero, itemid = (int)Call(me, "GET", "/character/getinventory/" + me.Hero)[0]["itemId"], slot = 0 });
        foreach (var s in Call(me, "GET", "/character/skill/" + me.Hero)["ids"].Take(3))
            Call(me, "POST", "/character/skill/equip", new { id = me.Hero, abilityid = (int)s });
        StartLogin();
        Until(() => EraDB.GameDatabase != null && EraDB.GameDatabase.IsLogin() && HeroData.Instance != null);
        HeroData.Instance.SetData(me.Hero, me.Name, 1);
        Until(() => HeroInventory.Instance().IsSkillsEquipped() && HeroInventory.Instance().EquippedItems[0] != null);
        var party = new Party { id = "party-1", ownerId = me.Id, players = new List<PartyPlayer>() };
        PartyManager.currentParty = party;
        PartyManager.team = PunTeams.Team.red;
        if (withMatch) PartyManager.currentMmc = new MultiMatchContainer { id = "match-1", redTeam = new List<Party> { party }, blueTeam = new List<Party>(), startTime = 1 };
        else SceneManager.LoadScene("ArenaTemplate");
    }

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

        // Three bots join the player's team and four the other; they set off toward the capture points.
        Assert.Equal(3, Bots(PunTeams.Team.red).Length);
        var bot = Bots(PunTeams.Team.blue)[0];
        Assert.Equal("Bot", bot.uiPlayerNameText.text);
        Vector3 start = bot.transform.position;
        Frames(60);
        Assert.True(Vector3.Distance(start, bot.transform.position) > 1f);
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
    public void Explore()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null && Object.FindObjectsOfType<AIPlayer>().Count(a => a.enabled) == 7);
        Frames(30);
        var bot = Object.FindObjectsOfType<Hero>().First(h => h.IsCharacterAI() && h.PlayerTeam() == PunTeams.Team.blue);
        bot.RequestHit(bot.MaxHealth, PhotonNetwork.time, PhotonNetwork.player.ID);
        Frames(3);
        log.Add("AFTER KILL red=" + GameManager.Instance.GetTeamScore(PunTeams.Team.red) + " score=" + PhotonNetwork.player.GetScore() + " dead=" + bot.characterAnimator.GetBool("Dead"));
        foreach (var t in Object.FindObjectsOfType<Text>()) if (t.text != "" && t.gameObject.activeInHierarchy) log.Add("TEXT " + t.name + ": " + t.text);
        Frames(200);
        log.Add("AFTER RESPAWN hp=" + bot.CurrentHealth + " dead=" + bot.characterAnimator.GetBool("Dead") + " " + bot.transform.position);
        var g = GameUI.UIHeroCustomizeMenu.Instance.charBtnGroup;
        log.Add("GRP " + g.selectedButton + " " + g.buttons?.Length + " " + string.Join(",", (g.buttons ?? new GameUI.MenuCharBtn[0]).Select(b => (object)b == null ? "NULL" : b.name + "/" + ((object)b.CharLevel == null ? "nolevel" : "ok"))));
        TeamExtensions.AddTeamScore(PunTeams.Team.red, 1000);
        Frames(3);
        foreach (var t in Object.FindObjectsOfType<Text>()) if (t.text != "" && t.gameObject.activeInHierarchy) log.Add("TEXT2 " + t.name + ": " + t.text);
        try { Until(() => false, 12); } catch { }
        log.Add("END scene=" + SceneManager.GetActiveScene().name + " lock=" + EraDB.lockBattleStart + " inBattle=" + EraDB.inBattle);
        foreach (var h in Object.FindObjectsOfType<Hero>()) log.Add("HERO " + h.name + " " + h.transform.position + " ai=" + h.GetComponent<AIPlayer>().enabled + " team=" + h.PlayerTeam() + " w=" + h.RhandWeapon + " hp=" + h.CurrentHealth + " nav=" + h.GetComponent<NavMeshAgent>().destination);
        foreach (var t in Object.FindObjectsOfType<Text>()) if (t.text != "" && t.gameObject.activeInHierarchy) log.Add("TEXT3 " + t.name + ": " + t.text);
    }
}
