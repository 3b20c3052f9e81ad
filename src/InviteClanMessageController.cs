/*
 * Handles the compact inbox entry and popup for a clan invite whose content is a comma-separated
 * string. The inbox cell shows the second field as the clan name. Its main button rewrites the
 * cell's type to CLAN_INVITEX_MESSAGE and refreshes the view. In the popup, View Clan closes the
 * notification and calls ClanManager.FindClan with the first field and the inbox section found at
 * Awake. Dismiss just closes the notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteClanMessageController : BaseMessageController
{
    private SocialInboxSection _inboxSection;

    public override int MessageType
    {
        get
        {
            return (int)MessageCategory.CLAN_INVITE_MESSAGE;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The popup callback receives no inbox section, so the first control object carrying one
        // is kept here for it.
        foreach (var g in ctrlGameObjects)
        {
            _inboxSection = g.GetComponent<SocialInboxSection>();
            if (_inboxSection != null)
                break;
        }
    }

    public override float GetInboxCellSize()
    {
        return 160.0f;
    }

    public override void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        string fromString = msg.fromName;
        string headline = " Clan Invite from " + fromString + cellView.messageTime;
        string message = " Join the clan ";

        // The content needs at least one comma. With "a,b" the clan is "b"; with no comma, Split
        // returns one element and index 1 throws IndexOutOfRangeException.
        string clanString = msg.content.Split(',')[1];
      
        cellView.messageTypeIcon.gameObject.SetActive(true);
        cellView.messageTypeIcon.sprite = MessageIcon;

        cellView.subjectText.text = headline;
        // The clan name is shown wrapped in double quotes after the fixed text.
        cellView.descriptionText.text = message + "\"" + clanString + "\"";

        cellView.mainButton.gameObject.SetActive(true);
        cellView.leftButton.gameObject.SetActive(false);
        cellView.rightButton.gameObject.SetActive(false);

    }

    public override void SetMessageNotification(Message msg, SocialPopupNotification notification)
    {
        string subject = msg.fromName + " wants you to join a clan!";

        notification.messageTypeIcon.gameObject.SetActive(true);
        notification.messageTypeIcon.sprite = MessageIcon;

        notification.subjectText.text = subject;

        notification.leftButton.gameObject.SetActive(true);
        notification.leftButton.GetComponentInChildren<Text>().text = "View Clan";

        notification.rightButton.gameObject.SetActive(true);
        notification.rightButton.GetComponentInChildren<Text>().text = "Dismiss";
    }

    public override void OnInboxCellViewMainButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        cellView.data.type = (int)MessageCategory.CLAN_INVITEX_MESSAGE;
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

        string clan = msg.content.Split(',')[1];
        // Field 0 is the one passed to FindClan; with "a,b" that is "a".
        string name = msg.content.Split(',')[0];

        var found = ClanManager.Instance.FindClan(name, _inboxSection);
    }

    public override void OnNotificationRightButton(Message msg, SocialPopupNotification notification)
    {
        notification.Dismiss();
    }
}
