// Stand-in of the Facebook SDK (Facebook.Unity): no Facebook here; Init succeeds, a login is cancelled unless a test signed a user in, shares fail,
// and Graph calls fail but "/me" of a logged-in user, answered with the asked fields the test gave (id, email).
// Callbacks run on the next frame. Test hook (not Facebook's): FB.SetSignedInUser(userId, tokenString, email) makes later logins succeed as that user; null signs out.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Imitates the Facebook SDK calls the game uses, each answered through Engine.Post. Login
    /// builds the current AccessToken from the user stored by SetSignedInUser. API reads "/me"
    /// fields from that token and the stored email, and sharing always fails.
    /// </summary>
    public enum HttpMethod { GET }

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IShareResult : IResult { string PostId { get; } }

    class Result : ILoginResult, IGraphResult, IShareResult
    {
        public bool Cancelled { get; set; }
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
        /// <summary>
        /// Always null in this stub, whereas the SDK gives the shared post's id after a successful
        /// share.
        /// </summary>
        public string PostId => null;
        public static Result Failure(string error) { var r = new Result { Error = error }; r.ResultDictionary["error"] = error; return r; }
    }

    public class AccessToken
    {
        internal AccessToken(string userId, string tokenString, IEnumerable<string> permissions) { UserId = userId; TokenString = tokenString; Permissions = permissions; }
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; }
        public string TokenString { get; }
        public IEnumerable<string> Permissions { get; }
    }

    public static class FB
    {
        static string userId, token, email;
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void SetSignedInUser(string id, string tokenString, string emailAddress = null)
        {
            userId = id; token = tokenString; email = emailAddress;
            if (id == null) AccessToken.CurrentAccessToken = null;
        }

        public static void Init(Action onInitComplete = null) => Engine.Post(() => { IsInitialized = true; onInitComplete?.Invoke(); });

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            Engine.Post(() =>
            {
                var r = new Result { Cancelled = userId == null };
                if (userId != null)
                {
                    AccessToken.CurrentAccessToken = new AccessToken(userId, token, (permissions ?? Enumerable.Empty<string>()).ToList());
                    r.ResultDictionary["user_id"] = userId;
                    r.ResultDictionary["access_token"] = token;
                }
                callback?.Invoke(r);
            });
        }

        public static void API(string query, HttpMethod method, Action<IGraphResult> callback, IDictionary<string, string> formData = null) => Engine.Post(() =>
        {
            string[] parts = query.Split("?fields=");
            if (!IsLoggedIn || parts[0] != "/me") { callback?.Invoke(Result.Failure("No Graph API here: " + method + " " + query)); return; }
            var r = new Result();
            var known = new Dictionary<string, string> { ["id"] = AccessToken.CurrentAccessToken.UserId, ["email"] = email };
            foreach (string field in parts.Length > 1 ? parts[1].Split(',') : new string[0])
                if (known.TryGetValue(field, out var value) && value != null) r.ResultDictionary[field] = value;
            callback?.Invoke(r);
        });

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, Action<IShareResult> callback) =>
            Engine.Post(() => callback?.Invoke(Result.Failure("No Facebook here: " + link + " not shared")));
    }
}
