using UnityEngine;
using Xunit;

// The Mage's skills cast from their buttons in the arena, entered as BattleTests enters it.
public partial class BattleTests
{
    [Fact]
    public void TheMageBurnsWithTorchFlameHitsWithIceBarrageAndBlinksWhereAimed()
    {
        EnterArena(true, 2, 12, 13, 14);
        var bot = EnemyInFront(4);
        var hero = Hero.LocalHero;
        // Torch Flame: the beam held past its one-second charge burns the bot in front each second it lasts.
        Cast(0, 70);
        Frames(60);
        int burnt = bot.MaxHealth - 2 * hero.HeroSkills[0].skillData.skillDamage;
        Assert.Equal(burnt, bot.CurrentHealth);

        // Ice Barrage: its particles reach the bot in front, each hit hurting it.
        Cast(1);
        Assert.True(hero.characterAnimator.GetBool("IceBarrage"));
        Until(() => bot.CurrentHealth < burnt, 2);
        Assert.Equal(0, (burnt - bot.CurrentHealth) % ((IceBarrage)hero.HeroSkills[1].skillComponent).damage);

        // Blink, its button dragged up the screen from seven units below PointC: the hero lands five units up, on the point, and takes it.
        var point = GameObject.Find("PointC").transform.position;
        hero.transform.position = point - new Vector3(0, 0, 7);
        var user = Program.User(new System.IO.StringReader("drag Skill3Button 0,1 0.4"));
        Until(() => { user(); return hero.transform.position.z > point.z - 6; }, 5);
        Assert.True(Vector3.Distance(point - new Vector3(0, 0, 2), hero.transform.position) < 0.01f);
        Until(() => Shown("announcementText") == "Team Red captured PointC", 15);
    }

    [Fact]
    public void TheMagesMeteorShowerStrikesWhereAimedAndHerTachyonRayBurnsThroughTheEnemyInFront()
    {
        EnterArena(true, 2, 15, 16, 12);
        var bot = EnemyInFront(6);
        var hero = Hero.LocalHero;
        // Tachyon Ray: fully charged, it channels a second, then hurts the bot in front every tenth of a second for four.
        Cast(1, 40);
        Frames(30 + 4 * 30 + 10);
        int rayed = bot.MaxHealth - 40 * ((TachyonRay)hero.HeroSkills[1].skillComponent).damagePerTick;
        Assert.Equal(rayed, bot.CurrentHealth);
        Assert.False(hero.characterAnimator.GetBool("Casting"));

        // Meteor Shower: aimed up the screen, it falls five units ahead a second later on the bot standing there.
        bot.transform.position = hero.transform.position + new Vector3(0, 0, 5);
        Cast(0, 10, Up);
        Frames(40);
        Assert.Equal(rayed - hero.HeroSkills[0].skillData.skillDamage, bot.CurrentHealth);
    }
}
