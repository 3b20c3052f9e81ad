using System.Linq;
using UnityEngine;
using Xunit;

// The Barbarian's skills cast from their buttons in the arena, entered as BattleTests enters it.
public partial class BattleTests
{
    // The bots stand still, as at a match's end, and one enemy stands just in front of the hero.
    Hero EnemyInFront(float distance)
    {
        AIPlayerManager.Instance.ResetAllAIs();
        var bot = Bots(PunTeams.Team.blue)[0];
        bot.GetComponent<NavMeshAgent>().enabled = false;
        bot.transform.position = Hero.LocalHero.transform.position + Hero.LocalHero.transform.forward * distance;
        return bot;
    }

    // The skill's button held for the frames given (dragged up as a joystick when told), released, and cooling down.
    static void Cast(int slot, int holdFrames = 40, bool dragUp = false)
    {
        var button = UIManager.Instance.GetButton(UIManager.ActionInput.Skill1 + slot);
        Assert.Equal(Hero.LocalHero.HeroSkills[slot].skillData.id, button.btnSkillID);
        button.OnPointerDown();
        if (dragUp) button.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = button.startPos + Vector2.up * 1000 });
        Frames(holdFrames);
        button.OnPointerUp();
        Until(() => button.onCooldown, 2);
    }

    [Fact]
    public void TheBarbarianSwingsHurtTheEnemyInFrontAndBacklashStunsIt()
    {
        EnterArena(true, 0, 1, 2, 3);
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        var bot = EnemyInFront(1.5f);
        var skills = Hero.LocalHero.HeroSkills;

        Cast(0); // Overhead Swing, fully charged
        Until(() => bot.CurrentHealth < bot.MaxHealth, 3);
        Assert.Equal(bot.MaxHealth - skills[0].skillData.skillDamage, bot.CurrentHealth);
        Frames(60);

        Cast(1); // Greater Swing, fully charged
        Until(() => bot.CurrentHealth < bot.MaxHealth - skills[0].skillData.skillDamage, 3);
        Assert.Equal(bot.MaxHealth - skills[0].skillData.skillDamage - skills[1].skillData.skillDamage, bot.CurrentHealth);
        Frames(60);

        Cast(2, 1); // Backlash
        Until(() => bot.characterAnimator.GetBool("Stunned"), 3);
    }

    [Fact]
    public void TheBarbarianRecoversHealthOverTimeAndHisEarthBreakerRaisesAWallWhereAimed()
    {
        Weapon = 9; // Earth Breaker is bound to a weapon of category 4: the class's War Hammer, bought and worn
        EnterArena(true, 0, 4, 5, 1);
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        var hero = Hero.LocalHero;
        EnemyInFront(10); // the bots stand still, out of the way
        hero.RequestHit(100, PhotonNetwork.time, -1);
        Until(() => hero.CurrentHealth == hero.MaxHealth - 100);

        Cast(0, 1); // Recover: a heal now and every 2.5 s
        Until(() => hero.CurrentHealth == hero.MaxHealth - 90, 2);
        Frames(80);
        Assert.Equal(hero.MaxHealth - 80, hero.CurrentHealth);

        // Earth Breaker, aimed up the screen to its full reach (the charge area less the aim circle): a wall rises there.
        Cast(1, 10, dragUp: true);
        GameObject wall = null;
        Until(() => (wall = GameObject.Find("EarthWall(Clone)")) != null, 2);
        Assert.Equal(8f - 3f, Vector3.Dot(wall.transform.position - hero.transform.position, Camera.main.transform.forward), 3);
    }
}
