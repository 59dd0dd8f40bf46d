/*
 * Registers and logs in players by email or Facebook, turning backend responses into PAuth objects
 * or error codes. Passwords and Facebook tokens go out through AESEncryption.EncryptText, and the
 * encrypted password and the Facebook id are stored on the returned PAuth. Login(PAuth) reuses
 * that object while its credentials are far from expiry and otherwise replays the matching login
 * from its stored fields.
 */
using System;
using System.Text;
using UnityEngine;

public class LoginHTTPCalls {

    /// <summary>
    /// Seconds. Cached auth is reused only when its expiration is more than this far ahead: with
    /// 1200 s left it is reused, and with 600 s left a new login is made.
    /// </summary>
    const int TokenExpirationRefresh = 900;//15 min

    public static void RegisterEmail(string email, string password, Action<PAuth> onSuccess, Action<int, string> onFail) {
        // The encrypted form is stored on PAuth and later passed to LoginEmail, so a re-login
        // never needs the plain password.
        string encPw = AESEncryption.EncryptText(password);
        string param = string.Format("{{\"authProviderId\": \"password\",\"email\": \"{0}\",\"password\": \"{1}\"}}", JsonEscape(email), JsonEscape(encPw));
        HTTPCall.APIPut("pusers", param,      //api/v6/pusers
        (bool success, System.Collections.Generic.Dictionary<string, string> headers, string body) => {
            if (success) {
                try {
                    PAuth auth = JsonUtility.FromJson<PAuth>(body);
                    auth.encPw = encPw;
                    Debug.Log("Registered Email");
                    // Exceptions thrown by onSuccess are caught below and reported as onFail(0,
                    // body).
                    onSuccess(auth);
                } catch (Exception e) {
                    Debug.LogException(e);
                    onFail(0, body);
                }
            } else {
                ErrorResponse response = null;
                try {
                    // A body that does not parse as an ErrorResponse reaches the catch and is
                    // reported as code 0 with an empty body.
                    response = JsonUtility.FromJson<ErrorResponse>(body);
                    onFail(response.errorCode, body);
                } catch (Exception e) {
                    onFail(0, string.Empty);
                }
            }
        });
    }

    /// <summary>
    /// encPw must already be encrypted; it is sent as is and copied onto the new PAuth.
    /// </summary>
    public static Coroutine LoginEmail(string email, string encPw, Action<PAuth> onSuccess, Action<int, string> onFail) {
        string param = string.Format("{{\"authProviderId\": \"password\",\"email\": \"{0}\",\"password\": \"{1}\"}}", JsonEscape(email), JsonEscape(encPw));
        return Login(param, encPw, string.Empty, onSuccess, onFail);
    }
    public static Coroutine LoginFacebook(string facebookId, Action<PAuth> onSuccess, Action<int, string> onFail) {
        // facebookId is not sent. The body carries the encrypted current access token, and the id
        // is only stored on the resulting PAuth.
        string param = string.Format("{{\"authProviderId\": \"facebook\",\"socialProviderToken\": \"{0}\"}}", JsonEscape(AESEncryption.EncryptText(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString)));
        return Login(param, string.Empty, facebookId, onSuccess, onFail);
    }

    public static Coroutine Login(PAuth currentAuth, Action<PAuth> onSuccess, Action<int, string> onFail) {
        if (currentAuth == null) {
            Debug.LogError("Tried to login with null pAuth.");
            // A null auth fails at once with code 0 and returns no coroutine.
            onFail(0,"np_auth");
            return null;
        }
        DateTime expire = new DateTime();
        // An expiration that does not parse falls through to a fresh login.
        if (DateTime.TryParse(currentAuth.sqsCredentials.expiration, out expire)) {
            if ((expire - DateTime.Now).TotalSeconds > TokenExpirationRefresh) {
                Debug.Log("Firebase and SQS Tokens NOT expiring soon");
                onSuccess(currentAuth);
                return null;
            }
        }

        // An empty fbId marks an email account.
        if (string.IsNullOrEmpty(currentAuth.fbId)) {
            return LoginEmail(currentAuth.email, currentAuth.encPw, onSuccess, onFail);
        } else {
            return LoginFacebook(currentAuth.fbId, onSuccess, onFail);
        }
    }

    private static Coroutine Login(string param, string encPw, string fbId, Action<PAuth> onSuccess, Action<int, string> onFail) {
        return HTTPCall.APIPut("pusers/authentication/login", param,//api/v6/pusers/authentication/login
        (bool success, System.Collections.Generic.Dictionary<string, string> headers, string body) => {
            // Shared by the success and error analytics events; fbId decides the sign_up_method
            // value.
            System.Collections.Generic.Dictionary<string, string> analytics = new System.Collections.Generic.Dictionary<string, string>() {
                { "sign_up_method",string.IsNullOrEmpty(fbId) ? "password": "facebook"},
                { "facebookId",fbId}
            };
            
            if (success) {
                try {
                    PAuth auth = JsonUtility.FromJson<PAuth>(body);
                    // Stores the credentials on the new PAuth so a later Login(PAuth) can replay
                    // this login.
                    auth.encPw = encPw;
                    auth.fbId = fbId;
                    Debug.LogFormat("Logged in FbID:{0}", fbId);

                    FirebaseAnalyticsController.FirebaseLogEvent("login", analytics);

                    onSuccess(auth);
                } catch (Exception e) {
                    Debug.LogException(e);
                    onFail(0, body);
                }
            } else {
                ErrorResponse response = null;
                try {
                    response = JsonUtility.FromJson<ErrorResponse>(body);
                    // The error event gets errorCode added; a body that does not parse skips the
                    // event and reports code 0.
                    analytics.Add("errorCode",response.errorCode.ToString());

                    FirebaseAnalyticsController.FirebaseLogEvent("loginError", analytics);

                    onFail(response.errorCode, body);
                } catch (Exception e) {
                    onFail(0, string.Empty);
                }
            }
        });
    }

    /// <summary>
    /// Same escaping as HTTPCall.JsonEscape.
    /// </summary>
    private static string JsonEscape(string s) {
        if (s == null) return null;
        StringBuilder sb = new StringBuilder(s.Length);
        foreach (char ch in s) {
            if (ch == '"') { sb.Append("\\\""); }
            else if (ch == '\\') { sb.Append("\\\\"); }
            else if (ch < 0x20) { sb.Append("\\u").Append(((int)ch).ToString("x4")); }
            else { sb.Append(ch); }
        }
        return sb.ToString();
    }

}
