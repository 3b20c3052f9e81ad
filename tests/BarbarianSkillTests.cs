using System.Linq;
using UnityEngine;
using Xunit;

// The Barbarian's skills cast from their buttons in the arena, entered as BattleTests enters it.
public partial class BattleTests
{
    [Fact]
    public void TheBarbarianSwingsHurtTheEnemyInFrontAndBacklashStunsIt()
    {
        EnterArena(true, 0, 1, 2, 3);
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
        EnemyInFront(10); // the bots stand still, out of the way
        var hero = Hero.LocalHero;
        hero.RequestHit(100, PhotonNetwork.time, -1);
        Until(() => hero.CurrentHealth == hero.MaxHealth - 100);

        Cast(0, 1); // Recover: a heal now and every 2.5 s
        Until(() => hero.CurrentHealth == hero.MaxHealth - 90, 2);
        Frames(80);
        Assert.Equal(hero.MaxHealth - 80, hero.CurrentHealth);

        // Earth Breaker, aimed up the screen to its full reach (the charge area less the aim circle): a wall rises there.
        Cast(1, 10, Up);
        GameObject wall = null;
        Until(() => (wall = GameObject.Find("EarthWall(Clone)")) != null, 2);
        Assert.Equal(8f - 3f, Vector3.Dot(wall.transform.position - hero.transform.position, Camera.main.transform.forward), 3);
    }
}
