/*
 * Keeps one persistent controller across scenes that drives sign-in. Awake ends any current
 * session, subscribes to EraDB.OnUnAuth and starts the version check. When the server accepts the
 * version, a UUID login runs, and its success either finishes account linking or loads characters.
 * Status 426 shows the recommended-update panel and 410 the required one. Other failures are
 * logged to Crittercism, and the app quits 10 seconds later, except when the error body cannot be
 * parsed. The time since Awake can be sent to Mixpanel as the lobby loading time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UTNotifications;
using GameUI;
using GameUI.ServerNotification;

public class LoginSceneController : MonoBehaviour
{
    [SerializeField]
    bool _enforceVersion = true;

    private EraDB GameDatabase;
    private static LoginSceneController _instance = null;
    public static LoginSceneController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LoginSceneController>();
            }
            return _instance;
        }
    }

    private float _loginStartTime;
    public VersionNumber versionNum;

    [SerializeField]
    Text _statusLabel;

    [SerializeField]
    private UIBadVersionPanel _badVersionPanel;

    private bool _isInit;

    private void Awake()
    {
        // A second copy destroys itself before subscribing to anything, keeping the instance found
        // first.
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this);

        UILobbyController.Instance.dontDestroyObjects.Add(this.gameObject);

        GameDatabase = EraDB.GameDatabase;
        GameDatabase.EndSession();
        EraDB.OnUnAuth += SignInAgain;

        UTNotifications.Manager.Instance.Initialize(false, 0, false);
        // Starting point for the Duration sent by SendEventForLoadingTime.
        _loginStartTime = Time.realtimeSinceStartup;
        CheckVersion();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDestroy()
    {
        // Only the kept instance subscribed, so only it unsubscribes; the cached reference is
        // cleared so Instance searches again.
        if (_instance == this)
        {
            _instance = null;
            EraDB.OnUnAuth -= SignInAgain;
        }
    }

    // A log out (EndSession) signs in again from the version check, as at the start.
    void SignInAgain()
    {
        UIHeroCustomizeMenu.Instance.isLoggedIn = false;
        CheckVersion();
    }

    public void OnUUID_LoginSuccess(string success)
    {
        // Marked logged in before choosing the path, so both branches run with isLoggedIn true.
        UIHeroCustomizeMenu.Instance.isLoggedIn = true;
        if (UIHeroCustomizeMenu.Instance.breakForLinking)
        {
            LoadScreen.Instance.Off();
            MainLobbyView.Instance().OnUUIDRegistered(); // for the special case, complete registration
        }
        else
        {
            UIHeroCustomizeMenu.Instance.LoadCharacters(true);
        }
    }

    public void OnUUID_LoginFail(string fail)
    {
        
    }
    public void CheckVersion()
    {
        if (!_enforceVersion)
        {
            UUID_Controller.TryUUIDLogin(OnUUID_LoginSuccess, OnUUID_LoginFail);
            return;
        }
        LoadScreen.Instance.OnBar("Checking app version...", 1, -1);
        VersionRequest request = new VersionRequest(versionNum.Version);
        string jsonRequest = JsonConvert.SerializeObject(request);
        // The callback picks one of four paths: status 200 continues the login, 426 or 410 shows
        // an update panel, other statuses read an error body, and a transport exception logs and
        // quits.
        GameDatabase.Post("https://api.game-service.example/version", jsonRequest, delegate (HTTP.Request respH)
        {
            if (respH.exception == null)
            {
                // Hides the loading bar, opens the main menu, then starts UUID login.
                if (respH.response.status == 200)
                {
                    LoadScreen.Instance.Off();
                    UIHeroCustomizeMenu.Instance.PlayNowMainMenu();
                    UUID_Controller.TryUUIDLogin(OnUUID_LoginSuccess, OnUUID_LoginFail);
                }
                else if (respH.response.status == 426)// wrong versiom
                {
                    LoadScreen.Instance.Off();
                    _badVersionPanel.ShowPanelRecommended();
                }
                else if (respH.response.status == 410)// wrong versiom
                {
                    LoadScreen.Instance.Off();
                    _badVersionPanel.ShowPanelRequired();
                }
                else
                {
                    try
                    {
                        // If the body is not valid ErrorResponse JSON, the catch below shows a
                        // restart message and no quit is scheduled.
                        ErrorResponse versionResponse = JsonConvert.DeserializeObject<ErrorResponse>(respH.response.Text);
                        string logError = "Version checking failed! " + versionResponse.errorMessage;
                        Crittercism.LogHandledException(new Exception("User version request failed with API-generated error message:" + logError + ", device info" + EraDB.GetDeviceInfo()));

                        //Last Resort Quit Callback
                        StartCoroutine(ExtensionMethods.DoAfterSeconds(10f, delegate(){ Application.Quit(); }));

                    }
                    catch (Exception e)
                    {
                        LoadScreen.Instance.OnBar("Server down, please restart your app...", 1, -1);
                    }
                }
            }
            else
            {
                // There is no response here, so only the exception message is logged before the
                // delayed quit.
                string logError = "Failed to get Version response from API! Error = " + respH.exception.Message;
                Crittercism.LogHandledException(new Exception("User version request failed with API-generated error message:" + logError));

                //Last Resort Quit Callback
                StartCoroutine(ExtensionMethods.DoAfterSeconds(10f, delegate(){ Application.Quit(); }));
            }
        }, true, true);
    }
    
    /// <summary>
    /// Static but reads _instance, so the controller must still exist. Example: Awake at 2.0 s and
    /// a call at 9.5 s send Duration 7.5.
    /// </summary>
    public static void SendEventForLoadingTime()
    {
        Dictionary<string, object> properties = new Dictionary<string, object> {
            { "Duration", Time.realtimeSinceStartup - _instance._loginStartTime }
        };
        Mixpanel.SendEvent("LobbyLoadingTime", properties);
    }
}
