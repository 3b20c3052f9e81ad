/*
 * Shows each team's score as text and as a bar. It also refreshes the local hero's match score
 * when the local team's score changes, and lets the master client end the match when a team
 * reaches the win score.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScoreboard : MonoBehaviour
{
	public Text RedScore;
	public Text BlueScore;
	public UIHealthbar RedTeamScoreBar;
	public UIHealthbar BlueTeamScoreBar;
	public Text MatchTimer;

	public void UpdateScore(PunTeams.Team team, int amount)
	{
		// The value shown is clamped to 0 through winScore, so the bars never overfill. Later
		// checks compare against this clamped value.
		amount = Mathf.Clamp(amount, 0, GameManager.Instance.winScore);

		if (team == PunTeams.Team.red)
		{
			RedScore.text = amount.ToString();
			RedTeamScoreBar.SetHealthNow(amount, GameManager.Instance.winScore);
		}
		else if (team == PunTeams.Team.blue)
		{
			BlueScore.text = amount.ToString();
			BlueTeamScoreBar.SetHealthNow(amount, GameManager.Instance.winScore);
		}

		if (team == PhotonNetwork.player.GetTeam() && Hero.LocalHero)
		{
			Hero.LocalHero.UpdatePlayerMatchScore();
		}

		// Only the master client ends the match, and only while the match is still active. This
		// keeps repeated score updates from starting the end sequence twice.
		if (amount >= GameManager.Instance.winScore &&
		   PhotonNetwork.player.isMasterClient &&
			GameManager.Instance.MatchActive)
		{
			print("*****************************>>>>>     Master Ending Game     <<<<********************************");
			GameManager.Instance.MatchEndSetup(true);
		}
	}
}
