/*
 * Presents a clan invitation as a two-button inbox row and as a popup notification, reading the
 * clan id and clan name from the message content in the form "id,name". The inbox row's right
 * button turns the row back into an INVITE_CLAN entry and refreshes the list. The popup's left
 * button dismisses the popup and moves the shared inbox section into the other-clan description
 * view. That section is found once in Awake and kept in a field, so the popup path depends on
 * Awake having located it.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using System;

public class InviteClanXMessageController : BaseMessageController
{
    private SocialInboxSection _inboxSection;

    public override int MessageType
    {
        get { return (int)MessageCategory.CLAN_INVITEX_MESSAGE; }
    }

    protected override void Awake()
    {
        base.Awake();
        // Takes the SocialInboxSection from the first entry in ctrlGameObjects that has one; if no
        // entry has one, the field stays null and OnNotificationLeftButton has no section to
        // navigate.
        foreach (GameObject obj in ctrlGameObjects)
        {
            _inboxSection = obj.GetComponent<SocialInboxSection>();

            if (_inboxSection != null) break;
        }
    }

    public override float GetInboxCellSize()
    {
        // 244 is the taller size used by the two-button row variants, against 160 for the compact
        // rows.
        return 244f;
    }

    public override void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        string subjectTxt = " Clan Invite from " + msg.fromName + cellView.messageTime;
        string descTxt = " Join the clan ";
        // Content "12,Wolves" gives the clan name "Wolves"; content with no comma makes index 1
        // out of range and throws.
        string clanName = msg.content.Split(',')[1];

        cellView.messageTypeIcon.gameObject.SetActive(true);
        cellView.messageTypeIcon.sprite = MessageIcon;
        cellView.subjectText.text = subjectTxt;
        cellView.descriptionText.text = descTxt + "\"" + clanName + "\"";
        cellView.mainButton.gameObject.SetActive(false);
        cellView.leftButton.gameObject.SetActive(true);
        cellView.rightButton.gameObject.SetActive(true);
        cellView.leftButton.GetComponentInChildren<Text>().text = "View Clan";
        cellView.rightButton.GetComponentInChildren<Text>().text = "Dismiss";
    }

    public override void SetMessageNotification(Message msg, SocialPopupNotification notification)
    {
        string subjectTxt = msg.fromName + " wants you to join a clan!";
        notification.messageTypeIcon.gameObject.SetActive(true);
        notification.messageTypeIcon.sprite = MessageIcon;
        notification.subjectText.text = subjectTxt;
        notification.leftButton.gameObject.SetActive(true);
        notification.leftButton.GetComponentInChildren<Text>().text = "View Clan";
        notification.rightButton.gameObject.SetActive(true);
        notification.rightButton.GetComponentInChildren<Text>().text = "Dismiss";
    }

    public override void OnInboxCellViewMainButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {

    }

    public override void OnInboxCellViewLeftButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        string clanName = msg.content.Split(',')[1];
        string clanId = msg.content.Split(',')[0];
        Clan clan = ClanManager.Instance.FindClan(clanId, cellView.parentView);
    }

    public override void OnInboxCellViewRightButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection)
    {
        // Switching the stored row type and refreshing makes the list redraw this row through
        // whichever controller handles INVITE_CLAN.
        cellView.data.type = (int)MType.INVITE_CLAN;
        cellView.parentView.Refresh();
    }

    public override void OnNotificationLeftButton(Message msg, SocialPopupNotification notification)
    {
        notification.Dismiss();

        string clanName = msg.content.Split(',')[1];
        string clanId = msg.content.Split(',')[0];
        Clan clan = ClanManager.Instance.FindClan(clanId, _inboxSection);

        // Switches the shared social panel to the clan section and its description view to another
        // clan's details, then fills it with the clan found from the content's id, for example
        // "12" from "12,Wolves".
        _inboxSection.parentPanel.activeSocial = SocialSectionType.CLAN_SECTION;
        _inboxSection.clanSection.sectionType = ClanSectionType.DESCRIPTION;
        _inboxSection.clanSection.clanDescription.descType = ClanDescriptionType.OTHER_CLAN;
        _inboxSection.clanSection.clanDescription.SetData(clan);
    }

    public override void OnNotificationRightButton(Message msg, SocialPopupNotification notification)
    {
        notification.Dismiss();
    }
}
