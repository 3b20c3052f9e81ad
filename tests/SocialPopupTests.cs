using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SocialPopupTests : EngineTest
{
    static SocialPopupNotification popup;

    static Button Labelled(string name, Transform parent)
    {
        var button = new GameObject(name).AddComponent<Button>();
        button.transform.SetParent(parent);
        new GameObject("Text").AddComponent<Text>().transform.SetParent(button.transform);
        return button;
    }

    [Fact]
    public void IncomingMessagesShowOneAtATimeUntilDismissed()
    {
        Engine.RegisterScene("Login", () =>
        {
            new GameObject("Messages").AddComponent<StandartMessageController>();
            popup = new GameObject("Popup").AddComponent<SocialPopupNotification>();
            popup.leftButton = Labelled("Left", popup.transform);
            popup.rightButton = Labelled("Right", popup.transform);
        });
        SceneManager.LoadScene("Login");
        Frames(1);

        SocialPopupNotification.Add(new Message((int)MType.STANDART, "userId:1", "hello", 7, "Ann", 0));
        SocialPopupNotification.Add(new Message((int)MType.STANDART, "userId:1", "again", 8, "Bob", 0));
        Frames(5);
        Assert.Equal("Ann sent you a message!", popup.subjectText.text);

        popup.rightButton.onClick.Invoke();
        Frames(1);
        Assert.Equal("Bob sent you a message!", popup.subjectText.text);
    }
}
