/*
 * Changes the account password. The update handler needs the old password and the first new
 * password to have text, and the two new-password fields to match; otherwise it shows a red
 * notification. When the checks pass, it posts only the new and current passwords to the current
 * user's endpoint. Success shows a notification and hides the dialog, while failures show one and
 * keep the dialog open. The link callbacks hide the load screen and close the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class PasswordEraDialog : MonoBehaviour {

    [SerializeField]
    private InputField _oldPasswordInputField;

    [SerializeField]
    private InputField _passwordInputField1;

    [SerializeField]
    private InputField _passwordInputField2;

    [SerializeField]
    private SettingsPanel _settingsPanel;
    // Use this for initialization
    void Awake () {

    }

    // Update is called once per frame
    void Update () {

    }

    /// <summary>
    /// The second new field needs no empty check, because it must equal the first field, which
    /// already has text. For example, "abc" and "abd" fail the match and show the warning.
    /// </summary>
    public void OnUpdatePassEraClicked() {
        if (!(string.IsNullOrEmpty(_oldPasswordInputField.text) || string.IsNullOrEmpty(_passwordInputField1.text) || !_passwordInputField1.text.Equals(_passwordInputField2.text))) {
            
            UpdateAccountPass();
        } else {
            var msg = "Passwords are not equal or values are missing!";
            UINotification.Add(msg, Color.red);
        }
    }

    private void UpdateAccountPass() {
        
        //Send details to server and on successful completion open next screen and load new data
        UpdateUserRequest request = new UpdateUserRequest();
        // Both new fields are equal at this point, so sending the second field's text is the same
        // as sending the first.
        request.new_pass = _passwordInputField2.text;
        request.current_pass = _oldPasswordInputField.text;
        // With nulls ignored, email is left out and only new_pass and current_pass reach the
        // server.
        var ser = JsonConvert.SerializeObject(request, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        // As in the email dialog, "$" is replaced with the current user ID to form the endpoint.
        EraDB.GameDatabase.Post("https://api.game-service.example/users/$".Replace("$", EraDB.GameDatabase.CurrentUserID + ""), ser, (HTTP.Request resp) => {
            if (resp.exception == null) {
                if (resp.response.message == "OK") {
                    var msgu = "Succesfully updated pass";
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

    public void OnLinkSuccessful(string success) {
        var msg = "Linking Successful! " + success;
        GameUI.LoadScreen.Instance.Off();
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
