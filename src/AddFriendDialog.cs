/*
 * Looks up a user by the name typed into the input field through the game service's user search
 * and adds that user as a friend when the first result's name matches it. OnAddFriendButton starts
 * the lookup, calls ReloadFriends and hides the dialog right away, while the result is handled
 * later in the callback. SetName can fill the field beforehand, and OnCancelButton only hides the
 * dialog.
 */
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;

public class AddFriendDialog : MonoBehaviour 
{
	static EraDB GameDatabase { get { return EraDB.GameDatabase; } }
	[SerializeField]
	private InputField _nameInputfield;

	private void Start()
	{}

	private void Update()
	{}

	public void OnAddFriendButton()
	{
		int userId = 0;
		// The name is escaped so that spaces or symbols in it stay inside the q parameter and do
		// not break the query string.
		string url = "https://api.game-service.example/users/?q=" + System.Uri.EscapeDataString(_nameInputfield.text);
		GameDatabase.Get(url, (resp) => {
			if(resp.exception == null)
			{
				if (resp.response.message == "OK")
				{
					Debug.Log("Found user! " + resp.response.Text);

					User [] users = JsonConvert.DeserializeObject <User[]> (resp.response.Text);

					// Only the first result is used. It is accepted when its name equals the input,
					// ignoring case as the search does.
					if(users.Length > 0 && string.Equals(users[0].name, _nameInputfield.text, System.StringComparison.OrdinalIgnoreCase))
					{
						userId = users[0].id;
						GameDatabase.AddFriend(userId, "friend");
					}
					else
					{
						string displayMessage = "User not found. Please try again.";
						Debug.Log("Failed find user! " + resp.response.Text);

						UINotification.Add(displayMessage, Color.red);
					}
				}
				else
				{
					// A non-OK reply body is read as an error response, and its message is logged
					// only when it is not empty.
					ErrorResponse err = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);

					if(!string.IsNullOrEmpty(err.errorMessage))
					{
						string displayMessage = "Couldnt find user! " + err.errorMessage;
						Debug.Log(displayMessage);
					}
				}
			}
			else
			{
				Debug.Log("Couldnt find user! " + resp.exception.Message);
				if(!string.IsNullOrEmpty(resp.exception.Message))
				{
					string displayMessage = "Couldnt find user! " + resp.exception.Message;
					Debug.Log(displayMessage);
				}
			}
		});

		GameDatabase.ReloadFriends();

			gameObject.SetActive(false);
	}

	public void OnCancelButton()
	{
		gameObject.SetActive(false);
	}


	public void SetName(string name)
	{
		_nameInputfield.text = name;
	}
}
