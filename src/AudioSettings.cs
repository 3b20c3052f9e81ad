/*
 * Keeps the sound and music on/off flags in a singleton that survives scene loads. The first
 * AudioSettings to wake claims the static instance, reads both flags from PlayerPrefs and applies
 * the music mute, while later copies destroy themselves. The static properties go through
 * Instance(), which creates a carrier GameObject when needed, and each setter writes to
 * PlayerPrefs and saves at once.
 */
using UnityEngine;


public class AudioSettings : MonoBehaviour
{
    private const string soundPrefKey = "Sound";
    private const string musicPrefKey = "Music";
    private bool soundSettings;
    private bool musicSettings;
    [SerializeField]
    private SoundPoolObj _poolObjPrefab;
    private Pool _soundPool;
    private bool _isInit;
    /// <summary>
    /// Singleton.
    /// </summary>
    private static AudioSettings _instance = null;

    
    public static bool Sound
    {
        get
        {
            return Instance().soundSettings;
        }
        set
        {
            // Saved at once rather than on quit, so each change reaches PlayerPrefs storage before
            // the in-memory flag is updated.
            PlayerPrefsX.SetBool(soundPrefKey, value);
            PlayerPrefs.Save();
            Instance().soundSettings = value;
        }
    }

    public static bool Music
    {
        get
        {
            return Instance().musicSettings;
        }
        set
        {
            PlayerPrefsX.SetBool(musicPrefKey, value);
            PlayerPrefs.Save();
            Instance().musicSettings = value;
            // Mute follows the new flag, so setting Music to false calls MusicAsset.SetMute(true).
            Instance().SetMusic();
        }
    }

    public static Pool SoundPool
    {
        get { return Instance()._soundPool; }
    }

    private void Awake() 
    {
        if (!_isInit)
        {
            // The first instance to wake wins, and _instance is set before Load so that the
            // property setters Load calls reach this object instead of creating another.
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
                Load();
                SetMusic();
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _isInit = true;
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        { 
            _instance = null; 
        }
    }

    private void Load()
    {
        // Missing keys default to true, so a first run starts with sound and music on.
        Sound = PlayerPrefsX.GetBool(soundPrefKey, true);
        Music = PlayerPrefsX.GetBool(musicPrefKey, true);

    }

    private void PopulateSoundList()
    {
    }

    private void SetMusic()
    {
        MusicAsset.SetMute(!Music);
    }

    /// <summary>
    /// Returns true if the AudioSettings object already exists in the scene.
    /// Falls back to searching the scene, so it's relatively slow.
    /// </summary>
    public static bool Exists()
    {
        return (_instance != null || FindObjectOfType<AudioSettings>() != null);
    }

    /// <summary>
    /// Gets the instance of AudioSettings. If none exists in the scene,
    /// a new game object carrying one is created.
    /// </summary>
    private static AudioSettings Instance()
    {
        if (!Exists())
        {
            // AddComponent runs Awake straight away, which registers the new component as
            // _instance.
            return AudioSettings.Instantiate();
        }
        return _instance;
    }

    private static AudioSettings Instantiate()
    {
        GameObject g = new GameObject("AudioSettings");
        return g.AddComponent<AudioSettings>();
    }
}
