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
        AIPlayerManager.Instance.ResetAllAIs(); // the bots stand still; the player captures the points alone
        foreach (var bot in Object.FindObjectsOfType<Hero>().Where(h => h.IsCharacterAI()))
        {
            bot.GetComponent<NavMeshAgent>().enabled = false;
            bot.transform.position = new Vector3(0, 0, 100);
        }
        var hero = Hero.LocalHero;
        var point = GameObject.Find("PointA").GetComponent<CapturePoint>();
        hero.transform.position = point.transform.position;
        Minion minion = null;
        Until(() => (minion = Object.FindObjectsOfType<Minion>().FirstOrDefault(m => m.transform.position == point.transform.position + new Vector3(0, 0, 5))) != null);
        Assert.Equal(PunTeams.Team.red, minion.PlayerTeam());
        Assert.Equal(int.Parse(GameDatabase.GetGameData("MINION_HEALTH")), minion.CurrentHealth);
        Frames(30);
        Assert.True(Vector3.Distance(point.transform.position + new Vector3(0, 0, 5), minion.transform.position) > 0.5f);

        // Hits reach a minion through the AIManager's commands; at no health it falls and is removed.
        minion.RequestHit(minion.MaxHealth, PhotonNetwork.time, PhotonNetwork.player.ID);
        Until(() => minion.characterAnimator.GetBool("Dead"));
        Until(() => minion == null);

        // The crystal of a captured point heals the wounded of its team standing beside it.
        hero.transform.position = GameObject.Find("PointB").transform.position;
        HealingCrystal crystal = null;
        Until(() => (crystal = Object.FindObjectOfType<HealingCrystal>()) != null);
        Assert.Equal(PunTeams.Team.red, crystal.PlayerTeam());
        hero.transform.position = crystal.transform.position + Vector3.right;
        hero.RequestHit(50, PhotonNetwork.time, -1);
        Until(() => hero.CurrentHealth == hero.MaxHealth - 50 + crystal.healAmount, 5);
    }

    [Fact]
    public void TheHuntressCastsHerSkillsFromTheirButtonsAndTheChargedShotHitsTheEnemyInFront()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        AIPlayerManager.Instance.ResetAllAIs(); // the bots stand still, as at a match's end
        var hero = Hero.LocalHero;
        var bot = Bots(PunTeams.Team.blue)[0];
        bot.GetComponent<NavMeshAgent>().enabled = false;
        bot.transform.position = hero.transform.position + hero.transform.forward * 4;
        // Each equipped skill is held on its button, released, and its button cools down.
        foreach (var action in new[] { UIManager.ActionInput.Skill1, UIManager.ActionInput.Skill2, UIManager.ActionInput.Skill3 })
        {
            var button = UIManager.Instance.GetButton(action);
            Assert.Equal(hero.HeroSkills[action - UIManager.ActionInput.Skill1].skillData.id, button.btnSkillID);
            button.OnPointerDown();
            Frames(40);
            button.OnPointerUp();
            Until(() => button.onCooldown, 2);
            Frames(90);
            if (action == UIManager.ActionInput.Skill1) Assert.True(bot.CurrentHealth < bot.MaxHealth); // Charged Shot
        }
    }
}
