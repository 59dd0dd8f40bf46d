/*
 * Links the signed-in player's club to a Facebook identity and keeps the Facebook session usable.
 * CheckConnected is the entry point: it fails at once with no club, succeeds at once when the user
 * already uses Facebook, and otherwise asks the player to join, which leads into Connect. Connect
 * runs the Login coroutine on the GameManager instance, then sends the Facebook user id, the
 * encrypted token and stored auth details to the server through ConnectAccounts. Failures reported
 * by Login or ConnectAccounts go through RefreshUserAndCheckConnected, which reloads the user and
 * still reports success if the club turns out to have a Facebook id. Callers receive failure
 * reasons as short strings such as "no_club", "not_logged", "cancelled", "failed_FB" and
 * "connection_fail".
 */
#pragma warning disable CS0016

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Facebook.Unity;

using RenneVo.Tools;

public class FacebookConnect
{
    /// <summary>
    /// Refresh compares the token's remaining seconds against this: with 1200 seconds left the
    /// token is kept, and with 600 left a refresh is requested.
    /// </summary>
    private const int FbTokenExpirationRefresh = 900;   //Refresh the token when less than 15 minutes (900 seconds) remain

    /// <summary>
    /// Yields null while GameManager does not exist or has no user, so callers can treat null as
    /// "no club" before touching GameManager.instance.user.
    /// </summary>
    private static PClub club
    {
        get
        {
            if (!GameManager.exists || GameManager.instance.user == null)
            {
                return null;
            }
            return GameManager.instance.user.club;
        }
    }

    /// <summary>
    /// additionalPermission is forwarded to Login so it is added to the requested read permissions.
    /// </summary>
    public static void CheckConnected(Action onConnected, Action<string> onFailedConnect, string additionalPermission = "")
    {
        if (club == null)
        {
            onFailedConnect("no_club");
            return;
        }

        if (GameManager.instance.user.IsUsingFacebook)
        {
            onConnected();
            return;
        }

        if (GameManager.instance.user.IsUsingFacebook)
        {
            GameManager.instance.StartCoroutine(Login((fbLoginResult) =>
            {
                if (FB.IsLoggedIn)
                {
                    onConnected();
                }
                else
                {
                    onFailedConnect("not_logged");
                }
            }, onFailedConnect, additionalPermission));
        }
        else
        {
            // The cancel handler ignores its argument and reports "cancelled"; the join handler
            // shows a loading screen and starts Connect with the same callbacks.
            GameManager.ShowShare(LanguageManager.Get("ask_join_fb"),
                                  LanguageManager.Get("notif_ask_join_fb"),
                                  LanguageManager.Get("cancel"),
                                  LanguageManager.Get("join"),
                                  (obj) => { onFailedConnect("cancelled"); },
                                  () => {
                                      GameManager.ShowLoadingWithoutSafety();
                                      Connect(onConnected, onFailedConnect);
                                  });
        }
    }

    public static bool IsConnected()
    {
        // Being connected is judged only by the club holding a non-empty facebookId, not by the
        // SDK session, which is what lets RefreshUserAndCheckConnected notice a link already made
        // on the server.
        return club != null && !string.IsNullOrEmpty(club.facebookId);
    }

    public static void Connect(Action onConnected, Action<string> onFailedConnect)
    {
        Debug.Log("FBConnect: Start Connect");
        // Login is an iterator and this class is not a MonoBehaviour, so the coroutine is started
        // on the GameManager instance.
        GameManager.instance.StartCoroutine(Login((fbLoginResult) =>
        {
            if (FB.IsLoggedIn)
            {
                Debug.Log("FBConnect: Logged In - Try Connecting: " + fbLoginResult.AccessToken.UserId);
                // The server links the Facebook user id from the login token to the club; the
                // returned club replaces the user's club, and onConnected runs from the success
                // message's callback.
                ConnectAccounts(fbLoginResult.AccessToken.UserId, (club) =>
                {
                    GameManager.instance.user.UpdateUserClub(club);
                    GameManager.ShowMessage(LanguageManager.Get("success_fb_join"),
                                            LanguageManager.Get("notif_success_fb_join"),
                                            LanguageManager.Get("continue"),
                                            string.Empty,
                                            string.Empty,
                                            (obj) => { onConnected(); });
                },
                (failReason) =>
                {
                    RefreshUserAndCheckConnected(failReason, onConnected, onFailedConnect);
                });
            }
            else
            {
                Debug.Log("FBConnect: No Logged");
                onFailedConnect("not_logged");
            }
        }, (fail) =>
        {
            // A failed login logs out any live SDK session before the user data is checked again.
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            RefreshUserAndCheckConnected(fail, onConnected, onFailedConnect);
        }));
    }

    /// <summary>
    /// Gives a failure a second chance: the user is reloaded and, whether the reload succeeds or
    /// fails, the outcome rests on IsConnected. For example, if the join call failed but the club
    /// now has a facebookId, onConnected runs; otherwise failReason is passed on unchanged.
    /// </summary>
    private static void RefreshUserAndCheckConnected(string failReason, Action onConnected, Action<string> onFailedConnect)
    {
        GameManager.ShowLoading();
        GameManager.instance.user.RefreshData((success) =>
        {
            Debug.LogFormat("FBConnect: User Refresh 1 Success? {0} - FacebookId: {1}", success, GameManager.instance.user.club.facebookId);
            if (IsConnected())
            {
                onConnected();
            }
            else
            {
                onFailedConnect(failReason);
            }
        },
        false,
        false,
        (body) =>
        {
            Debug.LogFormat("FBConnect: User Refresh 2 Success? False - FacebookId: {0}", GameManager.instance.user.club.facebookId);
            if (IsConnected())
            {
                onConnected();
            }
            else
            {
                onFailedConnect(failReason);
            }
        });
    }

