/*
 * Renders the match summary: the winner's name, per-player score rows for both teams, and the
 * local player's rewards. It also commits those rewards to hero data and the currency manager. A
 * rewarded video, from Unity Ads when ready or else Chartboost, can grant extra gold once per
 * summary. Both completion paths end in GiveReward, which multiplies the gold earned by a
 * configured factor and sends the new gold total to the server.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameUI;
using UnityEngine.Advertisements;
using ChartboostSDK;

public class RecapSummary : MonoBehaviour {
	#region CONSTS
	/// <summary>
	/// The ad placement id used for the Unity Ads readiness check and show call.
	/// </summary>
	private string zoneId = "rewardedVideo";
	#endregion

	#region FIELDS
	[SerializeField]
	private Text _winnerText;
	[SerializeField]
	private GameObject _extraText;
	[SerializeField]
	private Button watchVideoButton;
	[SerializeField]
	private Text _points;
	[SerializeField]
	private Text _medals;
	[SerializeField]
	private Text _xp;
	[SerializeField]
	private Text _coins;
	[SerializeField]
	private BattleLevelUpDialog _levelUpDialog;

	[SerializeField]
	Sprite normalButtonImage;

	[SerializeField]
	private List<RecapSummaryScore> _capitolScores = new List<RecapSummaryScore>();
	[SerializeField]
	private List<RecapSummaryScore> _wildlingsScores = new List<RecapSummaryScore>();

	private int newXp;

	/// <summary>
	/// Gold from the last progression, kept as the base for the ad bonus.
	/// </summary>
	int goldEarned;

	ShowOptions options;
	#endregion

	#region RESPONSE ACTIONS
	private static Action<HTTP.Request> se;
	#endregion

	#region UNITY CALLBACKS
	/// <summary>
	/// The show options send the Unity Ads result to HandleShowResult; the Chartboost completion
	/// event is subscribed here and removed in OnDestroy.
	/// </summary>
	void Start() {
		options = new ShowOptions();
		options.resultCallback = HandleShowResult;

		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
	}

	void OnDestroy() {
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
	}
	#endregion

	#region METHODS
	public void SetupSummary(PunTeams.Team winner) {
		_winnerText.text = winner == PunTeams.Team.blue ? "WILDLINGS" : "CAPITOL";
	}

	public void SetScoreData(PunTeams.Team team, int index, int points, int kills, int deaths) {
		// Red selects the capitol rows and any other team the wildlings rows; the index must be
		// below the list count, or the indexer throws.
		RecapSummaryScore score = team == PunTeams.Team.red ? _capitolScores[index] : _wildlingsScores[index];
		score.SetScoreData(points, kills, deaths);
	}

	public void SetScoreEmpty(PunTeams.Team team, int index) {
		RecapSummaryScore score = team == PunTeams.Team.red ? _capitolScores[index] : _wildlingsScores[index];
		score.SetEmpty();
	}

	public void SetupProgression() {
		int killRP, playerCPRP, teamCPRP, xp;
		PunTeams.Team localTeam = PhotonNetwork.player.GetTeam();
		PunTeams.Team opponentTeam = PhotonNetwork.player.GetTeam() == PunTeams.Team.red ? PunTeams.Team.blue : PunTeams.Team.red;

		killRP = PhotonNetwork.player.GetScore() * LevelsXP.KILL_POINTS;
		playerCPRP = PhotonNetwork.player.GetScoreCP() * LevelsXP.PLAYER_CAPTURE_POINTS;
		teamCPRP = localTeam.GetTeamScoreCP() * LevelsXP.TEAM_CAPTURE_POINTS;

		xp = (localTeam.GetTeamScore() > opponentTeam.GetTeamScore() ? LevelsXP.WIN_POINTS : 0) + LevelsXP.MATCH_COMPLETION_POINTS
			+ killRP + playerCPRP + teamCPRP;

		// RoundToInt returns the even integer on a .5 tie, so 12.5 gold becomes 12.
		goldEarned = Mathf.RoundToInt(xp * LevelsXP.XP_TO_GOLD);

		newXp = Hero.LocalHero.exp + xp;

		_coins.text = goldEarned.ToString() + " coins";
		_xp.text = xp.ToString() + " xp";
		_points.text = UILobbyController.Instance.matchRecap.GetPlayerMatchScore(PhotonNetwork.player) + " points";
		_medals.text = (localTeam.GetTeamScore() > opponentTeam.GetTeamScore() ? "5" : "-5") + " medals";

		HeroData.Instance.gold += goldEarned;
		// Earned gold goes both into hero data and through the currency manager.
		CurrencyManager.AddCurrency(CurrencyType.GOLD, goldEarned, false);
		HeroData.Instance.kills += PhotonNetwork.player.GetScore();
		HeroData.Instance.deaths += PhotonNetwork.player.GetDeath();
		if (localTeam.GetTeamScore() > opponentTeam.GetTeamScore()) HeroData.Instance.wins++;
		else HeroData.Instance.losses++;
		HeroData.Instance.experience = Mathf.Clamp(newXp, 0, HeroData.expForLevel(100));
		GameManager.Instance.UpdateHeroDataPostMatch();

		// Each new summary re-enables the video button and resets its animation and sprite,
		// undoing the disabled state left by an earlier reward.
		watchVideoButton.interactable = true;
		watchVideoButton.GetComponent<Animator>().Play("Normal");
		watchVideoButton.GetComponent<Image>().sprite = normalButtonImage;
	}

	public void WatchVideo() {
		// Unity Ads is tried first and Chartboost only when Unity Ads is not ready; if neither has
		// a video, nothing happens.
		if (Advertisement.isInitialized && Advertisement.IsReady(zoneId)) {
			Advertisement.Show(zoneId, options);
		}
		else if (Chartboost.isInitialized() && Chartboost.hasRewardedVideo(CBLocation.Default)) {
			Chartboost.showRewardedVideo(CBLocation.Default);
		}
	}

	void HandleShowResult(ShowResult result) {
		switch (result) {
			case ShowResult.Finished:
				GiveReward();
				break;
			case ShowResult.Skipped:
				Debug.LogWarning("Video was skipped.", null);
				break;
			case ShowResult.Failed:
				Debug.LogError("Video failed to show.", null);
				break;
		}
		// The button is disabled whatever the result, so a skipped or failed video also uses up
		// the offer.
		watchVideoButton.interactable = false;
		watchVideoButton.GetComponent<Animator>().SetTrigger("Disabled");
	}

	void didCompleteRewardedVideo(CBLocation location, int reward) {
		GiveReward();
		watchVideoButton.interactable = false;
		watchVideoButton.GetComponent<Animator>().SetTrigger("Disabled");
	}

	private void GiveReward() {
		_extraText.SetActive(true);
		watchVideoButton.interactable = false;
		watchVideoButton.GetComponent<Animator>().SetTrigger("Disabled");
		// The multiplier is parsed with the invariant culture, so a decimal point reads the same
		// on every locale; float.Parse throws on non-numeric text. The cast truncates: 25 gold at
		// 0.5 gives 12.
		int newGold = (int)(goldEarned * float.Parse(GameDatabase.GetGameData("AD_WATCH_MULTIPLIER"), System.Globalization.CultureInfo.InvariantCulture));
		_extraText.GetComponent<Text>().text = "+" + newGold + " extra gold";
		HeroData.Instance.gold += newGold;
		CurrencyManager.AddCurrency(CurrencyType.GOLD, newGold, false);
		AddExtraGold();
	}

	public void AddExtraGold() {
		int charId = HeroData.Instance.charId;
		int eGold = HeroData.Instance.gold;

		// Sends the whole gold balance after the bonus, not just the bonus.
		string data = JsonConvert.SerializeObject(new TestSetGoldRequest(charId, eGold));

		string url = "https://api.game-server.example/test/setgold";

		EraDB.GameDatabase.Post(url, data, (HTTP.Request resp) => {
			// Only a failed request is handled, by turning off the loading screen.
			if (resp.exception != null) {
				LoadScreen.Instance.Off();
			}
		}, canRetry: false, useLoadingScreen: false);
	}
	#endregion
}
