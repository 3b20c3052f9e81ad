/*
 * Maps between levels and cumulative experience using a table built lazily on the first
 * ExpForLevel call, and holds score award values that OnGetGameData overwrites from a dictionary
 * of strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelsXP {

	static int[] expForLevels = null;
	const int MAX_LEVEL = 100;
	const int LEVEL_INCREMENT = 1000;
	const float LEVEL_MULTIPLIER = 1.5f;
	
	public static int WIN_POINTS = 250;
	public static int MATCH_COMPLETION_POINTS = 500;
	public static int TEAM_CAPTURE_POINTS = 25;
	public static int PLAYER_CAPTURE_POINTS = 200;
	public static int KILL_POINTS = 150;
	public static int DOUBLEKILL_POINTS = 150;
	public static int TRIPPLEKILL_POINTS = 150;
	public static int ULTRAKILL_POINTS = 150;
	public static int RAMPAGEKILL_POINTS = 150;
	public static float XP_TO_GOLD = 0.1f;

	/// <summary>
	/// Each level costs 1500 more than the one before: levels 1 to 4 start at 0, 1500, 4500 and
	/// 9000 total experience.
	/// </summary>
	static void generateExpTable(){
		int increment = 1;
		int totalEXP = 0;
		for(int level = 1; level < expForLevels.Length + 1; level++){
			expForLevels[level-1] = totalEXP;
			totalEXP += Mathf.RoundToInt(LEVEL_INCREMENT * (increment * LEVEL_MULTIPLIER));
			increment++;
		}
	}

	public static int ExpForLevel(int level){
		if(expForLevels == null){
			expForLevels = new int[MAX_LEVEL];

			generateExpTable();
		}

		// Levels below 1 clamp to the first entry and levels above 100 to the last.
		return expForLevels[Mathf.Clamp(level - 1, 0, MAX_LEVEL - 1)];
	}

	public static int LevelForExp(int experience){
		int level = 1;
		// The comparison is strict, so exactly 1500 experience is still level 1 while 1501 is
		// level 2.
		while(level < MAX_LEVEL && experience > ExpForLevel(level + 1)){
			level++;
		}

		return level;
	}

	public static void OnGetGameData(Dictionary<string, string> gameData){
		// A missing key throws KeyNotFoundException and a malformed number throws, leaving fields
		// set before that point updated.
		XP_TO_GOLD = float.Parse(gameData["EXP_TO_SCORE"], System.Globalization.CultureInfo.InvariantCulture);
		MATCH_COMPLETION_POINTS = int.Parse(gameData["MATCH_COMPLETION_POINTS"]);
		TEAM_CAPTURE_POINTS = int.Parse(gameData["TEAM_CAPTURE_POINTS"]);
		PLAYER_CAPTURE_POINTS = int.Parse(gameData["PLAYER_CAPTURE_POINTS"]);
		KILL_POINTS = int.Parse(gameData["SCORE_PER_KILL"]);
		DOUBLEKILL_POINTS = int.Parse(gameData["SCORE_PER_DOUBLEKILL"]);
		TRIPPLEKILL_POINTS = int.Parse(gameData["SCORE_PER_TRIPLEKILL"]);
		ULTRAKILL_POINTS = int.Parse(gameData["SCORE_PER_ULTRAKILL"]);
		RAMPAGEKILL_POINTS = int.Parse(gameData["SCORE_PER_RAMPAGE"]);
		WIN_POINTS = int.Parse(gameData["WIN_POINTS"]);
	}
}
