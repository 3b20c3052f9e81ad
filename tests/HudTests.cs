using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The battle HUD, in the arena as BattleTests enters it.
public partial class BattleTests
{
    [Fact]
    public void TheHudShowsHealthHitNumbersTheSkillsAreaTheMinimapMarkersAndReportsFrameDrops()
    {
        EnterArena();
        Until(() => Hero.LocalHero != null && Bots(PunTeams.Team.blue).Length == 4);
        AIPlayerManager.Instance.ResetAllAIs();
        var hero = Hero.LocalHero;

        // A hit of 123 lowers the health bar at once, its trail follows, and a floating "-123" rises over the hero.
        hero.RequestHit(123, PhotonNetwork.time, -1);
        Until(() => hero.CurrentHealth == hero.MaxHealth - 123);
        var bars = hero.Healthbar.GetComponentsInChildren<Image>();
        Frames(5);
        Assert.Equal((float)(hero.MaxHealth - 123) / hero.MaxHealth, bars.First(b => b.name == "Healthbar").fillAmount, 3);
        Assert.InRange(bars.First(b => b.name == "HealthbarTrail").fillAmount, bars.First(b => b.name == "Healthbar").fillAmount + 0.001f, 0.999f);
        Assert.True(hero.Healthbar.transform.rotation == HeroCamera.Instance.transform.rotation); // the bar faces the camera
        var hit = hero.uiText.GetComponentsInChildren<HitTextObject>().Single(h => h.IsPlaying());
        Assert.Equal(new[] { "n1", "n2", "n3" }, hit.GetComponentsInChildren<SkinnedMeshRenderer>().Select(r => r.sharedMesh.name).ToArray());
        // Ten more hits each show their number: a shown number fades out and its object takes a later one.
        for (int i = 1; i <= 10; i++)
        {
            hero.RequestHit(i, PhotonNetwork.time, -1);
            Until(() => hero.uiText.GetComponentsInChildren<HitTextObject>().Any(h => h.IsPlaying()
                && string.Concat(h.GetComponentsInChildren<SkinnedMeshRenderer>().Select(r => r.sharedMesh.name.Substring(1))) == i.ToString()), 2);
            Frames(10);
        }
        // The trail comes to rest on the bar.
        Frames(300);
        Assert.Equal(bars.First(b => b.name == "Healthbar").fillAmount, bars.First(b => b.name == "HealthbarTrail").fillAmount);

        // Charging a skill shows its area on the ground, the inner marker filled as far as the charge; the cast takes it away.
        var button = UIManager.Instance.GetButton(UIManager.ActionInput.Skill1);
        button.OnPointerDown();
        Frames(10);
        var telegraph = hero.tGraph;
        Assert.True(telegraph.MainTelegraph.gameObject.activeSelf);
        Assert.Equal(telegraph.MainTelegraph.orthographicSize * hero.uiPlayerChargeFillImage.fillAmount, telegraph.SubTelegraph.orthographicSize, 3);
        Assert.InRange(hero.uiPlayerChargeFillImage.fillAmount, 0.1f, 1f);
        button.OnPointerUp();
        Until(() => !telegraph.MainTelegraph.gameObject.activeSelf, 2);

        // The minimap puts the player and the three bots of the player's team where they stand (as of the last frame), scaled to the map.
        var map = UIManager.Instance.Minimap;
        Assert.Equal(map.GetMapPos(hero.transform.position), (Vector2)map.playerMarker.localPosition);
        Assert.Equal(Bots(PunTeams.Team.red).Select(b => b.transform).OrderBy(t => t.GetInstanceID()), map.otherPlayers.OrderBy(t => t.GetInstanceID()));
        Assert.InRange(Vector2.Distance(map.GetMapPos(map.otherPlayers[0].position), map.otherPlayersMarker[0].localPosition), 0, 1);

        // Frames at 10 a second are reported once as a frame drop.
        var reports = new System.Collections.Generic.List<string>();
        Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("Mixpanel event: FrameDropEvent")) reports.Add(text); };
        Application.logMessageReceived += log;
        Frames(80, 0.1f);
        Application.logMessageReceived -= log;
        Assert.Single(reports);
        Assert.InRange((float)Newtonsoft.Json.Linq.JObject.Parse(reports[0].Substring(reports[0].IndexOf('{')))["FPS"], 9.5f, 10.5f);
    }
}
