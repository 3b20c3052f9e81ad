using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text slots for the two team players and a message line.
/// </summary>
public class UIGameMessage : MonoBehaviour {
    public Text bluePlayerText;
    public Text redPlayerText;
    public Text playerMsgText;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
