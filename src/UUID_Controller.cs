/*
 * Handles device-ID login and account linking through the PeltaVo web client. TryUUIDLogin chains
 * two posts. The first requests a generated hash and sends the stored user_id, or -1 when there is
 * none. The second logs in with that hash, saves the returned name, clears cached character prefs
 * when the name is empty and authenticates the client. ExistingLink links credentials to the
 * current UUID, stores the returned user id and then runs TryUUIDLogin again. CreateNewLink only
 * reports the result. Failures appear as red notifications and, in the branches that call it, are
 * also passed to the caller's OnFail.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using PeltaVo = EraDB;

public class UUID_Controller {
    public static List<string> errors = new List<string>(new string[] { "Wrong password/account combination", "Account not found", "Invalid email address", "Password too small or too long", "Email already in use", "Servers are not publicly available at this time" });

    public static void CreateNewLink(string name, string password, int type, Action<string> OnSuccess, Action<string> OnFail) {
        Action<HTTP.Request> NewLinkResponse;
        GameUI.LoadScreen.Instance.On("Creating new link...");

        string url = "https://api.game-service.example/users/uuid/update";

        string json = JsonConvert.SerializeObject(new UUIDAccountLinkRequest(name, password, PeltaVo.GameDatabase.CurrentUUID, type));

        NewLinkResponse = delegate(HTTP.Request hResp)
        {
            if (hResp.exception == null)
            {
                // Success needs an OK status and a body containing the substring "uccess", which
                // matches both "Success" and "success".
                if (hResp.response.message == "OK" && hResp.response.Text.Contains("uccess"))
                {
                    OnSuccess(hResp.response.Text);
                    Debug.Log(hResp.response.Text);
                }
                else
                {
                    // In this branch neither callback runs: the failure is shown only as a
                    // notification, and the load screen is hidden.
                    string message = string.Empty;

                    // An empty body produces a generic no-response message instead of being parsed
                    // as an error.
                    if (hResp.response.Text != string.Empty)
                    {
                        ErrorResponse errorResponse = ErrorResponse.Of(hResp.response);

                        message = "Acct Linking Failed..." + errorResponse.errorMessage;
                    }
                    else
                    {
                        message = "Acct Linking Failed... no response";
                    }

                    UINotification.Add(message, Color.red);
                    Debug.Log(message);
                    GameUI.LoadScreen.Instance.Off();
                }
            }
            else
            {
                // Here OnFail is called, but the load screen shown at the start is not turned off.
                string message = "Acct Linking Failed..." + hResp.exception.Message;

                UINotification.Add(message, Color.red);
                Debug.Log(message);
                OnFail(hResp.exception.Message);
            }
        };

        PeltaVo.GameDatabase.Post(url, json, NewLinkResponse, false, false);
    }

    public static void ExistingLink(string name, string password, int type, Action<string> OnSuccess, Action<string> OnFail)
    {
        // A null or empty password returns before any load screen or request, and neither callback
        // runs.
        if (password == null || password.Length < 1)
            return;

        string url = "https://api.game-service.example/users/uuid/link";
        Action<HTTP.Request> Response;
        GameUI.LoadScreen.Instance.On("Logging in....");

        string json = JsonConvert.SerializeObject(new UUIDAccountLinkRequest(name, password, PeltaVo.GameDatabase.CurrentUUID, type));

        Response = delegate(HTTP.Request hResp)
        {
            if (hResp.exception == null)
            {
                if (hResp.response.message == "OK")
                {
                    UserIdResponse userIDResponse = JsonConvert.DeserializeObject<UserIdResponse>(hResp.response.Text);
                    Debug.Log(hResp.response.Text);

                    // Storing the id means the TryUUIDLogin call below sends it in the generate
                    // request instead of -1.
                    PlayerPrefs.SetInt("user_id", userIDResponse.userId);

                    // retry login
                    TryUUIDLogin(OnSuccess, OnFail);
                }
                else
                {
                    ErrorResponse errorResponse = ErrorResponse.Of(hResp.response);

                    string message = "Acct Linking Failed..." + errorResponse.errorMessage;

                    UINotification.Add(message, Color.red);
                    Debug.Log(message);
                    OnFail(hResp.response.Text);
                }
            }
            else
            {
                string message = "Acct Linking Failed..." + hResp.exception.Message;

                UINotification.Add(message, Color.red);
                Debug.Log(message);
                OnFail(hResp.exception.Message);
            }
        };

        PeltaVo.GameDatabase.Post(url, json, Response, false, false);
    }

    public static void TryUUIDLogin(Action<string> OnSuccess, Action<string> OnFail)
    {
        // PlayerPrefs.GetInt returns 0 when the key is absent, so a device with no saved id takes
        // the -1 branch.
        int userId = PlayerPrefs.GetInt("user_id");

        string UUIDJson;

        if (userId > 0)
        {
            UUIDJson = JsonConvert.SerializeObject(new UUIDGenerateRequest(userId));
        }
        else
        {
            UUIDJson = JsonConvert.SerializeObject(new UUIDGenerateRequest(-1));
        }

        DoRequest("https://api.game-service.example/uuid/generate", UUIDJson, "Retrieving login data...", new Action<string>((success) => {

            // The hash from the first reply feeds both the login body and the later Auth call.
            UUID_Response uuid = JsonConvert.DeserializeObject<UUID_Response>(success);

            string UUIDLoginJson;

            if (userId > 0)
            {
                UUIDLoginJson = JsonConvert.SerializeObject(new UUIDLogin(uuid.hash, userId));
            }
            else
            {
                UUIDLoginJson = JsonConvert.SerializeObject(new UUIDLogin(uuid.hash, -1));
            }
            
            DoRequest("https://api.game-service.example/users/uuid", UUIDLoginJson, "Registering device...", new Action<string>((registerSuccess) => {

                AccountResponse acctResponse = JsonConvert.DeserializeObject<AccountResponse>(registerSuccess);

                // A null or empty name is stored as an empty string.
                PlayerPrefs.SetString("playerAlias", string.IsNullOrEmpty(acctResponse.name) ? string.Empty : acctResponse.name);

                // if they aren't in a character, reset player prefs
                if (string.IsNullOrEmpty(acctResponse.name))
                {
                    PlayerPrefs.DeleteKey("name");
                    PlayerPrefs.DeleteKey("class_text");
                    PlayerPrefs.DeleteKey("class_id");
                    PlayerPrefs.DeleteKey("char_id");
                }

                PeltaVo.GameDatabase.Auth(acctResponse.user_id.ToString(),
                    acctResponse.key,
                    uuid.hash,
                    acctResponse.name);

                // OnSuccess receives the text of the first reply (the hash request), not the text
                // of the register reply.
                OnSuccess(success);

            }), new Action<string>((registerFail) => {
                OnFail(registerFail);
            }));
        }), new Action<string>((fail) => {
            OnFail(fail);
        }));
    }
    public static void DoRequest(string address, string request, string info, Action<string> OnSuccess, Action<string> OnFail)
    {
        GameUI.LoadScreen.Instance.OnBar(info, -1, -1);
        
        Action<HTTP.Request> SendResponse;

        SendResponse = delegate(HTTP.Request resp)
        {
            if (resp.exception == null)
            {
                // On OK the load screen is left on here; only the failure paths hide it.
                if (resp.response.message == "OK")
                {
                    OnSuccess(resp.response.Text);
                }
                else
                {
                    ErrorResponse errorResponse = ErrorResponse.Of(resp.response);

                    // On a non-OK reply OnFail receives the status message, not the parsed error
                    // body, and only when that message is non-empty. The load screen is hidden
                    // either way.
                    if (!string.IsNullOrEmpty(resp.response.message))
                    {
                        OnFail(resp.response.message);
                    }

                    GameUI.LoadScreen.Instance.Off();
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(resp.exception.Message))
                {
                    OnFail(resp.exception.Message);
                }
                GameUI.LoadScreen.Instance.Off();
            }
        };

        // Unlike the two link posts, this post passes true for both trailing flags.
        PeltaVo.GameDatabase.Post(address, request, SendResponse, true, true);
    }
}
