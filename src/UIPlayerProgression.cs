/*
 * Builds the end-of-match reward screen and applies its rewards. SetupProgression reads the local
 * player's and teams' scores from the network, turns them into XP and gold using the LevelsXP
 * constants, fills the labels, and writes gold, kills, deaths, win or loss and clamped experience
 * into HeroData before asking GameManager to save post-match data. It also stores the new XP total
 * in newXp. The LevelUp coroutine reads newXp, so it must run after SetupProgression: it animates
 * the level slider up to that total and advances the hero's level each time a threshold is
 * crossed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerProgression : MonoBehaviour
{
	[SerializeField]
	private Text playerKillXP;
	[SerializeField]
	private Text playerKillXPLabel;
	[SerializeField]
	private Text playerWinXp;
	[SerializeField]
	private Text playerCompletionXp;
	[SerializeField]
	private Text playerCaptureXp;
	[SerializeField]
	private Text playerCaptureXpLabel;
	[SerializeField]
	private Text playerTeamCaptureXp;
	[SerializeField]
	private Text playerTeamCaptureXpLabel;
	[SerializeField]
	private GameObject playerWinXpGO;

	[SerializeField]
	private Text playerTotalGold;
	[SerializeField]
	private Text playerTotalXP;
	[SerializeField]
	private Text playerTotalPoints;
	[SerializeField]
	private Text playerMedals;

	[SerializeField]
	private Slider levelSlider;
	[SerializeField]
	private Text playerLevel;

	private float newXp;

	public void SetupProgression()
	{
		bool joinedMidgame = GameManager.Instance.HasJoinedMatchFromMiddle();

		PunTeams.Team ourTeam = PhotonNetwork.player.GetTeam();

		// The opposing team is blue when ours is red, and red in every other case.
		PunTeams.Team theirTeam = (PhotonNetwork.player.GetTeam() == PunTeams.Team.red) ? PunTeams.Team.blue : PunTeams.Team.red;

		//calculate ranking 
		int kills = PhotonNetwork.player.GetScore() * LevelsXP.KILL_POINTS;
		int captures = PhotonNetwork.player.GetScoreCP() * LevelsXP.PLAYER_CAPTURE_POINTS;
		int teamCaptures = ourTeam.GetTeamScoreCP() * LevelsXP.TEAM_CAPTURE_POINTS;

		// A win needs a strictly higher team score. A tie earns no win XP and is recorded as a
		// loss further down.
		int winXp = (ourTeam.GetTeamScore() > theirTeam.GetTeamScore()) ? LevelsXP.WIN_POINTS : 0;
		int totalXP = winXp + LevelsXP.MATCH_COMPLETION_POINTS + kills + captures + teamCaptures;
		// For example, with totalXP 250 and an XP_TO_GOLD of 0.1, the player gets 25 gold.
		int gold = Mathf.RoundToInt(totalXP * LevelsXP.XP_TO_GOLD);
		newXp = Hero.LocalHero.exp + totalXP;

		playerCompletionXp.text = LevelsXP.MATCH_COMPLETION_POINTS.ToString() + " XP";

		playerKillXPLabel.text = PhotonNetwork.player.GetScore() + " Kills:";
		playerKillXP.text = kills.ToString() + " XP";

		playerCaptureXpLabel.text = PhotonNetwork.player.GetScoreCP() + " Captures:";
		playerCaptureXp.text = captures.ToString() + " XP";

		playerTeamCaptureXpLabel.text = ourTeam.GetTeamScoreCP() + " Team Captures:";
		playerTeamCaptureXp.text = teamCaptures.ToString() + " XP";

		playerTotalGold.text = gold.ToString() + " gold coins";
		playerTotalXP.text = totalXP.ToString() + " xp";
		playerLevel.text = "Level " + Hero.LocalHero.level;
		playerTotalPoints.text = UILobbyController.Instance.matchRecap.GetPlayerMatchScore(PhotonNetwork.player) + " points";

		if (joinedMidgame)
		{
			// A player who joined mid-match loses no medals on a loss, while one who played the
			// whole match shows -5.
			playerMedals.text = ((ourTeam.GetTeamScore() > theirTeam.GetTeamScore()) ? "5" : "0") + " medals";
		}
		else
		{
			playerMedals.text = ((ourTeam.GetTeamScore() > theirTeam.GetTeamScore()) ? "5" : "-5") + " medals";
		}


		HeroData.Instance.gold += gold;
		HeroData.Instance.kills += PhotonNetwork.player.GetScore();
		HeroData.Instance.deaths += PhotonNetwork.player.GetDeath();

		if (ourTeam.GetTeamScore() > theirTeam.GetTeamScore())
			HeroData.Instance.wins++;
		else
			HeroData.Instance.losses++;

		// Experience is kept between 0 and the amount needed for level 100.
		HeroData.Instance.experience = (int)Mathf.Clamp(newXp, 0, HeroData.expForLevel(100));


		GameManager.Instance.UpdateHeroDataPostMatch();
	}

	public void ShowProgress()
	{
		UILobbyController.Instance.matchRecap.recapScreen.SetActive(false);
	}

	IEnumerator LevelUp()
	{
		float startingXp = Hero.LocalHero.exp;

		int lastLevelXp = LevelsXP.ExpForLevel(Hero.LocalHero.level - 1);
		int nextLevelXp = LevelsXP.ExpForLevel(Hero.LocalHero.level);
		// Speed is chosen so each level takes about 4 seconds to fill. For a level spanning XP 100
		// to 500, the slider moves 100 XP per second.
		float speed = ((float)nextLevelXp - lastLevelXp) / 4f;

		levelSlider.minValue = lastLevelXp;
		levelSlider.maxValue = nextLevelXp;
		levelSlider.value = startingXp;

		while (newXp > startingXp)
		{
			// The clamp stops the fill at newXp, so the loop ends in the frame that reaches it.
			startingXp = Mathf.Clamp(startingXp + speed * Time.deltaTime, startingXp, newXp);
			levelSlider.value = startingXp;

			// When a threshold is crossed, the slider range moves to the next level and the speed
			// is recalculated, so a large gain can step through several levels.
			if (startingXp >= nextLevelXp)
			{
				lastLevelXp = nextLevelXp;
				Hero.LocalHero.level++;
				playerLevel.text = "Level " + Hero.LocalHero.level;

				nextLevelXp = LevelsXP.ExpForLevel(Hero.LocalHero.level);
				speed = ((float)nextLevelXp - lastLevelXp) / 4f;
				levelSlider.minValue = lastLevelXp;
				levelSlider.maxValue = nextLevelXp;
				levelSlider.value = startingXp;

			}

			yield return new WaitForEndOfFrame();
		}

		Hero.LocalHero.exp = (int) newXp;
		// The level is recalculated from the final experience, which replaces the per-frame
		// increments made during the animation.
		Hero.LocalHero.level = LevelsXP.LevelForExp(Hero.LocalHero.exp);
	}
}
