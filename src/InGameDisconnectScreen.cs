/*
 * Shows or hides this overlay with a status message. animatedLoader is kept here but not toggled.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameDisconnectScreen : MonoBehaviour {

	public Text loadingInfo;
	public GameObject animatedLoader;

	public void On(string loadingText = "Loading...") {
		loadingInfo.text = loadingText;
		gameObject.SetActive (true);
	}

	public void Off() {
		gameObject.SetActive (false);
	}

}
