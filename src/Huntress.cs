/*
 * Huntress hero that plays her own death, kill and movement speech clips and reads her attack
 * range, health and move-speed multiplier from game data keys.
 */
using UnityEngine;

public class Huntress : RangedHero {

	protected override void PlayDieSpeech(){
		SoundManager.Instance.PlaySpeechSound(SoundManager.Sounds.HuntressDeath, transform.position, transform);
	}

	protected override void PlayKillSpeech(){
		SoundManager.Instance.PlaySpeechSound(SoundManager.Sounds.HuntressKill, transform.position, transform);
	}

	public override void PlayMoveSpeech(){
		SoundManager.Instance.PlaySpeechSound(GetRandomMoveSpeech(), transform.position, transform);
	}

	private SoundManager.Sounds GetRandomMoveSpeech(){
		// Random.Range with integer bounds excludes the upper bound, so roll is 0 to 5 and each of
		// the six clips has a one-in-six chance.
		int roll = Random.Range(0,6);

		if(roll == 0){
			return SoundManager.Sounds.HuntressMove1;
		} else if(roll == 1){
			return SoundManager.Sounds.HuntressMove2;
		} else if(roll == 2){
			return SoundManager.Sounds.HuntressTaunt1;
		} else if(roll == 3){
			return SoundManager.Sounds.HuntressTaunt2;
		} else if(roll == 4){
			return SoundManager.Sounds.HuntressTaunt3;
		} else{
			return SoundManager.Sounds.HuntressTaunt4;
		}
	}

	protected override void UpdateGameData(){
		// Floats are parsed with the invariant culture so a decimal point reads the same in every
		// locale; a malformed value throws.
		attackRange = float.Parse(GameDatabase.GetGameData("HUNTRESS_ATTACK_RADIUS"), System.Globalization.CultureInfo.InvariantCulture);
		MaxHealth = int.Parse(GameDatabase.GetGameData("HUNTRESS_HEALTH"));
		GetComponent<Animator>().SetFloat("MoveSpeedMod", float.Parse(GameDatabase.GetGameData("HUNTRESS_SPEED_MULTIPLIER"), System.Globalization.CultureInfo.InvariantCulture));
	}
}
