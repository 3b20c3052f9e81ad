/*
 * Holds serialized references to the Facebook, Era and cancel buttons and to the settings panel.
 * Its lifecycle methods and click handlers have empty bodies, so clicking these buttons does
 * nothing here.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class LinkAccountDialog : MonoBehaviour {

    [SerializeField]
    private Button _facebookButton;

    [SerializeField]
    private Button _eraButton;

    [SerializeField]
    private Button _cancelButton;

    [SerializeField]
    private SettingsPanel _settingsPanel;
    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }

    public void OnFacebookClicked() {
    }

    public void OnEraClicked() {
    }

    public void OnCancelClicked() {
    }
}
