// Stand-in for the Facebook SDK (Facebook.Unity): one stand-in account signs in; settings FB_USER_ID, FB_USER_NAME, FB_USER_EMAIL;
// the request dialog picks the friends in the setting FB_INVITE_FRIENDS; a sign-in fails with the setting FB_LOGIN_ERROR.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }
    public interface IShareResult : IResult { string PostId { get; } }

    class Result : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IAppRequestResult, IShareResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }
        public string PostId { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public string UserId { get; private set; }

        internal static AccessToken Issue(IEnumerable<string> permissions)
        {
            return new AccessToken
            {
                TokenString = "fbtoken-" + Guid.NewGuid().ToString("N") + "|" + FB.Setting("FB_USER_ID", "100000000000001"),
                ExpirationTime = DateTime.Now.AddDays(60),
                Permissions = permissions.ToList(),
                UserId = FB.Setting("FB_USER_ID", "100000000000001"),
            };
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        internal static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        /// <summary>
        /// onHideUnity and authResponse are ignored in this stub; the Facebook SDK calls
        /// onHideUnity when it covers or uncovers the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse) { Init(onInitComplete); }

        public static void Init(InitDelegate onInitComplete = null)
        {
            // Here initialization finishes at once, with onInitComplete running before Init
            // returns; the SDK calls it later, once it is ready.
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>
        /// This only prints; the SDK reports an app activation to Facebook.
        /// </summary>
        public static void ActivateApp() { Debug.Log("FB: ActivateApp"); }

        /// <summary>Signs in the stand-in account, granting what was asked on top of what it had; with the setting FB_LOGIN_ERROR, answers that error instead, as when Facebook fails.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback = null)
        {
            string error = Setting("FB_LOGIN_ERROR", "");
            if (error != "")
            {
                EngineLoop.NextFrame(() => { if (callback != null) callback(new Result { Error = error, RawResult = "{\"error\":\"" + error + "\"}" }); });
                return;
            }
            var granted = new HashSet<string>(permissions ?? new string[0]);
            if (AccessToken.CurrentAccessToken != null) granted.UnionWith(AccessToken.CurrentAccessToken.Permissions);
            // No dialog is shown here: the token is made locally, whereas the SDK asks the user.
            AccessToken.CurrentAccessToken = AccessToken.Issue(granted);
            var result = new Result { AccessToken = AccessToken.CurrentAccessToken, RawResult = "{\"access_token\":\"" + AccessToken.CurrentAccessToken.TokenString + "\"}" };
            EngineLoop.NextFrame(() => { if (callback != null) callback(result); });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        /// <summary>Answers "me" queries with the signed-in account's JSON.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var result = new Result();
            // The method is ignored, and only queries starting with "me" are answered; the SDK
            // sends any Graph API request.
            if (!IsLoggedIn) result.Error = "No access token";
            else if (!query.StartsWith("me")) result.Error = "Unsupported query";
            else
            {
                var me = new Dictionary<string, object>
                {
                    { "id", AccessToken.CurrentAccessToken.UserId },
                    { "name", Setting("FB_USER_NAME", "Stand-in User") },
                    { "email", Setting("FB_USER_EMAIL", "fb.user@example.com") },
                };
                result.ResultDictionary = me;
                result.RawResult = Newtonsoft.Json.JsonConvert.SerializeObject(me);
            }
            EngineLoop.NextFrame(() => callback(result));
        }

        /// <summary>Answers the ids it was given (or, with none, those picked in the dialog: the setting FB_INVITE_FRIENDS, ids separated by commas), or none.</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // message, filters, excludeIds, maxRecipients, data and title are ignored here; the
            // SDK shows them in its request dialog.
            string[] ids = (to ?? Setting("FB_INVITE_FRIENDS", "").Split(',', StringSplitOptions.RemoveEmptyEntries)).ToArray();
            var result = new Result { RequestID = Guid.NewGuid().ToString("N"), To = ids };
            result.RawResult = Newtonsoft.Json.JsonConvert.SerializeObject(new { request = result.RequestID, to = ids });
            EngineLoop.NextFrame(() => { if (callback != null) callback(result); });
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            // No dialog opens and every share answers with a new post id; the title, description
            // and photo are ignored.
            var result = new Result { PostId = Guid.NewGuid().ToString("N") };
            result.RawResult = "{\"postId\":\"" + result.PostId + "\"}";
            Debug.Log("FB: shared " + contentURL);
            EngineLoop.NextFrame(() => { if (callback != null) callback(result); });
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                var result = new Result();
                if (IsLoggedIn) AccessToken.CurrentAccessToken = AccessToken.Issue(AccessToken.CurrentAccessToken.Permissions);
                else result.Error = "No access token";
                result.AccessToken = AccessToken.CurrentAccessToken;
                EngineLoop.NextFrame(() => { if (callback != null) callback(result); });
            }
        }
    }
}
