/*
 * Popup shown for a clan member. It offers add-friend and, for a clan owner, a kick button that
 * makes the panel taller. It measures its height on first enable, hides itself on its first Start,
 * and closes when a key or click lands outside it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClanMemberPopup : MonoBehaviour
{
	[SerializeField]
	private Text _nameText;

	[SerializeField]
	private AddFriendDialog _addFriendDialog;

	[SerializeField]
	private Button _kickButton;

	private float _normalH;
	private float _shortH;
    
	private ClanMemberRankItem _member;

	private bool _isInit;
	public bool _isClanOwner;

	public ClanMemberRankItem member
	{
		get
		{
			return _member;
		}
		set
		{
			_member = value;
			_nameText.text = _member.name;
		}
	}

	public bool isClanOwner
	{
		get
		{
			return _isClanOwner;
		}
		set
		{
			_isClanOwner = value;

			if(_isClanOwner)
			{
				this.rectTransform().SetHeight(_normalH);
			}
			else
			{
				this.rectTransform().SetHeight(_shortH);
			}

			_kickButton.gameObject.SetActive(_isClanOwner);
		}
	}

	void OnEnable()
	{
		if(!_isInit)
		{
			// Heights are captured only once. With a 200-unit panel, the short height is 160;
			// before the first enable, both are still zero.
			_normalH = this.rectTransform().GetHeight();
			_shortH = _normalH - 40f;
			_isInit = true;
		}
	}

	// Use this for initialization
	void Start()
	{
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update()
	{
       
	}

	void LateUpdate()
	{
		if (Input.anyKeyDown)
		{
			StartCoroutine(ExtensionMethods.DoAfterThisFrame(() =>
			{
				// The check is deferred through DoAfterThisFrame. A selection inside the popup is
				// moved back onto the popup itself, and any other selection hides it.
				if (EventSystem.current.currentSelectedGameObject != null &&
				    EventSystem.current.currentSelectedGameObject.transform.IsChildOf(this.transform))
				{
					EventSystem.current.SetSelectedGameObject(this.gameObject);
				}
				else
				{
					Hide();
				}
			}));
		}
	}

	public void Hide()
	{
		// Scale is zeroed as well as the object being deactivated.
		transform.localScale = Vector3.zero;
		gameObject.SetActive(false);
	}

	public void OnAddFriendButton()
	{
		_addFriendDialog.SetName(_member.name);
		_addFriendDialog.gameObject.SetActive(true);
		Hide();
	}

	public void OnKick()
	{
		Hide();
	}
}
