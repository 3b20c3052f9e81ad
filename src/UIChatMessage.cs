using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The view for one chat message, filled in by UIChannel.GetMessage.
/// </summary>
public class UIChatMessage : MonoBehaviour {
    public Text senderText;
    public Text messageText;
    public bool isMine;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
