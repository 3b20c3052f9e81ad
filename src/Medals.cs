/*
 * Shows the player's medal count and league. League thresholds are read from game config as text
 * and the medal count comes from hero data. Setting leagueType switches on the matching icon and
 * league label.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Medals : MonoBehaviour {
	#region FIELDS
	[SerializeField]
	Text _medalText;
	[SerializeField]
	Text _leagueText;

	LeagueType _leagueType;

	[SerializeField]
	Transform[] _medalIcons = new Transform[3];

	[SerializeField]
	int[] LEAGUE_MIN_VALUES = new int[9];

	static readonly string[] LEAGUE_CONFIG_KEYS = {
		"BRONZE_LEAGUE_MIN_MEDALS",
		"SILVER_LEAGUE_MIN_MEDALS",
		"GOLD_LEAGUE_MIN_MEDALS",
		"SAPPHIRE_LEAGUE_MIN_MEDALS",
		"EMERALD_LEAGUE_MIN_MEDALS",
		"RUBY_LEAGUE_MIN_MEDALS",
		"DIAMOND_LEAGUE_MIN_MEDALS",
		"MYSTIC_LEAGUE_MIN_MEDALS",
		"ONYX_LEAGUE_MIN_MEDALS"
	};

	static readonly string[] LEAGUE_STRINGS = {
		"Bronze League",
		"Silver League",
		"Gold League",
		"Sapphire League",
		"Emerald League",
		"Ruby League",
		"Diamond League",
		"Mystic League",
		"Onyx LEague"
	};
	#endregion

	#region PROPERTIES
	public LeagueType leagueType {
		get { return _leagueType; }
		set {
			_leagueType = value;
			// All icons are hidden first so that exactly one stays visible; the enum value must be
			// a valid index into both the icons and the league names.
			for (int i = 0; i < _medalIcons.Length; i++) {
				_medalIcons[i].gameObject.SetActive(false);
			}
			_medalIcons[(int)_leagueType].gameObject.SetActive(true);
			_leagueText.text = LEAGUE_STRINGS[(int)_leagueType];
		}
	}

	public int medals {
		get { return HeroData.Instance.medals; }
	}
	#endregion

	void Awake() {
	}

	void Start() {
	}

	void Update() {
	}

	#region METHODS
	void PopulateLeagueMinValues() {
		for (int i = 0; i < LEAGUE_MIN_VALUES.Length; i++) {
			int.TryParse(GameDatabase.GetGameData(LEAGUE_CONFIG_KEYS[i]), out LEAGUE_MIN_VALUES[i]);
		}
	}

	public void SetData() {
		PopulateLeagueMinValues();
		// Any count of one or less uses the singular form.
		_medalText.text = medals > 1 ? medals.ToString() + " Medals" : medals.ToString() + " Medal"; 
		// Walks the thresholds from highest to lowest and stops at the first one the count
		// strictly exceeds, using only indices that have an icon.
		for (int i = 0; i < LEAGUE_MIN_VALUES.Length; i++) {
			int index = LEAGUE_MIN_VALUES.Length - 1 - i;
			if (index < _medalIcons.Length && medals > LEAGUE_MIN_VALUES[index]) {
				leagueType = (LeagueType)index;
				break;
			}
		}
		// This chain then sets the league from the gold and silver minimums: with minimums of 100
		// and 50, 120 medals give gold, 80 give silver and exactly 50 give bronze.
		if (medals > LEAGUE_MIN_VALUES[2]) leagueType = LeagueType.GOLD;
		else if (medals > LEAGUE_MIN_VALUES[1]) leagueType = LeagueType.SILVER;
		else leagueType = LeagueType.BRONZE;
	}
	#endregion
}
