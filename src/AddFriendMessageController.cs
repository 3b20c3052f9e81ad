/*
 * Handles the compact inbox entry and popup for a friend-add message. In the inbox the cell shows
 * only its main button. Pressing it rewrites the cell's message type to ADDFRIENDX_MESSAGE and
 * refreshes the parent view, so the entry is redrawn as the taller two-button variant. In the
 * popup, Add Back closes the notification and opens the add-friend dialog filled with the sender's
 * name, and Dismiss just closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddFriendMessageController : BaseMessageController
{
    private AddFriendDialog _addFriendDialog;

    public override int MessageType
    {
        get
        {
            return (int)MessageCategory.ADDFRIEND_MESSAGE;
        }
    }

    /// <summary>
    /// Height of the collapsed cell; the expanded variant uses 244.
    /// </summary>
    public override float GetInboxCellSize()
    {
        return 160.0f;
    }

    protected override void Awake()
    {
        base.Awake();

        // Keeps the first control object that carries an AddFriendDialog. If none does, the field
        // stays null, and the popup's Add Back needs one of them to have it.
        foreach (var g in ctrlGameObjects)
        {
            _addFriendDialog = g.GetComponent<AddFriendDialog>();
            if (_addFriendDialog != null)
                break;
        }
    }

    public override void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        // Here the sender comes from the cell's data, while the popup takes it from the message
        // itself.
        string headline = " Friend Add from " + cellView.data.fromName + " " + cellView.messageTime;
        string message = " Only add them back if you know this person.";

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
        cellView.data.type = (int)MessageCategory.ADDFRIENDX_MESSAGE;
        cellView.parentView.Refresh();
    }

    /// <summary>
    /// The left and right buttons are hidden in the compact layout, so these handlers do nothing.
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

        _addFriendDialog.SetName(msg.fromName);
        _addFriendDialog.gameObject.SetActive(true);
    }

    public override void OnNotificationRightButton(Message msg, SocialPopupNotification notification)
    {
        notification.Dismiss();
    }
}
