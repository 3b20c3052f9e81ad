/*
 * Presents the same clan-join notice as a taller two-button inbox row, labelled Remove and Close,
 * and as a popup with the sender text only. Its message type comes from EraDB.JOINED_CLAN_EXPANDED
 * rather than the MType enum used by most controllers here. The inbox button handlers are empty,
 * and both popup buttons just dismiss the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class JoinedClanXMessageController : BaseMessageController
{
    public override int MessageType
    {
        get { return EraDB.JOINED_CLAN_EXPANDED; }
    }

    public override float GetInboxCellSize()
    {
        // 244 against the compact variant's 160 leaves room for the left and right buttons.
        return 244f;
    }

    public override void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        string subjectTxt = " Join clan notification ! " + cellView.messageTime;
        string descTxt = msg.fromName + " has joined your clan!";

        cellView.messageTypeIcon.gameObject.SetActive(true);
        cellView.messageTypeIcon.sprite = MessageIcon;
        cellView.subjectText.text = subjectTxt;
        cellView.descriptionText.text = descTxt;
        // The main button is hidden and the paired buttons are shown and relabelled, since a
        // reused cell may still hold another layout.
        cellView.mainButton.gameObject.SetActive(false);
        cellView.leftButton.gameObject.SetActive(true);
        cellView.rightButton.gameObject.SetActive(true);
        cellView.leftButton.GetComponentInChildren<Text>().text = "Remove";
        cellView.rightButton.GetComponentInChildren<Text>().text = "Close";
    }

    public override void SetMessageNotification(Message msg, SocialPopupNotification notification)
    {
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
