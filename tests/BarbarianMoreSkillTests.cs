using UnityEngine;
using Xunit;

// The Barbarian's Whirlwind, Triple Slash, Dash, War Cry and Shockwave cast from their buttons in the arena.
public partial class BattleTests
{
    [Fact]
    public void TheBarbarianWhirlwindAndTripleSlashHurtTheEnemyInFrontAndDashMovesHim()
    {
        EnterArena(true, 0, 22, 23, 24);
        var bot = EnemyInFront(1.5f);
        var hero = Hero.LocalHero;
        // Whirlwind, fully charged: three seconds of spinning, a hit on the enemy beside him each second.
        Cast(0);
        Frames(4 * 30);
        int spun = bot.MaxHealth - 3 * hero.HeroSkills[0].skillData.skillDamage;
        Assert.Equal(spun, bot.CurrentHealth);

        // Triple Slash: three swings of the weapon at the enemy in front.
        Cast(1);
        Frames(30);
        Assert.Equal(spun - 3 * (int)hero.RhandWeapon.item.gameData.attackDamageBasePlusItem, bot.CurrentHealth);

        // Dash, aimed up the screen: the hero runs five units ahead of the camera's view.
        var from = hero.transform.position;
        Cast(2, 10, Up);
        Frames(40);
        Assert.True(Vector3.Distance(from + new Vector3(0, 0, 5), hero.transform.position) < 0.01f);
    }
}
