/*
 * Shows the sender of a chosen chat message in a small popup and hands that name to the add-friend
 * or party-invite dialog. The popup starts hidden and is moved only vertically to the clicked
 * line.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SocialChatMessagePopup : MonoBehaviour
{
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private AddFriendDialog _addFriendDialog;
    [SerializeField]
    private InvitePartyMember _invitePartyDialog;
    [SerializeField]
    private InviteClanMember _inviteClanDialog;

    private ChatMessage _msg;

    void Start()
    {
        gameObject.SetActive(false);
    }

    public void ShowAt(ChatMessage msg, Vector2 pos)
    {
        EventSystem.current.SetSelectedGameObject(this.gameObject);

        _msg = msg;
        _nameText.text = msg.sender;

        // Keeps the popup's own x and z and takes only y from pos.
        this.transform.position = new Vector3(transform.position.x, pos.y, transform.position.z);
        this.transform.localScale = Vector3.one;

        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        // Hide zeroes the scale and ShowAt restores it to one, so the two must stay paired.
        this.transform.localScale = Vector3.zero;
        this.gameObject.SetActive(false);
    }

    public void OnAddFriendBtn()
    {
        _addFriendDialog.SetName(_nameText.text);
        _addFriendDialog.gameObject.SetActive(true);

        Hide();
    }

    public void OnPartyInviteBtn()
    {
        _invitePartyDialog.gameObject.SetActive(true);
        _invitePartyDialog.SetInputField(_nameText.text);

        Hide();
    }

    public void OnClanInviteBtn()
    {
        _inviteClanDialog.gameObject.SetActive(true);
    }
}
