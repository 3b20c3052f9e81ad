using UnityEngine;
using Xunit;

// The Mage's skills cast from their buttons in the arena, entered as BattleTests enters it.
public partial class BattleTests
{
    // The hero and the first blue bot, the bots stopped and that bot placed in front of the hero at the given distance.
    (Hero hero, Hero bot) MageFacingABot(float distance, params int[] skills)
    {
        EnterArena(true, 2, skills);
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        AIPlayerManager.Instance.ResetAllAIs(); // the bots stand still, as at a match's end
        var hero = Hero.LocalHero;
        var bot = Bots(PunTeams.Team.blue)[0];
        bot.GetComponent<NavMeshAgent>().enabled = false;
        bot.transform.position = hero.transform.position + hero.transform.forward * distance;
        return (hero, bot);
    }

    // Holds the skill's button for the given frames, dragged toward the screen's top if told, and lets it go; it cools down.
    void CastFromButton(int slot, int holdFrames = 40, bool dragUp = false)
    {
        var button = UIManager.Instance.GetButton(UIManager.ActionInput.Skill1 + slot);
        Assert.Equal(Hero.LocalHero.HeroSkills[slot].skillData.id, button.btnSkillID);
        button.OnPointerDown();
        if (dragUp) button.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = button.startPos + new Vector2(0, 1000) });
        Frames(holdFrames);
        button.OnPointerUp();
        Until(() => button.onCooldown, 2);
        Frames(2);
    }

    [Fact]
    public void TheMageBurnsWithTorchFlameHitsWithIceBarrageAndBlinksWhereAimed()
    {
        var (hero, bot) = MageFacingABot(4, 12, 13, 14);
        // Torch Flame: the beam held past its one-second charge burns the bot in front each second it lasts.
        CastFromButton(0, 70);
        Frames(60);
        int burnt = bot.MaxHealth - 2 * hero.HeroSkills[0].skillData.skillDamage;
        Assert.Equal(burnt, bot.CurrentHealth);

        // Ice Barrage: its particles (the engine's contacts, played here) hurt the bot they reach.
        CastFromButton(1);
        Assert.True(hero.characterAnimator.GetBool("IceBarrage"));
        Engine.Broadcast("OnParticleCollision", bot.gameObject);
        Until(() => bot.CurrentHealth == burnt - ((IceBarrage)hero.HeroSkills[1].skillComponent).damage, 2);

        // Blink: aimed up the screen, the hero lands five units ahead of the camera's view.
        var from = hero.transform.position;
        CastFromButton(2, 10, dragUp: true);
        Assert.True(Vector3.Distance(from + new Vector3(0, 0, 5), hero.transform.position) < 0.01f);
    }

    [Fact]
    public void TheMagesMeteorShowerStrikesWhereAimedAndHerTachyonRayBurnsThroughTheEnemyInFront()
    {
        var (hero, bot) = MageFacingABot(6, 15, 16, 12);
        // Tachyon Ray: fully charged, it channels a second, then hurts the bot in front every tenth of a second for four.
        CastFromButton(1, 40);
        Frames(30 + 4 * 30 + 10);
        int rayed = bot.MaxHealth - 40 * ((TachyonRay)hero.HeroSkills[1].skillComponent).damagePerTick;
        Assert.Equal(rayed, bot.CurrentHealth);
        Assert.False(hero.characterAnimator.GetBool("Casting"));

        // Meteor Shower: aimed up the screen, it falls five units ahead a second later on the bot standing there.
        bot.transform.position = hero.transform.position + new Vector3(0, 0, 5);
        CastFromButton(0, 10, dragUp: true);
        Frames(40);
        Assert.Equal(rayed - hero.HeroSkills[0].skillData.skillDamage, bot.CurrentHealth);
    }
}
