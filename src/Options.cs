/*
 * Keeps one persistent Options object that stores the notification preference in PlayerPrefs and
 * forwards sound and music flags to AudioSettings. Awake registers the first instance, marks it to
 * survive scene loads and loads the saved preference, while later copies destroy themselves.
 * Instance() creates an Options object on demand, so the static Notification property works before
 * any scene object exists.
 */
using UnityEngine;
using Era.Domain;

public class Options : MonoBehaviour {

    private const string notificationPrefKey = "Notification";

    private static Options _instance = null;
    private bool _isInit = false;
    private bool _notification;

    public static bool Sounds {
        get {
            // Without AudioSettings the flags read as false and writes are dropped.
            if(AudioSettings.Exists()) return AudioSettings.Sound;
            return false;
        }
        set{
            if(AudioSettings.Exists()) AudioSettings.Sound = value;
        }
    }

    public static bool Music {
        get {
            if(AudioSettings.Exists()) return AudioSettings.Music;
            return false;
        }
        set {
            if(AudioSettings.Exists()) AudioSettings.Music = value;
        }
    }
    
    public static bool Notification {
        get {
            return Instance()._notification;
        }
        set {
            // Writes and saves the preference before caching it, so the stored value survives
            // restarts.
            PlayerPrefsX.SetBool(notificationPrefKey, value);
            PlayerPrefs.Save();
            Instance()._notification = value;
        }
    }

    void Awake() {
        if (!_isInit) {
            if(_instance == null) {
                _instance = this;
                DontDestroyOnLoad (gameObject);
                UILobbyController.Instance.dontDestroyObjects.Add(gameObject);
                Load();
            }
            else if(_instance != this) {
                Destroy(gameObject);
                return;
            }
            _isInit = true;
        }
    }
        	
    void OnDestroy() {
        if(_instance == this) {
            _instance = null;
        }
    }

    private void Load() {
        // Defaults to true when no preference is saved, and assigning through the setter also
        // writes it back.
        Notification = PlayerPrefsX.GetBool(notificationPrefKey,true);
    }

    public static bool Exists() {
            return _instance != null || FindObjectOfType<Options>() != null;
    }
    public static Options Instance() {
        // A new Options object is created only when no Options instance or object is found.
        if(!Exists()) return Instantiate ();
        return _instance;
    }
    static private Options Instantiate() {
        GameObject go = new GameObject ("Options");
        return go.AddComponent<Options>();
    }
}
