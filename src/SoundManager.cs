/*
 * Plays clips picked by the Sounds enum, whose integer value indexes the sounds array. One
 * persistent manager plays flat one-shots on its own AudioSource and lends pooled
 * AudioSourceController objects for positioned sounds. Borrowed sources come back through
 * EnqueueAudioComponent, and speech stays blocked until EndPlayingSpeechSound is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour {

    /// <summary>
    /// Member values index sounds, so inserting or reordering members changes which clip plays
    /// unless the inspector array is reordered to match.
    /// </summary>
    public enum Sounds
    {
        ButtonLight,
        ButtonHeavy,

        MenuBuyCoins,
        MenuBuyDiamonds,

        MenuGainXP,
        MenuWieldArmor,

        GamePlatformActive,
        GamePlatformDeactive,

        FightHit,
        EnchanterHit,
        EnchanterIceStrom,
        EnchanterLaserBeam,
        EnchanterSpell,
        EnchanterTeleport,
        WarriorHammer,
        WarriorAttack,
        WarriorSpinAttack,
        WarriorParry,
        WarriorCombo,
        WarriorAttack1,
        WarriorAttack2,
        WarriorAttack3,
        WarriorAttackHit1,
        WarriorAttackHit2,
        HuntressAttackSound,
        ArrowHit1,
        ArrowHit2,
        MageAttackSound,
        WarriorKill1,
        WarriorKill2,
        WarriorDeath1,
        WarriorDeath2,
        WarriorMovement1,
        WarriorMovement2,
        WarriorTaunt1,
        WarriorTaunt2,
        HuntressDeath,
        HuntressKill,
        HuntressMove1,
        HuntressMove2,
        HuntressTaunt1,
        HuntressTaunt2,
        HuntressTaunt3,
        HuntressTaunt4,
        MageDeath1,
        MageDeath2,
        MageDeath3,
        MageKill1,
        MageKill2,
        MageMove1,
        MageTaunt1,
        MageTaunt2,
        MageTaunt3,
        MageTaunt4,

        WarriorShoutSkill,
        WarriorDashSkill,
        WarriorShockwaveSkill,
        WarriorWhirlwindSkill,
        WarriorSlashSkill,

        HuntressFlipSkill,
        HuntressArcherShotSkill,
        HuntressZoomOutSkill,

        MageMeteorSkill,
        MageMagicMissileSkill,
        MageBurnSkillStart,
        MageBurnSkillLoop,
        MageBurnSkillEnd,

        SkillChargeStart,
        SkillChargeLoop,

        HuntressChargeStart,
    }

    /// <summary>
    /// Idle pooled sources; a source leaves the queue while it plays.
    /// </summary>
    Queue<AudioSourceController> audioList = new Queue<AudioSourceController>();

    private bool _isInit;

    private static SoundManager _instance = null;
    public static bool Exists() {
        return !(_instance == null && FindObjectOfType<SoundManager>() == null);
    }

    /// <summary>
    /// When no manager is present, this adds one on a new GameObject; its OnEnable runs during
    /// AddComponent and sets the instance.
    /// </summary>
    public static SoundManager Instance {
        get {
            if (!Exists()) {
                return Instantiate();
            }

            return _instance;
        }
    }

    private static SoundManager Instantiate() {
        GameObject source = new GameObject("SoundManager");
        return source.AddComponent<SoundManager>();
    }

    /// <summary>
    /// The first enabled manager becomes the instance, survives scene loads and fills the pool with
    /// 25 sources; later ones destroy their own GameObject. _isInit stops re-enables from repeating
    /// this.
    /// </summary>
    void OnEnable() {
        if (!_isInit) {
            if (_instance == null) {
                _instance = this;
                DontDestroyOnLoad(gameObject);
                UILobbyController.Instance.dontDestroyObjects.Add(gameObject);
                for (int i = 0; i < 25; i++) {
                    CreateNewAudioSource();
                }
            }
            else if (_instance != this) {
                Destroy(gameObject);
                return;
            }

            _isInit = true;
        }
    }

    void OnDestroy() {
        if (_instance == this) {
            _instance = null;
        }
    }

    [SerializeField] GameObject AudioSourceObject;

    bool isPlayingSpeechSound = false;
    float lastSpeechSoundTime = 0;

    public Sounds refrenceList;
    public AudioClip[] sounds;

    public static void Play(Sounds snd, bool randomPitch = false)
    {
        if (AudioSettings.Sound)
        {

            // Enum values past the array's end and empty slots are skipped, so a missing clip is
            // silent rather than an error.
            if (snd >= Sounds.ButtonLight && (int)snd < Instance.sounds.Length && Instance.sounds[(int)snd] != null)
            {
                if (randomPitch) {
                    // Pitch stays set on the shared source, so the plain branch resets it to 1.
                    Instance.GetComponent<AudioSource>().pitch = Random.Range(0.9f, 1.1f);
                }
                else {
                    Instance.GetComponent<AudioSource>().pitch = 1.0f;
                }

                Instance.GetComponent<AudioSource>().PlayOneShot(Instance.sounds[(int)snd]);
            }
        }
    }

    public AudioSourceController PlayEnvironmentSound(Sounds snd, Vector3 pos, Transform soundParent = null, bool loop = false) {
        return Play3D(snd, pos, soundParent, false, loop);
    }

    public void PlaySpeechSound(Sounds snd, Vector3 pos, Transform soundParent = null) {
        // Speech needs none marked playing, more than 3 seconds since the last one ended, and
        // Random.Range(0, 10) landing on 0–5, six of its ten values, so about 60% of eligible
        // calls play.
        if (!isPlayingSpeechSound && Time.time > lastSpeechSoundTime + 3.0f && Random.Range(0, 10) < 6) {
            // The flag is set only when a source was returned, so a dropped request blocks
            // nothing.
            if (Play3D(snd, pos, soundParent, true) != null)
                isPlayingSpeechSound = true;
        }
    }

    AudioSourceController Play3D(Sounds snd, Vector3 pos, Transform soundParent, bool isSpeechSound, bool loop = false)
    {
        if (AudioSettings.Sound) {
            // An empty pool drops the request and returns null, which caps simultaneous 3D sounds
            // at the number of queued sources.
            if (audioList.Count == 0)
                return null;

            if (snd >= Sounds.ButtonLight && (int)snd < Instance.sounds.Length && Instance.sounds[(int)snd] != null)
            {
                AudioSourceController source = Get3DAudioSource();
                return source.PlaySound3D(Instance.sounds[(int)snd], pos, soundParent, isSpeechSound, loop);
            }
        }

        return null;
    }

    /// <summary>
    /// Takes the oldest idle source, making one from the prefab if none is queued; the caller holds
    /// it until it is enqueued again.
    /// </summary>
    AudioSourceController Get3DAudioSource()
    {
        if (audioList.Count == 0) {
            CreateNewAudioSource();
        }

        return audioList.Dequeue();
    }

    void CreateNewAudioSource() {
        GameObject newSource = Instantiate(AudioSourceObject, Vector3.zero, Quaternion.identity) as GameObject;
        newSource.transform.parent = transform;
        DontDestroyOnLoad(newSource.gameObject);
        UILobbyController.Instance.dontDestroyObjects.Add(newSource);
        EnqueueAudioComponent(newSource.GetComponent<AudioSourceController>());
    }

    public void EnqueueAudioComponent(AudioSourceController newSource) {
        // Re-parents the source under the manager, including sources not created by
        // CreateNewAudioSource.
        newSource.transform.parent = transform;
        audioList.Enqueue(newSource);
    }

    /// <summary>
    /// Clears the flag and starts PlaySpeechSound's 3-second cooldown; without this call after a
    /// speech sound, no further speech plays.
    /// </summary>
    public void EndPlayingSpeechSound() {
        isPlayingSpeechSound = false;
        lastSpeechSoundTime = Time.time;
    }
}
