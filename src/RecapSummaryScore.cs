/*
 * One score row in the recap. SetScoreData shows the points, kills and deaths icons and texts and
 * fills in the numbers, while SetEmpty hides all six so the slot looks blank. RecapSummary picks
 * the row by team and index and calls one of the two.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RecapSummaryScore : MonoBehaviour {
	#region FIELDS
	[SerializeField]
	private Image _pointsIcon;
	[SerializeField]
	private Image _killsIcon;
	[SerializeField]
	private Image _deathsIcon;
	[SerializeField]
	private Text _pointsText;
	[SerializeField]
	private Text _killsText;
	[SerializeField]
	private Text _deathsText;
	#endregion

	#region METHODS
	public void SetScoreData(int points, int kills, int deaths) {
		_pointsIcon.gameObject.SetActive(true);
		_killsIcon.gameObject.SetActive(true);
		_deathsIcon.gameObject.SetActive(true);
		_pointsText.gameObject.SetActive(true);
		_killsText.gameObject.SetActive(true);
		_deathsText.gameObject.SetActive(true);

		// Values appear as plain integers, including zero and negative numbers.
		_pointsText.text = points.ToString();
		_killsText.text = kills.ToString();
		_deathsText.text = deaths.ToString();
	}

	public void SetEmpty() {
		_pointsIcon.gameObject.SetActive(false);
		_killsIcon.gameObject.SetActive(false);
		_deathsIcon.gameObject.SetActive(false);
		_pointsText.gameObject.SetActive(false);
		_killsText.gameObject.SetActive(false);
		_deathsText.gameObject.SetActive(false);
	}
	#endregion
}
