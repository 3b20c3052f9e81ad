/*
 * Feeds a scripted list of player inputs, one per line, through the program's user reader and
 * drives frames until the new device's player reaches the arena alongside AI heroes. Dispose
 * clears the static party, matchmaking, battle and hero state the run leaves behind, including
 * GameManager's private static events, which it reaches by reflection.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The host run of the README: a new device's user, read as input lines, goes from the hero creation menu to the arena.
public class HostRunTests : GameTest
{
    /// <summary>
    /// In order, the lines name the player Alice, create a hero, equip three skills by name, pick
    /// lobby screen 1 and start a battle.
    /// </summary>
    public const string Lines = "LobbyHeroAliasInputField=Alice\nMenuController.LoginAliasToContinue\nUIHeroCreationWindow.ChooseClass\n"
        + "UISkillButton[Overhead Swing].OnEquipClick\nUISkillButton[Greater Swing].OnEquipClick\nUISkillButton[Backlash].OnEquipClick\n"
        + "MainLobbyView.ManualScreenSelect 1\nPartyManager.StartBattleAttempt\n";

    public override void Dispose()
    {
        PartyManager.currentParty = null;
        PartyManager.currentMmc = null;
        FirebaseGW.ResetParty();
        FirebaseGW.ResetMMC();
        EraDB.inBattle = EraDB.lockBattleStart = false;
        Hero.LocalHero = null;
        HeroData.OnExperienceChanged = a => { }; HeroData.OnGetInfoData = a => { }; HeroData.OnLevelUp = a => { };
        HeroInventory.OnGetBoughtItems = HeroInventory.OnGetEquippedItems = delegate { };
        HeroInventory.OnGetBoughtSkills = HeroInventory.OnGetEquippedSkills = delegate { };
        foreach (var e in new[] { "OnTick", "OnMatchStart", "OnCharacterLoad", "OnMatchEnd" })
            typeof(GameManager).GetField(e, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        base.Dispose();
    }

    [Fact]
    public void TheUsersLinesTakeANewDeviceFromTheCreationMenuToTheArenaWithBots()
    {
        var user = Program.User(new StringReader(Lines));
        StartLogin();
        Hero[] bots = null;
        string lineupLevel = null;
        Until(() =>
        {
            // user() is called on every pass of the wait, so the lines play out as frames go by.
            user();
            // The ?? keeps the last value read, so the lineup's level survives the change of scene
            // to the arena.
            lineupLevel = Object.FindObjectsOfType<MemberIconLineup>().SelectMany(i => i.GetComponentsInChildren<UnityEngine.UI.Text>())
                .FirstOrDefault(t => t.name == "_levelText")?.text ?? lineupLevel;
            bots = Object.FindObjectsOfType<Hero>().Where(h => h.IsCharacterAI()).ToArray();
            // The run is done when there is a local hero and seven AI heroes.
            return Hero.LocalHero != null && bots.Length == 7;
        }, 90);
        Assert.Equal("ArenaTemplate", SceneManager.GetActiveScene().name);
        Assert.Equal("Level 1", lineupLevel);
        Assert.Equal(("Barbarian(Clone)", "Alice", "Lvl 1"), (Hero.LocalHero.name, Hero.LocalHero.uiPlayerNameText.text, Hero.LocalHero.uiPlayerLevelText.text));
        Vector3 start = bots[0].transform.position;
        Frames(60);
        // Sixty more frames must move the first bot by more than one unit, which shows the AI is
        // acting.
        Assert.True(Vector3.Distance(start, bots[0].transform.position) > 1f);
    }
}
