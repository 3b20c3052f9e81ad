/*
 * Links the game account to Facebook through the Facebook Unity SDK. Both entry points need the
 * SDK to be initialized; if it is not, they only call FB.Init and the click ends there. After
 * login, the new-link path sets a flag and fetches the player's profile. The profile callback then
 * creates the link through UUID_Controller and afterwards sends the Facebook email as the account
 * email. The existing-link path links straight from the access token. Both paths pass 2 as the
 * third argument and build their credentials from the token's user ID and token string.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Facebook.Unity;

public class LinkFacebookDialog : MonoBehaviour {

    [SerializeField]
    private SettingsPanel _settingsPanel;

    public void OnLinkEraClicked() {
        // When the SDK is not initialized, no login is attempted; FB.Init runs and the player has
        // to click again.
        if (FB.IsInitialized) {
            // Asks for public profile, email and friends read permissions. The email permission is
            // what lets FetchProfileCallback find an "email" key.
            var permissions = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(permissions, AuthCallback);
        }else {
            FB.Init();
            
        }
    }

    public void OnExistingLink() {
        if (FB.IsInitialized) {
            var permissions = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(permissions, AuthCallbackExisting);
            
        }else {
            FB.Init();
        }
    }

    /// <summary>
    /// The login result itself is not inspected. CreateNewFacebookLink checks FB.IsLoggedIn
    /// instead, so a cancelled or failed login leads to nothing.
    /// </summary>
    private void AuthCallback(ILoginResult result) {
        CreateNewFacebookLink();
    }

    /// <summary>
    /// Gates FetchProfileCallback, which creates a link from the profile result only while this is
    /// true.
    /// </summary>
    private bool creatingNewFacebookLink;
    
    private void CreateNewFacebookLink() {
        if (FB.IsLoggedIn) {
            this.FetchFBProfile();
            this.creatingNewFacebookLink = true;    
        } else {
            //Do not log in
        }
    }


    private void AuthCallbackExisting(ILoginResult result) {
        CreateExistingFacebookLink();
    }
    
    private void CreateExistingFacebookLink() {
        if (FB.IsLoggedIn) {
            var accessToken = AccessToken.CurrentAccessToken;
            // The Facebook user ID is the account name and "fb:" + user ID + ":" + token string is
            // the password. For example, user 123 with token abc gives "fb:123:abc".
            UUID_Controller.ExistingLink(accessToken.UserId, "fb:" + accessToken.UserId + ":" + accessToken.TokenString, 2, OnLinkSuccessfulMainMenu, OnLinkFailed);    
        } else {
            //Do not log in
        }
    }

    public void OnCancelClicked() {
        gameObject.SetActive(false);
    }

    public void OnLinkSuccessful(string success) {
        var msg = "Linking Successful! " + success;
        UINotification.Add("Linking account successfull.", ExtensionMethods.ColorFromHex("69AA66FF"));
        GameUI.LoadScreen.Instance.Off();
        GameUI.UIHeroCustomizeMenu.Instance.UpdateMainMenuAccountOptions(true);
        _settingsPanel.SwitchAccountOptions();
        OnCancelClicked();
    }

    public void OnLinkSuccessfulMainMenu(string success) {
        var msg = "Linking Successful! " + success;
        UINotification.Add("Linking account successfull.", ExtensionMethods.ColorFromHex("69AA66FF"));
        GameUI.LoadScreen.Instance.Off();
        GameUI.UIHeroCustomizeMenu.Instance.UpdateMainMenuAccountOptions(true);
        GameUI.UIHeroCustomizeMenu.Instance.PlayNowMainMenu();
        OnCancelClicked();
    }

    /// <summary>
    /// Adds 100 of CurrencyType.RUBY through CurrencyManager, passing false as the third argument.
    /// </summary>
    private void GiveRubies() {
        CurrencyManager.AddCurrency(CurrencyType.RUBY, 100, false);
    }


    /// <summary>
    /// A failed link shows no notification; it only hides the load screen and closes the dialog.
    /// </summary>
    public void OnLinkFailed(string fail) {
        var msg = "Linking Failed! " + fail;
        GameUI.LoadScreen.Instance.Off();
        OnCancelClicked();
    }

    private void FetchFBProfile() {
        
        // Sends a Graph API GET for the signed-in user's first name, last name and email, with no
        // extra parameters. The answer arrives in FetchProfileCallback.
        FB.API("/me?fields=first_name,last_name,email", HttpMethod.GET, this.FetchProfileCallback, new Dictionary<string, string>());
    }
    private void FetchProfileCallback(IGraphResult result) {
        
        if (this.creatingNewFacebookLink) {
            // ResultDictionary is cast to Dictionary<string,object>. Its "email" entry is read
            // only later, inside the success lambda.
            var data = ((Dictionary<string,object>)result.ResultDictionary);

            var accessToken = AccessToken.CurrentAccessToken;
            // This password has no "fb:" prefix when creating the link. The prefixed form is sent
            // later as current_pass when the email is updated.
            var password = accessToken.UserId + ":" + accessToken.TokenString;

            // Once linked, sends the Facebook email as the account email (its current password is the
            // Facebook one the link makes). This requires the email permission, or the "email" key is
            // missing from the result.
            UUID_Controller.CreateNewLink(EraDB.GameDatabase.CurrentUserID.ToString(), password, 2, s => { OnLinkSuccessful(s); UpdateAccountEmail(data["email"].ToString(), "fb:" + password); }, OnLinkFailed);
        }
    }

    /// <summary>
    /// Builds the same request as the email dialog: only email and current_pass, with nulls left
    /// out. It posts to the user endpoint keyed by the current user ID and hides this dialog on
    /// success.
    /// </summary>
    private void UpdateAccountEmail(string email, string password) {
        //Send details to server and on successful completion open next screen and load new data
        UpdateUserRequest request = new UpdateUserRequest();
        request.email = email;
        request.current_pass = password;
        var ser = JsonConvert.SerializeObject(request, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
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
    /// <summary>
    /// Reads the local CurrencyManager.Ruby count and posts it, wrapped in a TestSetRubyRequest, to
    /// the test set-rubies endpoint. No response path shows a notification.
    /// </summary>
    public void AddExtraRubies() {
        int rubies = CurrencyManager.Ruby;
        var ser = JsonConvert.SerializeObject(new TestSetRubyRequest(rubies));
        EraDB.GameDatabase.Post("https://api.game-service.example/test/setrubies", ser, (HTTP.Request resp) => {
        if (resp.exception == null) {
            if (resp.response.message == "OK") {
                string msgu = "Testing! Set ruby successful! " + resp.response.Text;
            }else {
                // Error
                string msgu = "Testing! Set ruby failed! " + resp.response.Text;
            }
        }else {
            string msgu = "Testing! Set ruby failed!  " + resp.exception.Message;
        }
        });
    }
}
