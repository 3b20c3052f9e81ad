/*
 * Handles the expanded inbox entry and popup for a battle invite, the counterpart of the
 * BATTLE_INVITE_MESSAGE controller. The taller cell hides the main button and shows Battle and
 * Decline. Battle passes the message content to PartyManager.SetParty when it contains "p:".
 * Decline rewrites the cell's type to BATTLE_INVITE_MESSAGE and refreshes, collapsing the entry.
 * The popup behaves as it does in the compact controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteBattleXMessageController : BaseMessageController
{
    public override int MessageType
    {
        get
        {
            return (int)MessageCategory.BATTLE_INVITEX_MESSAGE;
        }
    }

    public override float GetInboxCellSize()
    {
        // Taller than the compact cell's 160 so that both visible buttons fit.
        return 244.0f;
    }

    public override void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        string fromString = msg.fromName;
        string headline = " Battle Invite from " + fromString + cellView.messageTime;
        string message = " Join my team for a battle.";

        string server = "Battle in the Woods!";

        cellView.messageTypeIcon.gameObject.SetActive(true);
        cellView.messageTypeIcon.sprite = MessageIcon;

        cellView.subjectText.text = headline;
        cellView.descriptionText.text = message;

        // The main button is hidden, so OnInboxCellViewMainButton is left empty.
        cellView.mainButton.gameObject.SetActive(false);
        cellView.leftButton.gameObject.SetActive(true);
        cellView.rightButton.gameObject.SetActive(true);

        cellView.leftButton.GetComponentInChildren<Text>().text = "Battle";
        cellView.rightButton.GetComponentInChildren<Text>().text = "Decline";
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
       
    }

    public override void OnInboxCellViewLeftButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        // Same check as the popup's Accept, but the inbox entry stays in place afterwards.
        if (msg.content.Contains("p:"))
        {
            PartyManager.SetParty(msg.content);
        }
    }

    public override void OnInboxCellViewRightButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        // Decline only changes the displayed type; nothing is sent and the message is not removed
        // here.
        cellView.data.type = (int)MessageCategory.BATTLE_INVITE_MESSAGE;
        cellView.parentView.Refresh();
    }

    public override void OnNotificationLeftButton(Message msg, SocialPopupNotification notification)
    {
        // The popup is dismissed before the party is set, as in the compact controller.
        notification.Dismiss();

        if (msg.content.Contains("p:"))
        {
            PartyManager.SetParty(msg.content);
        }
    }

    public override void OnNotificationRightButton(Message msg, SocialPopupNotification notification)
    {
        notification.Dismiss();
    }
}
