// Stand-in of the "Let's Tweet in Unity" Twitter API: no Twitter here; token requests fail and no tweet is posted.
// Test hook (not the library's): Twitter.API.SetSignedInUser(user) makes the request-token and PIN exchange succeed for that user; null clears it.
using System;
using System.Collections;
using UnityEngine;

namespace Twitter
{
    public class RequestTokenResponse
    {
        public string Token { get; internal set; }
    }

    public class AccessTokenResponse
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
        public string UserId { get; set; }
        public string ScreenName { get; set; }
    }

    public static class API
    {
        static AccessTokenResponse user;
        public static void SetSignedInUser(AccessTokenResponse signedIn) => user = signedIn;

        public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, Action<bool, RequestTokenResponse> callback)
        {
            callback(user != null, user == null ? null : new RequestTokenResponse { Token = "request:" + user.UserId });
            yield break;
        }

        public static void OpenAuthorizationPage(string requestToken) => Debug.Log("Twitter: no authorization page here for " + requestToken);

        public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, Action<bool, AccessTokenResponse> callback)
        {
            bool ok = user != null && requestToken == "request:" + user.UserId;
            callback(ok, ok ? user : null);
            yield break;
        }

        public static IEnumerator PostTweet(string text, Texture2D image, string consumerKey, string consumerSecret, AccessTokenResponse response, Action<bool> callback)
        {
            Debug.Log("Twitter: no tweet posted here: " + text);
            yield return null;
            callback(false);
        }
    }
}
