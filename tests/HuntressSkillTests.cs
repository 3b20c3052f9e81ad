using System.Linq;
using UnityEngine;
using Xunit;

// The Huntress's Volley, Hunter's Eyes and Healing Circle cast from their buttons in the arena; the hero moved with the joystick.
public partial class BattleTests
{
    [Fact]
    public void TheHuntressVolleyHurtsTheEnemyHuntersEyesZoomsOutAndHealingCircleHeals()
    {
        EnterArena(true, 1, 9, 10, 11);
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        AIPlayerManager.Instance.ResetAllAIs(); // the bots stand still, as at a match's end
        var hero = Hero.LocalHero;
        hero.transform.position = new Vector3(-15, 0, -10); // out of the nexus's reach
        var bots = Bots(PunTeams.Team.blue);
        for (int i = 0; i < bots.Length; i++) // around the spot five units up the screen
        {
            bots[i].GetComponent<NavMeshAgent>().enabled = false;
            bots[i].transform.position = hero.transform.position + new Vector3(i % 2 * 2 - 1, 0, 5 + i / 2 * 2 - 1);
        }
        // Volley, aimed up the screen: arrows rain there for four seconds and hurt the bots they fall on.
        Cast(0, 20, Up);
        Until(() => bots.Any(b => b.CurrentHealth < b.MaxHealth), 5);
        Assert.All(bots, b => Assert.Equal(0, (b.MaxHealth - b.CurrentHealth) % hero.data.baseAttackDamage)); // arrows' hits

        // Hunter's Eyes: the camera pulls back for three seconds, then returns.
        Cast(1, 1);
        Assert.NotEqual(Vector3.zero, HeroCamera.Instance.zoomOffset);
        Until(() => HeroCamera.Instance.zoomOffset == Vector3.zero, 4);

        // Healing Circle, cast where the hero stands: it heals the hurt hero.
        hero.RequestHit(50, PhotonNetwork.time, -1);
        Until(() => hero.CurrentHealth == hero.MaxHealth - 50);
        Cast(2, 20);
        Until(() => hero.CurrentHealth > hero.MaxHealth - 50, 3);
    }

    [Fact]
    public void TheJoystickHeldInADirectionMovesTheHeroThatWayAndLettingGoStopsIt()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null);
        var hero = Hero.LocalHero;
        var joystick = UIManager.Instance.MoveJoystick;
        Vector3 start = hero.transform.position;
        ETCInput.SetAxis("Horizontal", 1); // held to the right, as the camera sees it
        joystick.onMoveStart.Invoke();
        Frames(30);
        Vector3 right = Quaternion.Euler(0, HeroCamera.Instance.transform.eulerAngles.y, 0) * Vector3.right;
        Assert.True(Vector3.Dot(hero.transform.position - start, right) > 3f);
        Assert.True(Vector3.Cross(hero.transform.position - start, right).magnitude < 0.5f);

        ETCInput.SetAxis("Horizontal", 0);
        joystick.onMoveEnd.Invoke();
        Frames(2);
        Vector3 stop = hero.transform.position;
        Frames(30);
        Assert.Equal(stop, hero.transform.position);
    }
}
