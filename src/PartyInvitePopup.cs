using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Asks whether to join the party of the last inviter.
/// </summary>
public class PartyInvitePopup : MonoBehaviour {

    [SerializeField]
    private Text _joinText;
    [SerializeField]
    private Button _buttonYes;
    [SerializeField]
    private Button _buttonNo;

    public static string inviteUsername;
    public static string partyId;
    private string _joinTemplate;
    // Use this for initialization
    void Start () {
		
	}

    void OnEnable()
    {
        // The text with its placeholder is kept from the first enable, so each enable names the last inviter.
        if (_joinTemplate == null) _joinTemplate = _joinText.text;
        _joinText.text = _joinTemplate.Replace("{name}", PartyManager.Instance.lastInviteName);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void OnPartyJoin()
    {
        // Joins the party stored from the last invite, not the static partyId.
        PartyManager.SetParty(PartyManager.Instance.lastInviteParty);
        gameObject.SetActive(false);
    }

    public void OnPartyCancel()
    {
        gameObject.SetActive(false);
    }
}
