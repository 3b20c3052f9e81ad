/*
 * Changes the account email. Once both the email and current-password fields have text, it posts
 * an UpdateUserRequest holding only those two values to the current user's endpoint on the game
 * service. Success shows a notification and hides the dialog. A failure shows a notification and
 * leaves the dialog open. The link callbacks turn off the shared load screen and close the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class EmailEraDialog : MonoBehaviour {

    [SerializeField]
    private InputField _emailInputField;

    [SerializeField]
    private InputField _passwordInputField;

    [SerializeField]
    private SettingsPanel _settingsPanel;
    // Use this for initialization
    void Awake () {

    }

    // Update is called once per frame
    void Update () {

    }

    public void OnUpdateEmailEraClicked() {
        if (!(string.IsNullOrEmpty(_emailInputField.text) || string.IsNullOrEmpty(_passwordInputField.text))) {
            
            UpdateAccountEmail();
        }
    }

    private void UpdateAccountEmail() {
        
        //Send details to server and on successful completion open next screen and load new data
        UpdateUserRequest request = new UpdateUserRequest();
        request.email = _emailInputField.text;
        request.current_pass = _passwordInputField.text;
        // NullValueHandling.Ignore drops every request member left null, such as new_pass, so the
        // server receives only email and current_pass.
        var ser = JsonConvert.SerializeObject(request, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        // The "$" placeholder becomes the current user ID, so an ID of 42 gives ".../users/42".
        // Appending "" turns the ID into a string.
        EraDB.GameDatabase.Post("https://api.game-service.example/users/$".Replace("$", EraDB.GameDatabase.CurrentUserID + ""), ser, (HTTP.Request resp) => {
            if (resp.exception == null) {
                if (resp.response.message == "OK") {
                    var msgu = "Succesfully updated email";
                    UINotification.Add(msgu, Color.green);
                    this.gameObject.SetActive(false);
                }
                else {
                    // Error
                    var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                    var msgu = "Error! " + errorResponse.errorMessage;
                    UINotification.Add(msgu, Color.red);
                }
            }
            else {
                var msgu = "Error." + resp.exception.Message;
                UINotification.Add(msgu, Color.red);
            }
        });
    }
    public void OnCancelClicked() {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the global load screen, shows a fixed success notification colored from a hex string,
    /// then closes this dialog through OnCancelClicked.
    /// </summary>
    public void OnLinkSuccessful(string success) {
        var msg = "Linking Successful! " + success;
        GameUI.LoadScreen.Instance.Off();
        UINotification.Add("Linking account successfull.", ExtensionMethods.ColorFromHex("69AA66FF"));
        OnCancelClicked();
    }

    public void OnLinkFailed(string fail) {
        var msg = "Linking Failed! " + fail;
        GameUI.LoadScreen.Instance.Off();
        OnCancelClicked();
    }

}
