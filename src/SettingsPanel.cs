using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

/// <summary>
/// The settings lobby screen: the sound, music and notification toggles, the account options (linked or not) and the
/// bug report dialog.
/// </summary>
public class SettingsPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _linkedAccountOptions;
    [SerializeField]
    private GameObject _notLinkedAccountOptions;
    [SerializeField]
    private BugReportDialog _bugReportDialog;
    [SerializeField]
    private Toggle _soundToggle;
    [SerializeField]
    private Toggle _musicToggle;
    [SerializeField]
    private Toggle _notificationToggle;

    void Start()
    {
        // The toggles show the stored options and set them when switched.
        _soundToggle.isOn = Options.Sounds;
        _musicToggle.isOn = Options.Music;
        _notificationToggle.isOn = Options.Notification;
        _soundToggle.onValueChanged.AddListener(on => Options.Sounds = on);
        _musicToggle.onValueChanged.AddListener(on => Options.Music = on);
        _notificationToggle.onValueChanged.AddListener(on => Options.Notification = on);
    }

    /// <summary>
    /// Asks the server whether this device's account is linked and shows the matching options.
    /// </summary>
    public void CheckLinkedUUID()
    {
        EraDB.GameDatabase.Get(EraDB.UUIDLinkedCheckAddress, (HTTP.Request resp) =>
        {
            if (resp.exception == null && resp.response.message == "OK")
            {
                LinkedCheckGetResponse linked = JsonConvert.DeserializeObject<LinkedCheckGetResponse>(resp.response.Text);
                ShowAccountOptions(linked.hasUUID == "true");
            }
            else
            {
                Debug.LogWarning("Linked account check failed! " + (resp.exception != null ? resp.exception.Message : resp.response.Text));
            }
        }, false);
    }

    /// <summary>
    /// After a successful link: the account is linked now.
    /// </summary>
    public void SwitchAccountOptions()
    {
        ShowAccountOptions(true);
    }

    public void ShowBugReportDialog(bool show)
    {
        _bugReportDialog.gameObject.SetActive(show);
    }

    private void ShowAccountOptions(bool linked)
    {
        EraDB.GameDatabase.UpdateLinkedStatus(linked);
        _linkedAccountOptions.SetActive(linked);
        _notLinkedAccountOptions.SetActive(!linked);
    }
}
