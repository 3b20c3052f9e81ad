/*
 * Represents one lineup slot that switches between a member icon and an add-member control through
 * isInParty. It fills the icon either from a PartyPlayer or from only a name and class.
 */
using UnityEngine;
using HTTP;
using Newtonsoft.Json;

public class PartyLineupItem : MonoBehaviour {

    [SerializeField]
    private MemberIconLineup _memberIcon;
    [SerializeField]
    private GameObject _addMemberGO;
    private bool _isInParty = false;
    public int charId { get { return _memberIcon.charId; } }

    public bool isInParty { get { return _isInParty; } 
        set 
        {
            // Both references are used without null checks, so each must be assigned before
            // isInParty is set.
            _memberIcon.gameObject.SetActive(value);
            _addMemberGO.SetActive(!value);
            _isInParty = value;
        } 
    }

    void Awake()
    {

    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnDestroy()
    {

    }

    public void ResetMemberData()
    {
        _memberIcon.SetData(0, string.Empty, 0, 1);
    }

    public void SetMemberData(PartyPlayer member)
    {
        // Passes the player's user id, member.id, as the icon's character id, so charId on this
        // item returns that user id.
        _memberIcon.SetData(member.id, member.name, member.character.type, member.character.level);
    }

    public void SetMemberData(string name, int charType)
    {
        // No id or level is given; the icon shows "Level 1".
        _memberIcon.SetData(0, name, charType, 1);
    }
}
