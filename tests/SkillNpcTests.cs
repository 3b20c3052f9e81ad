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

        // An enemy five units off its way: the minion chases it and strikes.
        var enemy = Bots(PunTeams.Team.blue)[0];
        enemy.transform.position = minion.transform.position + new Vector3(-5, 0, 0);
        Until(() => enemy.CurrentHealth == enemy.MaxHealth - int.Parse(GameDatabase.GetGameData("MINION_ATTACK_DAMAGE")), 6);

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
    public void TheHuntressCastsHerSkillsFromTheirButtonsTheChargedShotHitsTheEnemyInFrontAndEvasiveShotLeapsBack()
    {
        EnterArena();
        var bot = EnemyInFront(4);
        var hero = Hero.LocalHero;
        for (int slot = 0; slot < 3; slot++)
        {
            var from = hero.transform.position;
            Cast(slot);
            Frames(90);
            if (slot == 0) Assert.True(bot.CurrentHealth < bot.MaxHealth); // Charged Shot
            if (slot == 2) Assert.True(Vector3.Dot(hero.transform.position - from, hero.transform.forward) < -3f); // Evasive Shot
        }
    }

    // Once the hero and the bots are in, the bots stand still, as at a match's end, and the first enemy bot stands in
    // front of the hero at the distance given.
    static Hero EnemyInFront(float distance)
    {
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        AIPlayerManager.Instance.ResetAllAIs();
        var bot = Bots(PunTeams.Team.blue)[0];
        bot.GetComponent<NavMeshAgent>().enabled = false;
        bot.transform.position = Hero.LocalHero.transform.position + Hero.LocalHero.transform.forward * distance;
        return bot;
    }

    static readonly Vector2 Up = new Vector2(0, 1000), Right = new Vector2(1000, 0);

    // The skill's button (slot 0 to 2) held for the frames given, its joystick dragged by the screen offset given, and
    // released; the button matches the skill and cools down.
    static void Cast(int slot, int holdFrames = 40, Vector2 drag = default)
    {
        var button = UIManager.Instance.GetButton(UIManager.ActionInput.Skill1 + slot);
        Assert.Equal(Hero.LocalHero.HeroSkills[slot].skillData.id, button.btnSkillID);
        button.OnPointerDown();
        if (drag != Vector2.zero) button.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = button.startPos + drag });
        Frames(holdFrames);
        button.OnPointerUp();
        Until(() => button.onCooldown, 2);
        Frames(2);
    }
}
