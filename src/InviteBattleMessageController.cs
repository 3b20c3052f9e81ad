/*
 * Handles the compact inbox entry and popup for a battle invite. The inbox cell shows only its
 * main button. That button rewrites the cell's type to BATTLE_INVITEX_MESSAGE and refreshes the
 * parent view, so the entry is redrawn in its expanded form. In the popup, Accept closes the
 * notification and, when the message content contains "p:", hands the whole content to
 * PartyManager.SetParty. Dismiss just closes the notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteBattleMessageController : BaseMessageController
{
    public override int MessageType
    {
        get
        {
            return (int)MessageCategory.BATTLE_INVITE_MESSAGE;
        }
    }

    public override float GetInboxCellSize()
    {
        // Height of the collapsed cell; the expanded invite cell uses 244.
        return 160.0f;
    }

    public override void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        // The sender comes from the message, not from the cell's data.
        string fromString = msg.fromName;
        string headline = " Battle Invite from " + fromString + cellView.messageTime;
        string message = " Join my team for a battle.";

        string server = "Battle in the Woods!";

        cellView.messageTypeIcon.gameObject.SetActive(true);
        cellView.messageTypeIcon.sprite = MessageIcon;

        cellView.subjectText.text = headline;
        cellView.descriptionText.text = message;

        cellView.mainButton.gameObject.SetActive(true);
        cellView.leftButton.gameObject.SetActive(false);
        cellView.rightButton.gameObject.SetActive(false);
    }

    public override void SetMessageNotification(Message msg, SocialPopupNotification notification)
    {
        string subject = msg.fromName + " wants you to join the battle!";

        notification.messageTypeIcon.gameObject.SetActive(true);
        notification.messageTypeIcon.sprite = MessageIcon;

        notification.subjectText.text = subject;

        notification.leftButton.gameObject.SetActive(true);
        notification.leftButton.GetComponentInChildren<Text>().text = "Accept";

        notification.rightButton.gameObject.SetActive(true);
        notification.rightButton.GetComponentInChildren<Text>().text = "Dismiss";
    }

    public override void OnInboxCellViewMainButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        cellView.data.type = (int)MessageCategory.BATTLE_INVITEX_MESSAGE;
        cellView.parentView.Refresh();
    }

    /// <summary>
    /// The left and right buttons are hidden in this layout, so their handlers do nothing.
    /// </summary>
    public override void OnInboxCellViewLeftButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        
    }

    public override void OnInboxCellViewRightButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {

    }

    public override void OnNotificationLeftButton(Message msg, SocialPopupNotification notification)
    {
        notification.Dismiss();

        // Without "p:" in the content, accepting only closes the popup.
        if (msg.content.Contains("p:"))
        {
            // The full content string is passed, not a part of it.
            PartyManager.SetParty(msg.content);
        }
    }

    public override void OnNotificationRightButton(Message msg, SocialPopupNotification notification)
    {
        notification.Dismiss();
    }
}
