/*
 * Presents a notice that another player joined the user's clan: a 160-unit inbox row with only the
 * main button shown, and a popup carrying just the sender text. None of the inbox button handlers
 * do anything, and both popup buttons only dismiss the popup. Unlike the join-request controller,
 * nothing here switches the row to an expanded type.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class JoinedClanMessageController : BaseMessageController
{
    public override int MessageType
    {
        get { return (int)MType.JOINED_CLAN; }
    }

    public override float GetInboxCellSize()
    {
        return 160f;
    }

    public override void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        string subjectTxt = " Join clan notification ! " + cellView.messageTime;
        string descTxt = msg.fromName + " has joined your clan!";

        cellView.messageTypeIcon.gameObject.SetActive(true);
        cellView.messageTypeIcon.sprite = MessageIcon;
        cellView.subjectText.text = subjectTxt;
        cellView.descriptionText.text = descTxt;
        // Each button's active state is set explicitly because the scroller reuses cell views
        // between rows, and a reused cell may still carry another controller's layout.
        cellView.mainButton.gameObject.SetActive(true);
        cellView.leftButton.gameObject.SetActive(false);
        cellView.rightButton.gameObject.SetActive(false);
    }

    public override void SetMessageNotification(Message msg, SocialPopupNotification notification)
    {
        // Popup buttons are left as the notification already has them; this method sets only the
        // icon and the subject.
        string subjectTxt = msg.fromName + " has joined your clan!";
        notification.messageTypeIcon.gameObject.SetActive(true);
        notification.messageTypeIcon.sprite = MessageIcon;
        notification.subjectText.text = subjectTxt;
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
