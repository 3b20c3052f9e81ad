/*
 * Presents a join request from another player as a compact 160-unit inbox row with a single main
 * button, and as a popup with Accept and Decline. Pressing the row's main button changes the row's
 * type to REQUEST_CLAN_X and refreshes the list. The list then redraws the row through
 * RequestClanXMessageController as the 244-unit Accept/Decline row, and that controller's Decline
 * turns it back. The popup's Accept dismisses the popup and opens the clan invite screen with the
 * message content.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class RequestClanMessageController : BaseMessageController
{
    public override int MessageType
    {
        get { return (int)MType.REQUEST_CLAN; }
    }

    public override float GetInboxCellSize()
    {
        return 160f;
    }

    public override void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        string subjectTxt = " Join clan request from " + msg.fromName + cellView.messageTime;
        string descTxt = msg.fromName + " wants to join your clan!";

        cellView.messageTypeIcon.gameObject.SetActive(true);
        cellView.messageTypeIcon.sprite = MessageIcon;
        cellView.subjectText.text = subjectTxt;
        cellView.descriptionText.text = descTxt;
        cellView.mainButton.gameObject.SetActive(true);
        cellView.leftButton.gameObject.SetActive(false);
        cellView.rightButton.gameObject.SetActive(false);
    }

    public override void SetMessageNotification(Message msg, SocialPopupNotification notification)
    {
        string subjectTxt = msg.fromName + " wants to join your clan!";
        notification.messageTypeIcon.gameObject.SetActive(true);
        notification.messageTypeIcon.sprite = MessageIcon;
        notification.subjectText.text = subjectTxt;
        notification.leftButton.gameObject.SetActive(true);
        notification.leftButton.GetComponentInChildren<Text>().text = "Accept";
        notification.rightButton.gameObject.SetActive(true);
        notification.rightButton.GetComponentInChildren<Text>().text = "Decline";
    }

    public override void OnInboxCellViewMainButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        // Only the row type changes; the sender and content stay the same, so the expanded row
        // shows the same request.
        cellView.data.type = (int)MType.REQUEST_CLAN_X;
        cellView.parentView.Refresh();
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

        // As the inbox row's Accept: the invite screen opens on the requester.
        ClanManager.Instance.ShowClanInviteScreen(msg.content);
    }

    public override void OnNotificationRightButton(Message msg, SocialPopupNotification notification)
    {
        // Decline only closes the popup; no reply is sent from here.
        notification.Dismiss();
    }
}
