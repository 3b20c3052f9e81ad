/*
 * Runs a share panel that posts a promotional text and image to Facebook, Twitter, WhatsApp or any
 * Android share target, and logs each choice as a Mixpanel event. Start builds the share text and
 * reloads any Twitter credentials saved in PlayerPrefs. Twitter sign-in runs in steps:
 * ShareTwitter asks for a request token, its callback opens the authorization page,
 * SubmitTwitterConfimationText trades the typed code for an access token, and that token is saved
 * for later runs. The Twitter methods switch the main screen and the two Twitter screens as a set,
 * so one of them is visible at a time. Both Android paths write the image to one file and hand it
 * to an ACTION_SEND intent.
 */
using System;
using System.IO;

using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SocialSharePromotion : MonoBehaviour 
{
	/// <summary>
	/// Passed to each Twitter.API call below, together with the consumer secret.
	/// </summary>
	private const string TWITTER_CONSUMER_KEY = "YOUR_TWITTER_CONSUMER_KEY";
	private const string TWITTER_CONSUMER_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";
	
	/// <summary>
	/// PlayerPrefs keys that OnTwitterAccessTokenCallback writes and LoadTwitterUserInfo reads back
	/// on the next Start.
	/// </summary>
	private const string PLAYER_PREFS_TWITTER_USER_ID = "TwitterUserID";
	private const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME = "TwitterUserScreenName";
	private const string PLAYER_PREFS_TWITTER_USER_TOKEN = "TwitterUserToken";
	private const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "TwitterUserTokenSecret";


	/// <summary>
	/// Sent with tweets and encoded to PNG for both Android intents.
	/// </summary>
	[SerializeField] private Texture2D shareImage;
	[SerializeField] private GameObject mainShareScreen;
	[SerializeField] private GameObject twitterConfimationDialogScreen;
	[SerializeField] private GameObject twitterTweetScreen;

	/// <summary>
	/// Holds the code the user types after authorizing, which is sent as the verifier in
	/// SubmitTwitterConfimationText.
	/// </summary>
	[SerializeField] private Text twitterConfimationText;
	[SerializeField] private Text twitterLoadingText;


	/// <summary>
	/// Set only by a successful request-token callback, so SubmitTwitterConfimationText has a token
	/// to send only after that callback.
	/// </summary>
	private Twitter.RequestTokenResponse m_RequestTokenResponse;
	/// <summary>
	/// Not null after Start; an empty ScreenName is read as no signed-in Twitter user.
	/// </summary>
	private Twitter.AccessTokenResponse m_AccessTokenResponse;


	private string shareTitle;
	private string shareText;

	// Start() is called before the first frame update
	private void Start()
	{
		// Must run before any Twitter button is used, since ShareTwitter and TweetMessage read
		// m_AccessTokenResponse.
		LoadTwitterUserInfo();
		SetupTexts();

		// Sent once, when the component first starts, not on every OpenSocialSharingDialog.
		Mixpanel.SendEvent("ShareOpened");
	}

	public void OpenSocialSharingDialog()
	{
		gameObject.SetActive (true);
	}

	public void CloseSocialSharingDialog()
	{
		gameObject.SetActive (false);
		// Clears any status left by an earlier tweet.
		twitterLoadingText.text = string.Empty;
	}

	private void SetupTexts()
	{
		shareTitle = "Get Wrecked";
		// The user name is read once here, so the text keeps the name that was current at Start.
		shareText = "Join me on Get Wrecked, a new mobile game. Get it at http://arena-game.example & add " + EraDB.GameDatabase.CurrentUserName + " as a referral";
	}


	//---------------------------------------
	//		Facebook Sharing Functions		|
	//---------------------------------------
	public void ShareFacebook()
	{
		// If the SDK is not initialized, this call only starts initialization with no callback and
		// posts nothing; a later call after initialization posts.
		if (FB.IsInitialized) 
		{
			PostOnFacebook();
		}
		else 
		{
			// Initialize the Facebook SDK
			FB.Init(null);
		}
	}


	private void PostOnFacebook()
	{
		Mixpanel.SendEvent("FbShare");

		// The outcome is reported to ShareCallback.
		FB.FeedShare (string.Empty, new Uri("http://arena-game.example/"), shareTitle, "Join my party on Get Wrecked", shareText, new Uri("https://cdn.arena-game.example/images/promo_big.jpg"), string.Empty, ShareCallback);
	}

	void AuthCallbackLogin (ILoginResult result) 
	{
		if (FB.IsLoggedIn) 
		{
			var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;

			foreach (string perm in aToken.Permissions) 
			{
			}
		} 
		else 
		{
		}
	}

	void ShareCallback (IShareResult result) 
	{
		if (result.Cancelled || !String.IsNullOrEmpty(result.Error)) 
		{
		} 
		else if (!String.IsNullOrEmpty(result.PostId)) 
		{
		} 
		else 
		{
		}
	}


	//---------------------------------------
	//		Twitter Sharing Functions		|
	//---------------------------------------
	public void ShareTwitter()
	{
		Mixpanel.SendEvent("ShareTwitter");

		// An empty screen name starts sign-in and shows the code dialog; otherwise the tweet
		// screen opens at once.
		if (string.IsNullOrEmpty(m_AccessTokenResponse.ScreenName))
		{
			// The request runs as a coroutine, so the dialog below appears before the token
			// arrives.
			StartCoroutine(Twitter.API.GetRequestToken(TWITTER_CONSUMER_KEY, TWITTER_CONSUMER_SECRET, OnTwitterRequestTokenCallback));

			mainShareScreen.SetActive (false);
			twitterConfimationDialogScreen.SetActive (true);
			twitterTweetScreen.SetActive (false);
		}
		else 
		{
			mainShareScreen.SetActive (false);
			twitterConfimationDialogScreen.SetActive (false);
			twitterTweetScreen.SetActive (true);
		}
	}


	public void TweetMessage ()
	{
		Mixpanel.SendEvent("TweetMessage");

		StartCoroutine(Twitter.API.PostTweet(shareText, shareImage, TWITTER_CONSUMER_KEY, TWITTER_CONSUMER_SECRET, m_AccessTokenResponse, OnPostTweet));
		// Shown as soon as the coroutine starts; OnPostTweet replaces it when the coroutine
		// reports back.
		twitterLoadingText.text = "Tweeting...";
	}

	public void SubmitTwitterConfimationText()
	{
		// The main screen comes back right away, while the access-token request is still running.
		StartCoroutine(Twitter.API.GetAccessToken(TWITTER_CONSUMER_KEY, TWITTER_CONSUMER_SECRET, m_RequestTokenResponse.Token, twitterConfimationText.text, OnTwitterAccessTokenCallback));
		CloseTwitterScreen ();
	}

	public void CloseTwitterScreen()
	{
		mainShareScreen.SetActive (true);
		twitterConfimationDialogScreen.SetActive (false);
		twitterTweetScreen.SetActive (false);

		twitterLoadingText.text = string.Empty;
	}

	private void LoadTwitterUserInfo()
	{
		// PlayerPrefs.GetString returns an empty string for a missing key, so on a first run every
		// field is empty and ShareTwitter takes the sign-in path.
		m_AccessTokenResponse = new Twitter.AccessTokenResponse();

		m_AccessTokenResponse.UserId = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_ID);
		m_AccessTokenResponse.ScreenName = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
		m_AccessTokenResponse.Token = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN);
		m_AccessTokenResponse.TokenSecret = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);


		// Only decides whether to log; the loaded fields are kept even when some are empty.
		if (!string.IsNullOrEmpty(m_AccessTokenResponse.Token) && !string.IsNullOrEmpty(m_AccessTokenResponse.ScreenName)
			&& !string.IsNullOrEmpty(m_AccessTokenResponse.Token) && !string.IsNullOrEmpty(m_AccessTokenResponse.TokenSecret))
		{
			string log = "LoadTwitterUserInfo - succeeded";
			log += "\n    UserId : " + m_AccessTokenResponse.UserId;
			log += "\n    ScreenName : " + m_AccessTokenResponse.ScreenName;

			print(log);
		}
	}

	private void OnTwitterRequestTokenCallback(bool success, Twitter.RequestTokenResponse response)
	{
		if (success)
		{
			string log = "OnRequestTokenCallback - succeeded";

			print(log);

			m_RequestTokenResponse = response;


			// The user authorizes in the browser and then types the code shown there into
			// twitterConfimationText.
			Twitter.API.OpenAuthorizationPage(response.Token);
		}
		else
		{
			print("OnRequestTokenCallback - failed.");
		}
	}

	private void OnTwitterAccessTokenCallback(bool success, Twitter.AccessTokenResponse response)
	{
		if (success)
		{
			string log = "OnAccessTokenCallback - succeeded";
			log += "\n    UserId : " + response.UserId;
			log += "\n    ScreenName : " + response.ScreenName;

			print(log);

			// With a screen name in place, the next ShareTwitter goes straight to the tweet
			// screen; the PlayerPrefs writes carry the sign-in over to later runs.
			m_AccessTokenResponse = response;

			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, response.UserId);
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, response.ScreenName);
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN, response.Token);
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET, response.TokenSecret);
		}
		else
		{
			print("OnAccessTokenCallback - failed.");
		}
	}
	
	private void OnPostTweet(bool success)
	{
		print("OnPostTweet - " + (success ? "succedded." : "failed."));
		twitterLoadingText.text = "Tweet sent!";
	}


	//-------------------------------
	//		Whatsapp Sharing		|
	//-------------------------------
	public void ShareWhatsapp()
	{
		Mixpanel.SendEvent("WhatsappShare");

		AndroidWhatsappShare ();
	}


	private void AndroidWhatsappShare()
	{
		//encode to png
		byte[] contentByteData = shareImage.EncodeToPNG();
		// Both Android paths use this one path, so each share overwrites the previous image.
		string destination = Application.persistentDataPath + "/ShareImage.png";
		System.IO.File.WriteAllBytes(destination, contentByteData);


		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		// Restricts the intent to the WhatsApp package.
		intentObject.Call<AndroidJavaObject>("setPackage", "com.whatsapp");

		intentObject.Call<AndroidJavaObject>("setType", "image/*");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), shareTitle);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaClass fileClass = new AndroidJavaClass("java.io.File");
		AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", destination);
		// Builds a file URI for the written image.
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);

		bool doesFileExist = fileObject.Call<bool>("exists");
		// The image is attached only if the file exists; without it the intent carries only title
		// and text.
		if (doesFileExist)
		{
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		}


		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		// The intent is launched from Unity's current Android activity.
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

		currentActivity.Call("startActivity", intentObject);
	}

	//-------------------------------
	//		Other Sharing			|
	//-------------------------------
	public void SharePromotion()
	{
		Mixpanel.SendEvent("OtherShare");

		AndroidSharePromotion ();
	}


	private void AndroidSharePromotion()
	{
		//encode to png
		byte[] contentByteData = shareImage.EncodeToPNG();
		string destination = Application.persistentDataPath + "/ShareImage.png";
		System.IO.File.WriteAllBytes(destination, contentByteData);


		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

		// No package is set here, so the system chooses which app handles the share.
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

		intentObject.Call<AndroidJavaObject>("setType", "image/*");
		// The title goes into both the subject and the title extras.
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), shareTitle);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), shareTitle);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaClass fileClass = new AndroidJavaClass("java.io.File");
		AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", destination);
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);

		bool doesFileExist = fileObject.Call<bool>("exists");
		if (doesFileExist)
		{
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		}


		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

		currentActivity.Call("startActivity", intentObject);
	}
}
