using UnityEngine;
using Xunit;

// The debug key's test popup in the host's Login scene, reached as input lines reach it: shown with its Dismiss button,
// and gone with its buttons once dismissed.
public class SocialPopupTests : GameTest
{
    [Fact]
    public void APopupShowsWithItsButtonAndDismissHidesBoth()
    {
        StartLogin();
        Until(() => EraDB.GameDatabase != null && EraDB.GameDatabase.IsLogin());
        Line("key Alpha2");
        var popup = Object.FindObjectOfType<SocialPopupNotification>();
        Until(() => popup.subjectText.text == "Sender sent you a message!" && popup.rightButton.gameObject.activeInHierarchy);

        Line("press Dismiss");
        Assert.Null(GameObject.Find("Popup"));
        Assert.False(popup.rightButton.gameObject.activeInHierarchy);
    }
}
