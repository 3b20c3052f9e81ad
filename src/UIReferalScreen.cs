using UnityEngine;
using UnityEngine.UI;

public class UIReferalScreen : MonoBehaviour
{
	[SerializeField]
	private Text usernameField;

	public void AddReferal()
	{
		// The load screen stays up until the response arrives.
		GameUI.LoadScreen.Instance.On("If this is your first time. Please be patient. ");
		Mixpanel.SendEvent("ReferralStarted");

		string jsonReferal = Newtonsoft.Json.JsonConvert.SerializeObject(new ReferralRequest(this.usernameField.text));
		EraDB.GameDatabase.Post("https://api.game.example/refer", jsonReferal, (HTTP.Request resp) =>
		{
			if (resp.exception == null)
			{
				// A non-OK reply is read as an ErrorResponse JSON body, or shows its status text when it has none.
				if (resp.response.message == "OK")
				{
					PlayerPrefs.SetInt("ReferralSet", 1);
					GameUI.LoadScreen.Instance.Off();
				}
				else
				{
					ErrorResponse errorResp = ErrorResponse.Of(resp.response);

					string notifyMessage = "referral add failed! " + errorResp.errorMessage;

					UINotification.Add(notifyMessage, Color.red);

					GameUI.LoadScreen.Instance.Off();
				}
			}
			else
			{
				GameUI.LoadScreen.Instance.Off();

				string notifyMessage = "referral adding fail." + resp.exception.Message;

				UINotification.Add(notifyMessage, Color.red);
			}
		}, false, false);

		// The dialog closes right after the request is sent, without waiting for the reply.
		CloseReferalDialog();

	}

	public void OpenReferalDialog()
	{
		gameObject.SetActive(true);
	}

	public void CloseReferalDialog()
	{
		gameObject.SetActive(false);
	}
}
