/*
 * A one-time tutorial prompt. Its shown state is stored through PlayerPrefsX under
 * "shownTutorial", so once it has been hidden or accepted, Show never opens it again.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattleTutorialDialog : MonoBehaviour {
	#region FIELDS
	public string videoLink = string.Empty;
	#endregion

	#region METHODS
	public void Show() {
		if (!PlayerPrefsX.GetBool("shownTutorial", false))
			gameObject.SetActive(true);
	}

	public void Hide() {
		PlayerPrefsX.SetBool("shownTutorial", true);
		gameObject.SetActive(false);
	}

	public void OnYes() {
		gameObject.SetActive(false);
		PlayerPrefsX.SetBool("shownTutorial", true);
		//Open Tutorial Link
		if (Application.isMobilePlatform)
			Application.OpenURL("https://youtube.com/watch?v=" + GameDatabase.GetGameData("TUTORIAL_YOUTUBE_ID"));
	}
	#endregion
}
