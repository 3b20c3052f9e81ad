/*
 * Gives the barbarian hero its own voice lines and tuning values. The die, kill and move speech
 * overrides each ask a random picker for a SoundManager sound and play it at the hero's position,
 * attached to its transform. UpdateGameData reads the attack radius, health and animation speed
 * from GameDatabase.
 */
using UnityEngine;

public class Barbarian : MeleeHero
{
    protected override void PlayDieSpeech()
    {
        SoundManager.Instance.PlaySpeechSound(GetRandomDieSpeech(), this.transform.position, this.transform);
    }

    protected override void PlayKillSpeech()
    {
        SoundManager.Instance.PlaySpeechSound(GetRandomKillSpeech(), this.transform.position, this.transform);
    }

    public override void PlayMoveSpeech()
    {
        SoundManager.Instance.PlaySpeechSound(GetRandomMoveSpeech(), this.transform.position, this.transform);
    }

    SoundManager.Sounds GetRandomDieSpeech()
    {
        // Random.Range with int arguments excludes the upper bound, so this yields 0 or 1, each
        // about half the time.
        int randomIndexSound = Random.Range(0, 2);

        if (randomIndexSound == 0)
        {
            return SoundManager.Sounds.WarriorDeath1;
        }
        else
        {
            return SoundManager.Sounds.WarriorDeath2;
        }
    }

    SoundManager.Sounds GetRandomKillSpeech()
    {
        int randomIndexSound = Random.Range(0, 2);

        if (randomIndexSound == 0)
        {
            return SoundManager.Sounds.WarriorKill1;
        }
        else
        {
            return SoundManager.Sounds.WarriorKill1;
        }
    }

    SoundManager.Sounds GetRandomMoveSpeech()
    {
        // Yields 0 to 3, so the two movement lines and the two taunts are each picked about a
        // quarter of the time.
        int randomIndexSound = Random.Range(0, 4);

        if (randomIndexSound == 0)
        {
            return SoundManager.Sounds.WarriorMovement1;
        }
        else if (randomIndexSound == 1)
        {
            return SoundManager.Sounds.WarriorMovement2;
        }
        else if(randomIndexSound == 2)
        {
            return SoundManager.Sounds.WarriorTaunt1;
        }
        else
        {
            return SoundManager.Sounds.WarriorTaunt2;
        }
    }

    protected override void UpdateGameData()
    {
        // The float values are parsed with the invariant culture so a decimal point reads the same
        // under every system locale; a malformed entry makes Parse throw.
        attackRadius = float.Parse(GameDatabase.GetGameData("BARBARIAN_ATTACK_RADIUS"), System.Globalization.CultureInfo.InvariantCulture);
        MaxHealth = int.Parse(GameDatabase.GetGameData("BARBARIAN_HEALTH"));
        GetComponent<Animator>().SetFloat("MoveSpeedMod", float.Parse(GameDatabase.GetGameData("BARBARIAN_SPEED_MULTIPLIER"), System.Globalization.CultureInfo.InvariantCulture));
    }
}
