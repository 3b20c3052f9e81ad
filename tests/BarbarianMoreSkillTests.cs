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

    [Fact]
    public void TheBarbarianWarCryPullsTheEnemyInAndHisShockwaveLandsWhereAimedHurtingAndStunningIt()
    {
        EnterArena(true, 0, 25, 26, 1);
        var bot = EnemyInFront(4);
        var hero = Hero.LocalHero;
        // War Cry, fully charged: the enemy within six units is pulled to the hero.
        Cast(0);
        Frames(20);
        Assert.True(Vector3.Distance(hero.transform.position, bot.transform.position) < 1.5f);
        Assert.True(hero.characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("WarCry"));
        Until(() => !hero.characterAnimator.GetBool("Casting"), 2); // the next skill waits for the cry to end

        // Shockwave, aimed up the screen: the hero leaps five units ahead and the blast there hurts and stuns the enemy.
        var landing = hero.transform.position + new Vector3(0, 0, 5);
        bot.transform.position = landing + Vector3.right * 2;
        Cast(1, 10, Up);
        Until(() => bot.CurrentHealth < bot.MaxHealth, 2);
        Assert.Equal(bot.MaxHealth - hero.HeroSkills[1].skillData.skillDamage, bot.CurrentHealth);
        Assert.True(bot.characterAnimator.GetBool("Stunned"));
        Until(() => Vector3.Distance(landing, hero.transform.position) < 0.01f, 2);
        Until(() => !bot.characterAnimator.GetBool("Stunned"), 2);
    }
}
