/*
 * Builds the end-of-match recap from Photon room state. It picks the winning team, colours the
 * team headings and adjusts medals. It then fills up to four lineup and score slots per side,
 * sends a match-end analytics event and hands off to the summary for progression and rewards. Red
 * is shown as the capitol side and blue as the wildlings side throughout.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameUI;

public class BattleRecap : MonoBehaviour {
	#region FIELDS
	[SerializeField]
	private PartyLineup _capitolLineup;
	[SerializeField]
	private PartyLineup _wildlingsLineup;
	[SerializeField]
	private RecapSummary _summary;
	[SerializeField]
	private Text _capitolText;
	[SerializeField]
	private Text _wildlingsText;

	/// <summary>
	/// Channel values on a 0–255 scale are divided down to Unity's 0–1 colour range.
	/// </summary>
	private static Color WIN_COLOR = new Color(255 / 255.0f, 215 / 255.0f, 95 / 255.0f);
	private static Color LOSE_COLOR = Color.gray;
	#endregion

	#region PROPERTIES
	public string playerTeamWinText { get; set; }

	public GameObject recapScreen {
		get { return _summary.gameObject; }
	}
	#endregion

	#region METHODS
	public void SetupRecap() {
		UILobbyController.Instance.isReturningForMatchSummary = true;

		PunTeams.Team team1 = PunTeams.Team.red;
		PunTeams.Team team2 = PunTeams.Team.blue;
		// Red wins only with a strictly higher score, so a tie counts as a blue win: red 3 and
		// blue 3 give team1Win false.
		bool team1Win = team1.GetTeamScore() > team2.GetTeamScore() ? true : false;
		// The player won if on red while red won, or on blue while blue won; a player on neither
		// team never counts as winning.
		bool playerTeamWin = (PhotonNetwork.player.GetTeam() == team1) && team1Win || (PhotonNetwork.player.GetTeam() == team2) && !team1Win;

		_capitolText.color = team1Win ? WIN_COLOR : LOSE_COLOR;
		_wildlingsText.color = !team1Win ? WIN_COLOR : LOSE_COLOR;
		playerTeamWinText = playerTeamWin ? "Your Team Won" : "Your Team Lost";

		_summary.gameObject.SetActive(true);
		_summary.SetupSummary(team1Win ? team1 : team2);

		// A win adds 5 medals. A loss subtracts 5 but stops at zero, so 3 medals become 0 and 12
		// become 7.
		if (playerTeamWin) HeroData.Instance.medals += 5;
		else {
			if (HeroData.Instance.medals < 5) HeroData.Instance.medals = 0;
			else HeroData.Instance.medals = HeroData.Instance.medals - 5;
		}

		int team1Index = 0;
		int team2Index = 0;

		// Players are taken in room order. A red player fills the next capitol slot while fewer
		// than four are used; any player that fails that test fills the next wildlings slot while
		// fewer than four are used.
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
			if (PhotonNetwork.playerList[i].GetTeam() == team1 && team1Index < 4) {
				_capitolLineup.SetLineupData(team1Index,
					PhotonNetwork.playerList[i].name,
					PhotonNetwork.playerList[i].GetCharacterType(),
					team1Win);
				_summary.SetScoreData(team1,
					team1Index,
					GetPlayerMatchScore(PhotonNetwork.playerList[i]),
					PhotonNetwork.playerList[i].GetScore(),
					PhotonNetwork.playerList[i].GetDeath());
				team1Index++;
			} else if (team2Index < 4) {
				_wildlingsLineup.SetLineupData(team2Index,
					PhotonNetwork.playerList[i].name,
					PhotonNetwork.playerList[i].GetCharacterType(),
					!team1Win);
				_summary.SetScoreData(team2,
					team2Index,
					GetPlayerMatchScore(PhotonNetwork.playerList[i]),
					PhotonNetwork.playerList[i].GetScore(),
					PhotonNetwork.playerList[i].GetDeath());
				team2Index++;
			}
		}

		// Any slots left after the loop, up to four, are blanked in both the lineup and the score
		// table.
		for (int i = team1Index; i < 4; i++) {
			_capitolLineup.SetLineupDataEmpty(i);
			_summary.SetScoreEmpty(team1, i);
		}

		for (int i = team2Index; i < 4; i++) {
			_wildlingsLineup.SetLineupDataEmpty(i);
			_summary.SetScoreEmpty(team2, i);
		}

		Dictionary<string, object> matchEndProps = new Dictionary<string, object>() {
				{ "Team", PhotonNetwork.player.GetTeam().ToString() },
				{ "Kills", PhotonNetwork.player.GetScore() },
				{ "Deaths", PhotonNetwork.player.GetDeath() },
				{ "TeamScore", PhotonNetwork.player.GetTeam().GetTeamScore() }
			};
		Mixpanel.SendEvent("MatchEnd", matchEndProps);

		// Summary progression writes gold, kills, deaths, the win or loss and experience to hero
		// data before achievements are set and rewards reloaded.
		_summary.SetupProgression();
		RewardManager.Instance.SetMatchAchievements(PhotonNetwork.player.GetScore(), playerTeamWin);
		RewardManager.Instance.Reload();
	}

	/// <summary>
	/// The score is kills times KILL_POINTS, plus the player's own captures times
	/// PLAYER_CAPTURE_POINTS, plus the team's captures times TEAM_CAPTURE_POINTS, so teammates
	/// share the team capture term.
	/// </summary>
	public int GetPlayerMatchScore(PhotonPlayer player) {
		int killScore = player.GetScore() * LevelsXP.KILL_POINTS;
		int playerCPScore = player.GetScoreCP() * LevelsXP.PLAYER_CAPTURE_POINTS;
		int teamCPScore = player.GetTeam().GetTeamScoreCP() * LevelsXP.TEAM_CAPTURE_POINTS;

		return killScore + playerCPScore + teamCPScore;
	}

	public void ContinueOK() {
		gameObject.SetActive(false);
		recapScreen.SetActive(true);
		
		UILobbyController.Instance.matchStarting.gameObject.SetActive(true);
	}

	public void Rematch() {
		ExitGames.Client.Photon.Hashtable rematch = new ExitGames.Client.Photon.Hashtable();
		// Adds one to the vote count stored in the room properties. The unboxing cast throws if
		// the property is missing or is not an int.
		rematch[GameManager.ReMatchVoteKey] = (int)PhotonNetwork.room.customProperties[GameManager.ReMatchVoteKey] + 1;
		PhotonNetwork.room.SetCustomProperties(rematch, null, false);
	}

	/// <summary>
	/// Closes the recap views, records the played match, refreshes game data, disconnects from
	/// Photon and loads the Login scene asynchronously.
	/// </summary>
	public void Lobby() {
		UILobbyController.Instance.matchStarting.gameObject.SetActive(true);
		UILobbyController.Instance.matchRecap.gameObject.SetActive(false);
		UILobbyController.Instance.levelUpDialog.gameObject.SetActive(false);
		UILobbyController.Instance.PlayedMatch();

		GameDatabase.UpdateGameDataFromLogin();
		PhotonNetwork.Disconnect();
		SceneManager.LoadSceneAsync("Login");
	}
	#endregion
}
