/*
 * Sends the typed username to the server through EraDB's Post and shows a load screen while
 * waiting. On an OK reply it saves the name as playerAlias, updates EraDB's auth name and closes
 * the dialog; an error reply or an exception raises a red notification instead. The load screen is
 * turned off in every branch of the callback.
 */
using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UIChangeUsername : MonoBehaviour 
{
	[SerializeField] private Text usernameField;
	[SerializeField] private Text nameFieldOnHome;


	public void ChangeUsername()
	{
		// An empty field sends no request and leaves the dialog open.
		if (usernameField.text == string.Empty)
			return;
		
		GameUI.LoadScreen.Instance.On ("If this is your first time. Please be patient. ");

		Debug.Log ("Registering username...");
		GameUI.LoadScreen.Instance.OnBar("Registering username...", 3, -1f);

		var x = JsonConvert.SerializeObject (new UserSaveNameRequest (usernameField.text));
		Debug.Log ("Req = " + x);

		// The request path ends with the current user's ID.
		string serverAddress = "https://api.arena-game.example/users/" + EraDB.GameDatabase.CurrentUserID;

		Debug.Log ("address = " + serverAddress);


		EraDB.GameDatabase.Post (serverAddress,	x, (hResp) => 
		{
			// A non-null exception means no usable reply came back, so the error text comes from
			// the exception.
			if (hResp.exception == null)
			{
				// Only an "OK" message counts as success; any other reply is read as an
				// ErrorResponse JSON body, or shows its status text when it has none.
				if (hResp.response.message == "OK")
				{
					// This message goes only to the log; success shows no notification.
					var popupMsg = "Save username successful..." + hResp.response.Text;

					PlayerPrefs.SetString ("playerAlias", usernameField.text);
					EraDB.GameDatabase.AuthUpdateName (usernameField.text);

					CloseChangeUsernameDialog ();
					Debug.Log (popupMsg);
				}
				else
				{
					ErrorResponse error = ErrorResponse.Of(hResp.response);

					var popupMsg = "Save username failed... " + error.errorMessage;
					UINotification.Add (popupMsg, Color.red);

					Debug.Log (popupMsg);

				}

				GameUI.LoadScreen.Instance.Off ();
			}
			else
			{
				var popupMsg = "Save username failed..." + hResp.exception.Message;

				UINotification.Add (popupMsg, Color.red);
				Debug.Log (popupMsg);

				GameUI.LoadScreen.Instance.Off ();
			}
		}, false);
	}


	public void OpenChangeUsernameDialog()
	{
		gameObject.SetActive (true);
	}

	public void CloseChangeUsernameDialog()
	{
		gameObject.SetActive (false);
	}
}
