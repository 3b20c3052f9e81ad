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

    [Fact]
    public void Explore()
    {
        EnterArena();
        try { Until(() => false, 15); } catch { }
        foreach (var h in Object.FindObjectsOfType<Hero>()) log.Add("HERO " + h.name + " " + h.transform.position + " ai=" + h.GetComponent<AIPlayer>().enabled + " team=" + h.PlayerTeam() + " w=" + h.RhandWeapon + " hp=" + h.CurrentHealth + " nav=" + h.GetComponent<NavMeshAgent>().destination);
        foreach (var t in Object.FindObjectsOfType<Text>()) if (t.text != "") log.Add("TEXT " + t.name + ": " + t.text);
    }
}
