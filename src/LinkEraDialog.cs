/*
 * Links the current game session to an account using a username and password. On wake it fills in
 * the username from the database's current user name when one exists. Both link actions need both
 * fields to have text, and both hand the credentials to UUID_Controller with 1 as the third
 * argument. One action creates a new link and the other attaches to an existing one. The two
 * success callbacks differ in where the player ends up, and failure only hides the load screen and
 * closes the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class LinkEraDialog : MonoBehaviour {

    private EraDB GameDatabase;

    [SerializeField]
    private InputField _usernameInputField;

    [SerializeField]
    private InputField _passwordInputField;

    public List<string> errors = new List<string> {"Wrong password/account combination", "Account not found", "Invalid email address", "Password too small or too long", "Email already in use",
    "Servers are not publicly available at this time"};

    [SerializeField]
    private Button _linkEraButton;

    [SerializeField]
    private Button _cancelButton;

    [SerializeField]
    Text _statusLabel;

    [SerializeField]
    private SettingsPanel _settingsPanel;
    // Use this for initialization
    void Awake () {
        // Caches the EraDB.GameDatabase instance for the name check below.
        this.GameDatabase = EraDB.GameDatabase;
        // When a name is known, the field is filled and its interactable state is left as set up.
        // Only when there is no name is the field explicitly made editable.
        if (this.GameDatabase.CurrentUserName != null) {
            _usernameInputField.text = this.GameDatabase.CurrentUserName;
        }else {
            _usernameInputField.interactable = true;
        }

    }

    // Update is called once per frame
    void Update () {

    }

    public void OnForgotPassword() {
        Application.OpenURL("https://www.game-service.example/lost-password");
    }

    public void OnLinkEraClicked() {
        if (!(string.IsNullOrEmpty(_usernameInputField.text) || string.IsNullOrEmpty(_passwordInputField.text))) {
            
            CreateNewLink();
        }
    }

    public void OnExistingLink() {
        if (!(string.IsNullOrEmpty(_usernameInputField.text) || string.IsNullOrEmpty(_passwordInputField.text))) {
            
            ExistingLink();
        }
    }
    public void CreateNewLink() {
        // The Facebook dialog passes 2 in this third position. Success goes to OnLinkSuccessful,
        // which also refreshes the settings panel's account options.
        UUID_Controller.CreateNewLink(_usernameInputField.text, _passwordInputField.text, 1, OnLinkSuccessful, OnLinkFailed);        
    }

    /// <summary>
    /// The existing-link path reports success to OnLinkSuccessfulMainMenu instead of
    /// OnLinkSuccessful.
    /// </summary>
    public void ExistingLink() {
        UUID_Controller.ExistingLink(_usernameInputField.text, _passwordInputField.text, 1, OnLinkSuccessfulMainMenu, OnLinkFailed);        
    }

    public void OnCancelClicked() {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the notification and hides the load screen. Then it refreshes the main menu account
    /// options with true and starts play from the main menu before closing.
    /// </summary>
    public void OnLinkSuccessfulMainMenu(string success) {
        var msg = "Linking Successful! " + success;
        UINotification.Add("Linking account successfull.", ExtensionMethods.ColorFromHex("69AA66FF"));
        GameUI.LoadScreen.Instance.Off();
        GameUI.UIHeroCustomizeMenu.Instance.UpdateMainMenuAccountOptions(true);
        GameUI.UIHeroCustomizeMenu.Instance.PlayNowMainMenu();
        OnCancelClicked();
    }

    public void OnLinkSuccessful(string success) {
        var msg = "Linking Successful! " + success;
        GameUI.LoadScreen.Instance.Off();
        GameUI.UIHeroCustomizeMenu.Instance.UpdateMainMenuAccountOptions(true);
        _settingsPanel.SwitchAccountOptions();
        UINotification.Add("Linking account successfull.", ExtensionMethods.ColorFromHex("69AA66FF"));
        OnCancelClicked();
    }

    /// <summary>
    /// A failed link shows no notification; it only hides the load screen and closes the dialog.
    /// </summary>
    public void OnLinkFailed(string fail) {
        var msg = "Linking Failed! " + fail;
        GameUI.LoadScreen.Instance.Off();
        OnCancelClicked();
    }

}
