/*
 * Builds each HUD component in a scene made by a registered factory, loads that scene and advances
 * frames so the component has started before it is queried. One case shows a timed announcement
 * and checks that it hides again. The other checks that ability buttons enrol with the UIManager
 * and can be looked up by action and by skill ID.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BattleHudTests : EngineTest
{
    [Fact]
    public void AnnouncementShowsWhoDidWhatThenHides()
    {
        Engine.RegisterScene("Hud", () => new GameObject("Announcement").AddComponent<UIInGameAnnouncement>());
        SceneManager.LoadScene("Hud");
        // One frame lets the component start; its text child is found under the singleton and
        // begins hidden.
        Frames(1);
        var text = UIInGameAnnouncement.instance.transform.Find("announcementText").GetComponent<Text>();
        Assert.False(text.gameObject.activeSelf);

        UIInGameAnnouncement.instance.ShowAnnouncement("Team Red", InGameAchievmentType.CapturePoint, "Mill");
        Assert.True(text.gameObject.activeSelf);
        Assert.Equal("Team Red captured Mill", text.text);
        // The message is still up after 60 frames and gone after 100, so it hides between those
        // two counts.
        Frames(60);
        Assert.True(text.gameObject.activeSelf);
        Frames(40);
        Assert.False(text.gameObject.activeSelf);
    }

    [Fact]
    public void AbilityButtonsRegisterThemselvesAndAreFoundByActionAndSkill()
    {
        // These locals are filled inside the factory closure during the load and read only after
        // it.
        UIAbilityButton attack = null, skill = null;
        Engine.RegisterScene("Hud", () =>
        {
            new GameObject("HUD").AddComponent<UIManager>();
            attack = new GameObject("AttackButton", typeof(Button)).AddComponent<UIAbilityButton>();
            skill = new GameObject("SkillButton", typeof(Button)).AddComponent<UIAbilityButton>();
            // The attack button keeps its default Action, so finding it under Attack shows that
            // this default is Attack.
            skill.Action = UIManager.ActionInput.Skill1;
            skill.btnSkillID = 12;
        });
        SceneManager.LoadScene("Hud");
        Frames(1);

        Assert.Same(attack, UIManager.Instance.GetButton(UIManager.ActionInput.Attack));
        Assert.Same(skill, UIManager.Instance.GetButton(UIManager.ActionInput.Skill1));
        Assert.Same(skill, UIManager.Instance.GetSkillButton(12));
        Assert.Null(UIManager.Instance.GetSkillButton(13));
    }
}