    /// <summary>
    /// Requests public_profile and email plus one optional extra permission, skipped when empty or
    /// already listed, initialising the SDK first if needed. onFail gets "failed_FB" on cancel,
    /// error or no session; onSuccess gets the raw result.
    /// </summary>
    public static IEnumerator Login(Action<ILoginResult> onSuccess, Action<string> onFail, string additionalPermission = "")
    {
        Debug.Log("FBConnect: Attempting login with FB");
        ILoginResult fbLoginResult = null;

        var permissions = new List<string>()
        { 
            "public_profile",
            "email",
        };

        if (!string.IsNullOrEmpty(additionalPermission) 
            && !permissions.Contains(additionalPermission))
        {
            permissions.Add(additionalPermission);
        }

        if (!FB.IsInitialized)
        {
            FB.Init();
            Debug.Log("FBConnect: Init");
        }
        FB.LogInWithReadPermissions(permissions, result => fbLoginResult = result);

        // The SDK answers through a callback, so the coroutine checks once per frame until
        // fbLoginResult is set; it does not finish until the callback fires.
        while (fbLoginResult == null)
        {
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("FBConnect: Login attempt made and result returned. Error:\n" + fbLoginResult.Error);
        if (fbLoginResult == null ||
            fbLoginResult.Cancelled ||
            !string.IsNullOrEmpty(fbLoginResult.Error) ||
            !FB.IsLoggedIn)
        {
            if (fbLoginResult != null)
            {
                onFail("failed_FB");
            }
            fbLoginResult = null;
            yield break;
        }

        // success
        onSuccess(fbLoginResult);
    }

    // https://developers.facebook.com/docs/facebook-login/access-tokens/expiration-and-extension
    public static IEnumerator Refresh(Action onSuccess, Action<string> onFail)
    {
        // Requires a current access token. With more than 900 seconds left onSuccess runs at once;
        // otherwise a mobile token refresh is requested and awaited frame by frame.
        var timeRemainingSeconds = (float)(AccessToken.CurrentAccessToken.ExpirationTime - DateTime.Now).TotalSeconds;
        if (timeRemainingSeconds > FbTokenExpirationRefresh)
        {
            Debug.LogFormat("Access Token still valid for {0} secs", timeRemainingSeconds);
            onSuccess?.Invoke();
            yield break;
        }
        Debug.Log("Already Logged in. Attempting FB Token Refresh");
        IAccessTokenRefreshResult fbRefreshResult = null;
        FB.Mobile.RefreshCurrentAccessToken(result => fbRefreshResult = result);
        while (fbRefreshResult == null)
        {
            yield return new WaitForEndOfFrame();
        }
        // Only a non-empty error string counts as failure; any other refresh result is treated as
        // success.
        if (!string.IsNullOrEmpty(fbRefreshResult.Error))
        {
            onFail("failed_FB");
            yield break;
        }
        onSuccess?.Invoke();
    }

    /// <summary>
    /// Asks the Graph API for the current user's id, name and email and parses the raw JSON into
    /// FBID; on a parse exception it logs and still calls onSuccess with a default FBID, so callers
    /// must check its fields.
    /// </summary>
    public static void GetCredentials(Action<FBID> onSuccess)
    {
        FB.API("me?fields=id,name,email", HttpMethod.GET, fbresult =>
        {
            try
            {
                FBID fbID = JsonUtility.FromJson<FBID>(fbresult.RawResult);
                onSuccess(fbID);

            }
            catch
            {
                Debug.LogError("Failed to get Facebook Credentials");
                onSuccess(new FBID());
            }
        });
    }

    /// <summary>
    /// Sends a PUT to the join endpoint with the stored encrypted password and email, the
    /// AES-encrypted token string and the Facebook id. Only a body that parses as a PClub with
    /// IsValid true reaches onSuccess; every other outcome shows an error and calls onFail with
    /// "connection_fail".
    /// </summary>
    public static Coroutine ConnectAccounts(string facebookId, Action<PClub> onSuccess, Action<string> onFail)
    {
        var authDetails = AuthManager.GetUserDetails();

        // Doubled braces in the format string produce the literal JSON braces around the fields.
        var jsonData = string.Format("{{\"password\": \"{0}\",\"socialProviderToken\": \"{1}\",\"socialProviderId\":\"{2}\",\"authProviderId\":\"facebookJoin\",\"email\":\"{3}\"}}", 
        authDetails.encPw, 
        AESEncryption.EncryptText(AccessToken.CurrentAccessToken.TokenString),
        facebookId,
        authDetails.email);

        return HTTPCall.APIPut("pusers/authentication/join", jsonData, (success, headers, body) =>
        {
            if (success)
            {
                try
                {
                    PClub club = JsonUtility.FromJson<PClub>(body);
                    if (club.IsValid)
                    {
                        onSuccess(club);
                    }
                    else
                    {
                        GameManager.ShowErrorException(LanguageManager.Get("failed_fb_join"), null, body, "defaultErrorMessage", errorCode: "NoIdentity");
                        onFail("connection_fail");
                    }
                }
                catch (Exception e)
                {
                    GameManager.ShowErrorException(LanguageManager.Get("failed_fb_join"), e, body, "defaultErrorMessage");
                    onFail("connection_fail");
                }
            }
            else
            {
                GameManager.ShowError(LanguageManager.Get("failed_fb_join"), body);
                onFail("connection_fail");
            }
        });
    }
}
