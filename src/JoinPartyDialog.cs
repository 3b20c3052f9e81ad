using UnityEngine;
using UnityEngine.UI;

public class JoinPartyDialog : MonoBehaviour {

    [SerializeField]
    private InputField _nameInputfield;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Hides itself right after asking to find the party by the typed name.
    /// </summary>
    public void OnJoinPartyButton()
    {
        PartyManager.Instance.FindParty(_nameInputfield.text);
        gameObject.SetActive(false);
    }

    public void OnCancelButton()
    {
        gameObject.SetActive(false);
    }
}
