using System.Linq;
using UnityEngine;
using Xunit;

// The Mage's Void Rush, Crystal Tomb, Brimstone Ground, Explosive Escape and Expanding Chrysalis, cast from their buttons.
public partial class BattleTests
{
    [Fact]
    public void TheMageRushesForwardEntombsAnEnemyAndSlowsItOnBrimstoneGround()
    {
        EnterArena(true, 2, 17, 18, 19);
        var bot = EnemyInFront(5);
        var hero = Hero.LocalHero;
        // Void Rush: the hero dashes forward, two metres and more the longer it is held.
        Vector3 start = hero.transform.position, forward = hero.transform.forward;
        Cast(0, 20);
        Assert.InRange(Vector3.Dot(hero.transform.position - start, forward), 3f, 4f);

        // Crystal Tomb at the aimed point: the enemy there is held stunned, its pose frozen, for two seconds.
        bot.transform.position = hero.transform.position + Camera.main.transform.right * 5;
        Cast(1, 20, Right);
        Until(() => bot.characterAnimator.GetBool("Stunned"), 2);
        Assert.Equal(0f, bot.characterAnimator.speed);
        Until(() => !bot.characterAnimator.GetBool("Stunned"), 3);

        // Brimstone Ground burns the enemy standing on it and slows it, showing the slow's icon over it.
        float speed = bot.characterAnimator.GetFloat("MoveSpeedMod");
        Cast(2, 20, Right);
        Until(() => bot.CurrentHealth < bot.MaxHealth, 2);
        Assert.Equal(bot.MaxHealth - hero.HeroSkills[2].skillData.skillDamage, bot.CurrentHealth);
        Until(() => bot.characterAnimator.GetFloat("MoveSpeedMod") == 0.5f, 3);
        Assert.True(bot.statusEffects[(int)ExtensionMethods.StatusEffectNames.Slowed]);
        Assert.Equal("SlowSpeed", bot.uiStatusBar.icons.Values.Single().GetComponent<UnityEngine.UI.Image>().sprite.name);
        Until(() => bot.characterAnimator.GetFloat("MoveSpeedMod") == speed, 8); // back to its speed once off the ground
    }

    [Fact]
    public void TheMageEscapesWithABlastThatHurtsTheEnemyBesideHerAndRaisesAHealingChrysalis()
    {
        EnterArena(true, 2, 20, 21, 17);
        var bot = EnemyInFront(5);
        var hero = Hero.LocalHero;
        // Explosive Escape: a blast where the hero stands hurts the enemy beside her, and she leaps to the aimed point.
        bot.transform.position = hero.transform.position - Camera.main.transform.right * 2;
        Vector3 target = hero.transform.position + Camera.main.transform.right * 5;
        Cast(0, 20, Right);
        Until(() => bot.CurrentHealth < bot.MaxHealth, 2);
        Assert.Equal(bot.MaxHealth - hero.HeroSkills[0].skillData.skillDamage, bot.CurrentHealth);
        Until(() => !hero.characterAnimator.GetBool("Escaping"), 2);
        Assert.True(Vector3.Distance(target, hero.transform.position) < 0.01f);

        // Expanding Chrysalis: a healing crystal of the hero's team rises where it is aimed.
        target = hero.transform.position + Camera.main.transform.right * 5;
        Cast(1, 20, Right);
        HealingCrystal crystal = null;
        Until(() => (crystal = Object.FindObjectOfType<HealingCrystal>()) != null, 2);
        Assert.Equal(PunTeams.Team.red, crystal.PlayerTeam());
        Assert.True(Vector3.Distance(target, crystal.transform.position) < 0.01f);
    }
}
