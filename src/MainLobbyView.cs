/*
 * Drives the lobby's main tabs, where each toggle index pairs with the screen at the same index in
 * _lobbyScreenList and the same LobbyScreenType value. Activate hides the current screen, shows
 * the chosen one and records it in _activeScreen. On start the first tab opens, and tabs 1 to 4
 * stay locked unless the hasCharacter preference is true.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainLobbyView : MonoBehaviour {
    /// <summary>
    /// Holds the first instance whose Awake ran, and is cleared in OnDestroy only when that same
    /// instance goes.
    /// </summary>
    private static MainLobbyView _instance = null;

    [SerializeField]
    private List<LobbyToggle> _lobbyMainToggles = new List<LobbyToggle>();

    [SerializeField]
    private List<GameObject> _lobbyScreenList = new List<GameObject>();

    /// <summary>
    /// Starts at the enum's zero value, so the first Activate hides screen 0 before showing the
    /// chosen one.
    /// </summary>
    private LobbyScreenType _activeScreen;

    void Awake() {
        if (_instance == null) {
            _instance = this;
        } else if (_instance != this) {
            // A second lobby view destroys its whole GameObject, so the first one stays the
            // singleton.
            Destroy(gameObject);
            return;
        }
    }

    private void Start() {
        // set setter toggle button
        _lobbyMainToggles[0].isOn = true;
        _lobbyMainToggles[0].OnToggle(true);
        ManualScreenSelect(0);

        // Tab 0 is already selected by this point, so screen 0 is open even when the other tabs
        // get locked.
        if (!PlayerPrefsX.GetBool("hasCharacter", false)) {
            DisableOnNoChar();
        } else {
            EnableAllButtons();
        }
    }

    void OnDestroy() {
        if (_instance == this) { _instance = null; }
    }




    #region SETTINGS PANEL CALLBACKS
    public void OnUUIDRegistered() {
        // Assumes the screen at index 4 carries a SettingsPanel.
        _lobbyScreenList[4].GetComponent<SettingsPanel>().CheckLinkedUUID();
    }
    #endregion

    





    #region SCREEN CONTROLLER

    public void ManualScreenSelect(int typeInt) {
        if (_lobbyMainToggles[typeInt].interactable) {
            _lobbyMainToggles[typeInt].isOn = true;
            Activate(typeInt);
        }
    }

    public void Activate(int typeInt) {

        // Clicks on locked tabs are ignored, and the current screen stays shown.
        if (_lobbyMainToggles[typeInt].interactable) { 
            int prevActiveScreen = (int)_activeScreen;
            _lobbyScreenList[prevActiveScreen].SetActive(false);

            // HACK FIX, for scrollview bug when previously inactive
            if (prevActiveScreen != typeInt) {
                // For example, going from screen 0 to screen 2 fades screen 2 in over 0.6 seconds,
                // while reselecting the current screen only reactivates it.
                UILobbyController.Instance.StartCoroutine(_lobbyScreenList[typeInt].gameObject.FadeIn(0.6f));

            } else {
                _lobbyScreenList[typeInt].SetActive(true);
            }


            _activeScreen = (LobbyScreenType)typeInt;

            // Any screen other than index 0 turns the hero inventory camera off.
            if ((int)_activeScreen != 0) {
                GameUI.UIHeroInventory.Instance.SetCam(false);
            }
        }
    }

    public void Activate(LobbyScreenType type) {
        
        int index = (int)type;
        Activate(index);
    }

    void HideAll() {
        for (int a = 0; a < _lobbyScreenList.Count; a++) {
            if (a != 1) { _lobbyScreenList[a].SetActive(false); } // leave out main screen
        }
    }
    #endregion

    #region BUTTON ENABLER AND DISABLER

    /// <summary>
    /// Needs at least five toggles, and toggle 0 stays usable.
    /// </summary>
    public void DisableOnNoChar() {
        _lobbyMainToggles[1].interactable = false;
        _lobbyMainToggles[2].interactable = false;
        _lobbyMainToggles[3].interactable = false;
        _lobbyMainToggles[4].interactable = false;
    }

    public void EnableAllButtons() {
        for (int a = 0; a < _lobbyMainToggles.Count; a++ ) {
            _lobbyMainToggles[a].interactable = true;
        }
    }

    #endregion

    #region SINGLETON PATTERN


    public static bool Exists() {
        // True when the cached instance is set or any MainLobbyView is found in the scene.
        return !(_instance == null && FindObjectOfType<MainLobbyView>() == null);
    }

    public static MainLobbyView Instance() {
        if (!Exists()) {
            Debug.LogError("MainLobbyView singleton object not found! Make sure you have added the object in the UI Canvas!");
        }
        return _instance;
    }

    public static GameObject GetScreenGameObject(LobbyScreenType screenType) {
        return Instance()._lobbyScreenList[(int)screenType];
    }
    #endregion
}
