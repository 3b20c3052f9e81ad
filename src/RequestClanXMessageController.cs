/*
 * Presents the expanded join request as a 244-unit inbox row with Accept and Decline, reached when
 * the compact REQUEST_CLAN row's main button is pressed. Accept opens the clan invite screen with
 * the message content. Decline sets the row type back to REQUEST_CLAN and refreshes, collapsing it
 * to the 160-unit row. The popup labels its buttons Invite and Decline, and both only dismiss it.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class RequestClanXMessageController : BaseMessageController
{
    public override int MessageType
    {
        get { return (int)MType.REQUEST_CLAN_X; }
    }

    public override float GetInboxCellSize()
    {
        return 244f;
    }

    public override void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        string subjectTxt = " Join clan request from " + msg.fromName + cellView.messageTime;
        string descTxt = msg.fromName + " wants to join your clan!";

        cellView.messageTypeIcon.gameObject.SetActive(true);
        cellView.messageTypeIcon.sprite = MessageIcon;
        cellView.subjectText.text = subjectTxt;
        cellView.descriptionText.text = descTxt;
        // The main button is hidden and the paired buttons are relabelled for this layout, as a
        // reused cell may still hold the compact row's single button.
        cellView.mainButton.gameObject.SetActive(false);
        cellView.leftButton.gameObject.SetActive(true);
        cellView.rightButton.gameObject.SetActive(true);
        cellView.leftButton.GetComponentInChildren<Text>().text = "Accept";
        cellView.rightButton.GetComponentInChildren<Text>().text = "Decline";
    }

    public override void SetMessageNotification(Message msg, SocialPopupNotification notification)
    {
        string subjectTxt = msg.fromName + " wants to join your clan!";
        notification.messageTypeIcon.gameObject.SetActive(true);
        notification.messageTypeIcon.sprite = MessageIcon;
        notification.subjectText.text = subjectTxt;
        notification.leftButton.gameObject.SetActive(true);
        notification.leftButton.GetComponentInChildren<Text>().text = "Invite";
        notification.rightButton.gameObject.SetActive(true);
        notification.rightButton.GetComponentInChildren<Text>().text = "Decline";
    }

    public override void OnInboxCellViewMainButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
    }

    public override void OnInboxCellViewLeftButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        // The whole content string is passed unparsed, unlike the invite controller, which splits
        // the content into id and name.
        ClanManager.Instance.ShowClanInviteScreen(msg.content);
    }

    public override void OnInboxCellViewRightButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        // Decline changes nothing but the row type, so the request is redrawn in its compact form
        // rather than removed.
        cellView.data.type = (int)MType.REQUEST_CLAN;
        cellView.parentView.Refresh();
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
