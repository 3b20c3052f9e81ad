using UnityEngine;

public class UnityAds : MonoBehaviour {
	[SerializeField] string iosGameId;
	[SerializeField] string androidGameId;
	[SerializeField] bool enableTestMode;
	string zoneId = "rewardedVideo";

	void Start () {

		string gameId = null;
		#if UNITY_IOS
		gameId = iosGameId;
		#elif UNITY_ANDROID
		gameId = androidGameId;
		#endif

		if (string.IsNullOrEmpty(gameId)) {
			Debug.LogError ("Failed to initialize Unity Ads. Game ID is null or empty.");
		}
		else if (!UnityEngine.Advertisements.Advertisement.isSupported) {
			Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
		}
		else if (!UnityEngine.Advertisements.Advertisement.isInitialized) {
			UnityEngine.Advertisements.Advertisement.Initialize (gameId, enableTestMode);
		}

		ChartboostSDK.Chartboost.setAutoCacheAds (true);
	}

	void HandleShowResult (UnityEngine.Advertisements.ShowResult result) {
		switch (result) {
		case UnityEngine.Advertisements.ShowResult.Finished:
			break;
		case UnityEngine.Advertisements.ShowResult.Skipped:
			Debug.LogWarning("Video was skipped.");
				break;
		case UnityEngine.Advertisements.ShowResult.Failed:
			Debug.LogError("Video failed to show.");
			break;
		}
	}
}
