using System.Linq;
using UnityEngine;
using Xunit;

// Skills and NPCs in the arena, entered as BattleTests enters it.
public partial class BattleTests
{
    [Fact]
    public void AHeldPointSpawnsItsNpcsMinionsMarchAndFightAndTheCrystalHeals()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        Minion minion = null;
        Until(() => (minion = Object.FindObjectsOfType<Minion>().FirstOrDefault()) != null, 60);
        var point = Object.FindObjectsOfType<CapturePoint>().First(c => c.NPCToSpawn != AIManager.NPCType.HealingCrystal && c.HoldingTeam == minion.PlayerTeam());
        Assert.Equal(point.transform.position + new Vector3(0, 0, 5), minion.transform.position);
        Assert.Equal(int.Parse(GameDatabase.GetGameData("MINION_HEALTH")), minion.CurrentHealth);
        Frames(30);
        Assert.True(Vector3.Distance(point.transform.position + new Vector3(0, 0, 5), minion.transform.position) > 0.5f);

        // Hits reach a minion through the AIManager's commands; at no health it falls and is removed.
        minion.RequestHit(minion.MaxHealth, PhotonNetwork.time, PhotonNetwork.player.ID);
        Until(() => minion.characterAnimator.GetBool("Dead"));
        Until(() => minion == null);

        // The crystal heals the wounded of its team standing beside it.
        HealingCrystal crystal = null;
        Until(() => (crystal = Object.FindObjectOfType<HealingCrystal>()) != null, 60);
        AIPlayerManager.Instance.ResetAllAIs();
        var ally = Object.FindObjectsOfType<Hero>().First(h => h.PlayerTeam() == crystal.PlayerTeam());
        ally.GetComponent<NavMeshAgent>().enabled = false;
        ally.transform.position = crystal.transform.position + Vector3.right;
        ally.RequestHit(50, PhotonNetwork.time, -1);
        Until(() => ally.CurrentHealth == ally.MaxHealth - 50);
        Until(() => ally.CurrentHealth == ally.MaxHealth - 50 + crystal.healAmount, 5);
    }
}
