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

    // The skill's button held for the frames given, released, and cooling down.
    static UIAbilityButton Cast(int slot, int holdFrames = 40)
    {
        var button = UIManager.Instance.GetButton(UIManager.ActionInput.Skill1 + slot);
        Assert.Equal(Hero.LocalHero.HeroSkills[slot].skillData.id, button.btnSkillID);
        button.OnPointerDown();
        Frames(holdFrames);
        button.OnPointerUp();
        Until(() => button.onCooldown, 2);
        return button;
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
}
