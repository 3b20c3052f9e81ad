/*
 * A small popup for one friend that offers party and clan invites. ShowAt places it at the given
 * height and shows it, and the next key or click that does not select one of its children hides it
 * again. Start hides it on its first frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SocialFriendMessagePopup : MonoBehaviour {

	[SerializeField]
	private Text _nameText;
	
	private User _friend;
	public SocialFriendsSection parent;
	
	void Start() {
		gameObject.SetActive(false);
	}
	
    /// <summary>
    /// Input.anyKeyDown also fires for mouse buttons. The selection check runs in a coroutine from
    /// ExtensionMethods.DoAfterThisFrame, not at once. If the selection lies inside the popup, the
    /// popup root is reselected; otherwise the popup hides.
    /// </summary>
    void LateUpdate()
    {
        if (Input.anyKeyDown)
        {
            StartCoroutine(ExtensionMethods.DoAfterThisFrame(() =>
            {
                if (EventSystem.current.currentSelectedGameObject
                    != null && EventSystem.current.currentSelectedGameObject.transform.IsChildOf(transform))
                    EventSystem.current.SetSelectedGameObject(gameObject);
                else
                    Hide();
            }));
        }
    }
	
	/// <summary>
	/// The invite buttons read _friend.name, so ShowAt must run before either button is used. Only
	/// y is taken from pos.
	/// </summary>
	public void ShowAt(User friend, Vector2 pos) {
		_friend = friend;
		_nameText.text = friend.name;
		
		transform.position = new Vector3(transform.position.x, pos.y, transform.position.z);
		gameObject.SetActive(true);
        transform.localScale = Vector3.one;
	}
	
	public void Hide() {
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Fills the dialog's name field before activating it.
	/// </summary>
	public void OnPartyInviteBtn() {
		parent.invitePartyDialog.SetInputField(_friend.name);
		parent.invitePartyDialog.gameObject.SetActive(true);
	}
 
	public void OnClanInviteBtn() {
		ClanManager.Instance.ShowClanInviteScreen(_friend.name);
	}
}
