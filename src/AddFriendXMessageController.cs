/*
 * Handles the expanded inbox entry and popup for a friend-add message, the counterpart of the
 * ADDFRIEND_MESSAGE controller. The taller cell hides the main button and shows Add Back and
 * Block. Add Back opens the add-friend dialog with the sender's name. Block rewrites the cell's
 * type to ADDFRIEND_MESSAGE and refreshes, collapsing the entry back to the compact layout. The
 * popup matches the compact controller, except that Add Back leaves the notification open.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddFriendXMessageController : BaseMessageController
{
    private AddFriendDialog _addFriendDialog;

    public override int MessageType
    {
        get
        {
            return (int)MessageCategory.ADDFRIENDX_MESSAGE;
        }
    }

    public override float GetInboxCellSize()
    {
        // Taller than the compact cell's 160 so that both visible buttons fit.
        return 244.0f;
    }

    protected override void Awake()
    {
        base.Awake();

        // Same lookup as the compact controller: the first control object with an AddFriendDialog
        // wins. Both Add Back handlers depend on it being found.
        foreach (var g in ctrlGameObjects)
        {
            _addFriendDialog = g.GetComponent<AddFriendDialog>();
            if (_addFriendDialog != null)
                break;
        }
    }

    public override void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        string headline = " Friend Add from " + cellView.data.fromName + " " + cellView.messageTime;
        string message = " Only add them back if you know this person.";

        cellView.messageTypeIcon.gameObject.SetActive(true);
        cellView.messageTypeIcon.sprite = MessageIcon;

        cellView.subjectText.text = headline;
        cellView.descriptionText.text = message;

        cellView.mainButton.gameObject.SetActive(false);
        cellView.leftButton.gameObject.SetActive(true);
        cellView.rightButton.gameObject.SetActive(true);

        cellView.leftButton.GetComponentInChildren<Text>().text = "Add Back";
        cellView.rightButton.GetComponentInChildren<Text>().text = "Block";
    }

    public override void SetMessageNotification(Message msg, SocialPopupNotification notification)
    {
        string subject = msg.fromName + " added you as a friend!";

        notification.messageTypeIcon.gameObject.SetActive(true);
        notification.messageTypeIcon.sprite = MessageIcon;

        notification.subjectText.text = subject;

        notification.leftButton.gameObject.SetActive(true);
        notification.leftButton.GetComponentInChildren<Text>().text = "Add Back";

        notification.rightButton.gameObject.SetActive(true);
        notification.rightButton.GetComponentInChildren<Text>().text = "Dismiss";
    }

    public override void OnInboxCellViewMainButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        
    }

    public override void OnInboxCellViewLeftButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        _addFriendDialog.SetName(msg.fromName);
        _addFriendDialog.gameObject.SetActive(true);
    }

    public override void OnInboxCellViewRightButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        // Block only changes the displayed type and sends no request here, so the entry returns to
        // its compact form.
        cellView.data.type = (int)MessageCategory.ADDFRIEND_MESSAGE;
        cellView.parentView.Refresh();
    }

    public override void OnNotificationLeftButton(Message msg, SocialPopupNotification notification)
    {
        // Unlike the compact controller, the notification is not dismissed before the dialog
        // opens.
        _addFriendDialog.SetName(msg.fromName);
        _addFriendDialog.gameObject.SetActive(true);
    }

    public override void OnNotificationRightButton(Message msg, SocialPopupNotification notification)
    {
        notification.Dismiss();
    }
}
