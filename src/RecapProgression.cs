/*
 * Works out the local player's match rewards from Photon scores and shows coins, xp, points and
 * the medal change. It adds them to hero data and then asks GameManager to push the post-match
 * update. The continue button either opens the level-up dialog or returns to the lobby through the
 * recap.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RecapProgression : MonoBehaviour {
	#region FIELDS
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

	private int newXp;

	[SerializeField]
	private BattleRecap _parent;
	#endregion

	#region UNITY CALLBACKS
	void Start() {
	}

	void Update() {
	}
	#endregion

	#region METHODS
	public void SetupProgression() {
		int killRP, playerCPRP, teamCPRP, xp, gold;
		PunTeams.Team localTeam = PhotonNetwork.player.GetTeam();
		PunTeams.Team opponentTeam = PhotonNetwork.player.GetTeam() == PunTeams.Team.red ? PunTeams.Team.blue : PunTeams.Team.red;

		killRP = PhotonNetwork.player.GetScore() * LevelsXP.KILL_POINTS;
		playerCPRP = PhotonNetwork.player.GetScoreCP() * LevelsXP.PLAYER_CAPTURE_POINTS;
		teamCPRP = localTeam.GetTeamScoreCP() * LevelsXP.TEAM_CAPTURE_POINTS;

		// Xp is the win bonus, given only when the local team scored strictly more, plus the
		// completion bonus and the three point terms; a tie earns no win bonus and counts as a
		// loss.
		xp = (localTeam.GetTeamScore() > opponentTeam.GetTeamScore() ? LevelsXP.WIN_POINTS : 0) + LevelsXP.MATCH_COMPLETION_POINTS
			+ killRP + playerCPRP + teamCPRP;

		// Gold is xp scaled by XP_TO_GOLD and rounded to the nearest integer.
		gold = Mathf.RoundToInt(xp * LevelsXP.XP_TO_GOLD);

		newXp = Hero.LocalHero.exp + xp;

		_coins.text = gold.ToString() + " coins";
		_xp.text = xp.ToString() + " xp";
		_points.text = UILobbyController.Instance.matchRecap.GetPlayerMatchScore(PhotonNetwork.player) + " points";
		_medals.text = (localTeam.GetTeamScore() > opponentTeam.GetTeamScore() ? "5" : "-5") + " medals";

		HeroData.Instance.gold += gold;
		HeroData.Instance.kills += PhotonNetwork.player.GetScore();
		HeroData.Instance.deaths += PhotonNetwork.player.GetDeath();
		if (localTeam.GetTeamScore() > opponentTeam.GetTeamScore()) HeroData.Instance.wins++;
		else HeroData.Instance.losses++;
		// Total experience is clamped between zero and the amount needed for level 100.
		HeroData.Instance.experience = Mathf.Clamp(newXp, 0, HeroData.expForLevel(100));
		GameManager.Instance.UpdateHeroDataPostMatch();
	}

	public void OnContinueButton() {
		// When the level-up dialog does not show, the player goes straight to the lobby; otherwise
		// the recap is handed to the dialog as its parent.
		if (!_levelUpDialog.Show()) _parent.Lobby();
		else _levelUpDialog.parent = _parent;
	}
	#endregion
}
