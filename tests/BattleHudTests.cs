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
        Frames(1);
        var text = UIInGameAnnouncement.instance.transform.Find("announcementText").GetComponent<Text>();
        Assert.False(text.gameObject.activeSelf);

        UIInGameAnnouncement.instance.ShowAnnouncement("Team Red", InGameAchievmentType.CapturePoint, "Mill");
        Assert.True(text.gameObject.activeSelf);
        Assert.Equal("Team Red captured Mill", text.text);
        Frames(60);
        Assert.True(text.gameObject.activeSelf);
        Frames(40);
        Assert.False(text.gameObject.activeSelf);
    }
}
