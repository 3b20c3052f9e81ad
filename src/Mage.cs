/*
 * Mage hero that picks random death, kill and movement speech clips and reads its attack range,
 * health and move-speed multiplier from game data keys.
 */
using UnityEngine;

public class Mage : RangedHero {

	protected override void PlayDieSpeech(){
		SoundManager.Instance.PlaySpeechSound(GetRandomDieSpeech(), transform.position, transform);
	}

	protected override void PlayKillSpeech(){
		SoundManager.Instance.PlaySpeechSound(GetRandomKillSpeech(), transform.position, transform);
	}

	public override void PlayMoveSpeech(){
		// Random.Range(0,5) yields 0 to 4 and only 4 passes, so movement speech plays about one
		// time in five.
		if(Random.Range(0,5) > 3){
			SoundManager.Instance.PlaySpeechSound(GetRandomMoveSpeech(), transform.position, transform);
		}
	}

	private SoundManager.Sounds GetRandomDieSpeech(){
		int roll = Random.Range(0,3);

		if(roll == 0){
			return SoundManager.Sounds.MageDeath1;
		} else if(roll == 1){
			return SoundManager.Sounds.MageDeath2;
		} else{
			return SoundManager.Sounds.MageDeath3;
		}
	}

	private SoundManager.Sounds GetRandomKillSpeech(){
		int roll = Random.Range(0,2);

		if(roll == 0){
			return SoundManager.Sounds.MageKill1;
		} else{
			return SoundManager.Sounds.MageKill2;
		}
	}

	private SoundManager.Sounds GetRandomMoveSpeech(){
		// The five movement clips, one move line and four taunts, are equally likely once speech
		// is allowed.
		int roll = Random.Range(0,5);

		if(roll == 0){
			return SoundManager.Sounds.MageMove1;
		} else if(roll == 1){
			return SoundManager.Sounds.MageTaunt1;
		} else if(roll == 2){
			return SoundManager.Sounds.MageTaunt2;
		} else if(roll == 3){
			return SoundManager.Sounds.MageTaunt3;
		} else{
			return SoundManager.Sounds.MageTaunt4;
		}
	}

	protected override void UpdateGameData(){
		// Float values use the invariant culture so decimal points parse the same in every locale.
		attackRange = float.Parse(GameDatabase.GetGameData("MAGE_ATTACK_RADIUS"), System.Globalization.CultureInfo.InvariantCulture);
		MaxHealth = int.Parse(GameDatabase.GetGameData("MAGE_HEALTH"));
		GetComponent<Animator>().SetFloat("MoveSpeedMod", float.Parse(GameDatabase.GetGameData("MAGE_SPEED_MULTIPLIER"), System.Globalization.CultureInfo.InvariantCulture));
	}
}
