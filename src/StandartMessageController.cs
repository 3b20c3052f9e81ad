/*
 * Presents a plain text message. The inbox row shows the sender in the subject and the raw content
 * as the description, with no icon and all three buttons hidden, and the popup shows only a
 * Dismiss button. This is the type the chat sender posts, since it builds its messages as
 * MType.STANDART. Every inbox button handler is empty, and both popup handlers only dismiss the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class StandartMessageController : BaseMessageController
{
    public override int MessageType
    {
        get { return (int)MType.STANDART; }
    }

    public override float GetInboxCellSize()
    {
        // 160 is the compact height shared with the other single-row types, since no buttons
        // appear on this row.
        return 160f;
    }

    public override void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        string subjectTxt = " New Message from " + msg.fromName + cellView.messageTime;
        // The content is shown unaltered, unlike the clan types, which split it or replace it with
        // fixed text.
        string descTxt = msg.content;

        cellView.messageTypeIcon.gameObject.SetActive(false);
        cellView.subjectText.text = subjectTxt;
        cellView.descriptionText.text = descTxt;
        cellView.mainButton.gameObject.SetActive(false);
        cellView.leftButton.gameObject.SetActive(false);
        cellView.rightButton.gameObject.SetActive(false);
    }

    public override void SetMessageNotification(Message msg, SocialPopupNotification notification)
    {
        string subjectTxt = msg.fromName + " sent you a message!";
        notification.messageTypeIcon.gameObject.SetActive(false);
        notification.subjectText.text = subjectTxt;
        notification.leftButton.gameObject.SetActive(false);
        notification.rightButton.gameObject.SetActive(true);
        notification.rightButton.GetComponentInChildren<Text>().text = "Dismiss";
    }

    public override void OnInboxCellViewMainButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
    }

    public override void OnInboxCellViewLeftButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
    }

    public override void OnInboxCellViewRightButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
    }

    public override void OnNotificationLeftButton(Message msg, SocialPopupNotification notification)
    {
        notification.Dismiss();
    }

    public override void OnNotificationRightButton(Message msg, SocialPopupNotification notification)
    {
        notification.Dismiss();
    }
}
