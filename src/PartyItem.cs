/*
 * Manages one party slot, which shows either a member icon or an add-member control depending on
 * isInParty. Awake subscribes to PartyManager's member-removed and party-deleted events and starts
 * the slot empty, and OnDestroy unsubscribes. SetMemberInParty fills the icon from a PartyPlayer
 * and flags the leader by comparing with the current party owner. OnClick opens the details popup
 * in a mode that depends on who owns the party, whose slot this is, and friendship. For an empty
 * slot, it opens the invite dialog instead.
 */
using UnityEngine;
using HTTP;
using Newtonsoft.Json;

public class PartyItem : MonoBehaviour {
    static EraDB GameDatabase { get { return EraDB.GameDatabase; } }

    [SerializeField]
    private MemberIcon _memberIcon;
    [SerializeField]
    private GameObject _addMemberGO;
    public PartyMemberDetails detailsPopup;
    public PartyView parentView;
    /// <summary>
    /// Because this field is public, writing it directly skips the property's visibility and reset
    /// logic.
    /// </summary>
    public bool _isInParty = false;

    private PartyPlayer _memberData;

    public bool isInParty {
        get {
            return _isInParty;
        }
        set
        {
            // During battle, the visibility of the icon and the add-member control is left as it
            // is, but the flag and the reset still apply.
            if (!EraDB.inBattle)
            {
                if(_memberIcon != null)
                    _memberIcon.gameObject.SetActive(value);
                if(_addMemberGO != null)
                    _addMemberGO.SetActive(!value);
            }
            if (!value)
            {
                // Clearing the slot resets the icon to id 0, an empty name, class 0 and level 1.
                ResetMemberData();
            }
            _isInParty = value;
        }
    }

    /// <summary>
    /// This is the character id given to the icon.
    /// </summary>
    public int charId { get { return _memberIcon.charId; } }

    void Awake()
    {
        // These are static events, so OnDestroy must remove the handlers to stop calls into a
        // destroyed item.
        PartyManager.OnRemoveMember += OnRemoveMember;
        PartyManager.OnPartyDeleted += OnPartyDeleted;
        ResetMemberData();
        isInParty = false;
    }

    void OnPartyDeleted()
    {
        // Writes the field rather than the property, so the icon data is blanked but both objects
        // keep their current visibility.
        _isInParty = false;
        _memberIcon.SetData(0, string.Empty, 0, 1, false);
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnDestroy()
    {
        PartyManager.OnRemoveMember -= OnRemoveMember;
        PartyManager.OnPartyDeleted -= OnPartyDeleted;

    }

    public void ResetMemberData()
    {
        _memberIcon.SetData(0, string.Empty, 0, 1, false);
    }

    void SetCurrentChar(bool isLeader)
    {
        _memberIcon.SetData(HeroData.Instance.charId, HeroData.Instance.charName, HeroData.Instance.classId, HeroData.Instance.level, isLeader);
    }

    public void SetMemberInParty(PartyPlayer member)
    {
        // The leader flag is set only when this member's user id equals the current party's owner
        // id.
        _memberIcon.SetData(member.character.id, member.name, member.character.type, member.character.level, member.id == PartyManager.currentParty.ownerId);
        _memberData = member;
        isInParty = true;
    }

    void OnRemoveMember(PartyPlayer member)
    {
        // Compares user ids, so only the slot that holds the removed member clears itself.
        if (_memberData != null && _memberData.id == member.id)
        {
            isInParty = false;
        }
    }

    
    public void OnClick()
    {
        // Clicks do nothing while there is no current party.
        if (PartyManager.currentParty == null)
            return;
        if (isInParty)
        {
            if (PartyManager.currentParty.ownerId == GameDatabase.CurrentUserID)
            {
                //Czy u ciebie
                if (_memberData.id == GameDatabase.CurrentUserID)
                {
                    // Each popup path first moves the popup to this item's height and keeps the
                    // popup's own x and z.
                    detailsPopup.transform.position = new Vector3(detailsPopup.transform.position.x, transform.position.y, detailsPopup.transform.position.z);
                    detailsPopup.ShowWithData(_memberData, PartyMemberDetailsMode.CLOSE_PARTY);
                }
                else
                {
                    detailsPopup.transform.position = new Vector3(detailsPopup.transform.position.x, transform.position.y, detailsPopup.transform.position.z);
                    detailsPopup.ShowWithData(_memberData, PartyMemberDetailsMode.KICK);
                }
            }
            else
            {
                detailsPopup.transform.position = new Vector3(detailsPopup.transform.position.x, transform.position.y, detailsPopup.transform.position.z);
                // Friends get NONE. For a non-friend, the local user's own slot gets LEAVE and any
                // other slot gets ADD_FRIEND.
                if (IsFriend(_memberData))
                {
                    detailsPopup.ShowWithData(_memberData, PartyMemberDetailsMode.NONE);
                }
                else
                {
                    if(_memberData.id == GameDatabase.CurrentUserID)
                        detailsPopup.ShowWithData(_memberData, PartyMemberDetailsMode.LEAVE);
                    else
                        detailsPopup.ShowWithData(_memberData, PartyMemberDetailsMode.ADD_FRIEND);
                }
            }
        }
        else
        {
            // An empty slot opens the parent view's invite dialog.
            parentView.inviteDialog.gameObject.SetActive(true);
        }
    }

    
    public bool IsFriend(PartyPlayer memberData){
        // Friendship is looked up by name, not by id.
        return EraDB.isFriend(memberData.name);
    }
}
