/*
 * Collects a bug report subject and message and posts them to the game service's bug endpoint as
 * JSON, together with the session's current UUID and user ID. The send handler goes ahead only
 * when both fields have text. The dialog hides itself before the request starts. Every response
 * path then shows a notification and asks the settings panel to hide the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class BugReportDialog : MonoBehaviour {

    [SerializeField]
    private InputField _subjectInputField;

    [SerializeField]
    private InputField _messageInputField;

    [SerializeField]
    private Button _sendButton;

    [SerializeField]
    private Button _cancelButton;

    [SerializeField]
    private SettingsPanel _settingsPanel;

    public void OnSendClicked() {
        // If either field is null or empty, the click is dropped silently and no notification is
        // shown.
        if (!(string.IsNullOrEmpty(_subjectInputField.text) || string.IsNullOrEmpty(_messageInputField.text))) {
            SendReport();
        }
    }


    public void SendReport() {
        // Deactivating the dialog first takes its Send button out of reach while the request is
        // running.
        this.gameObject.SetActive(false);
        var ser = JsonConvert.SerializeObject(new BugReport(_subjectInputField.text, _messageInputField.text, EraDB.GameDatabase.CurrentUUID, EraDB.GameDatabase.CurrentUserID));
        EraDB.GameDatabase.Post("https://api.game-service.example/game/bug", ser, (HTTP.Request resp) => {
        if (resp.exception == null) {
            // A reply whose message is not "OK" is an error, and its body is parsed as an
            // ErrorResponse.
            if (resp.response.message == "OK") {
                string msgu = "Support Request! Thank you for your assistance...";
                UINotification.Add(msgu, Color.green);
                OnCancelClicked();
            }else {
                // Error
                var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                var msgu = "Bug Report Failed! " + errorResponse.errorMessage;
                UINotification.Add(msgu, Color.red);
                OnCancelClicked();
            }
        }else {
            var msgu = "Bug Report Failed! " + resp.exception.Message;
            UINotification.Add(msgu, Color.red);
            OnCancelClicked();
        }
        });
    }
    public void OnCancelClicked() {
        _settingsPanel.ShowBugReportDialog(false);
    }
    

}
