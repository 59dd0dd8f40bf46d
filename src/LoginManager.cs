/*
 * Drives account sign-in: email registration and login, login through the Facebook SDK, restoring
 * a saved session, platform social sign-in and logout. Restoring reads saved details from
 * AuthManager. If they hold a Facebook id it reruns the Facebook flow, otherwise it reruns the
 * email login with the stored encrypted password, and either result goes to
 * AuthManager.ProcessAuth. The Facebook flow runs as a coroutine on GameManager's instance: it
 * initialises the SDK if needed, refreshes or re-obtains the token, then sends the Facebook id to
 * LoginHTTPCalls. Logout signs out, resets tutorials, deletes local cache files and deletes the
 * GameManager.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoginManager
{
    public void CheckLoginState(Action<int, string> onFail)
    {
        PAuth pAuth = AuthManager.GetUserDetails();
        if (pAuth != null)
        {
            if(!string.IsNullOrEmpty(pAuth.fbId))
            {
                RefreshFBToken(AuthManager.ProcessAuth, onFail);
            }
            else
            {
                RefreshToken(pAuth, AuthManager.ProcessAuth, onFail);
            }
        }
        else
        {
            // Every failure this class raises itself uses error code 0.
            onFail(0, "not logged");
        }
    }

    public void Register(string email, string pw, Action<PAuth> onSuccess, Action<int, string> onFail)
    {
        // Checked before ShowLoading, so these early failures never open the overlay.
        if (string.IsNullOrEmpty(email))
        {
            onFail(0, "email is required");
            return;
        }
        else if (string.IsNullOrEmpty(pw))
        {
            onFail(0, "password is required");
            return;
        }

        GameManager.ShowLoading();

        LoginHTTPCalls.RegisterEmail(email, pw, (PAuth auth) =>
        {
            onSuccess(auth);
            return;
        },
        (int errorCode, string body) =>
        {
            onFail(errorCode, body);
            return;
        });
    }

    public void Login(string email, string pw, Action<PAuth> onSuccess, Action<int, string> onFail)
    {
        GameManager.ShowLoading();

        // RefreshToken later sends the stored encPw as it is, without encrypting it again.
        LoginHTTPCalls.LoginEmail(email, AESEncryption.EncryptText(pw), onSuccess, onFail);
    }

    void RefreshToken(PAuth p, Action<PAuth> onSuccess, Action<int, string> onFail)
    {
        LoginHTTPCalls.LoginEmail(p.email, p.encPw, onSuccess, onFail);
    }

    public void LoginFacebook(Action<PAuth> onSuccess, Action<int, string> onFail)
    {
        GameManager.ShowLoading();
        // Unlike RefreshFBToken, this shows the loading overlay first and does not return the
        // coroutine.
        GameManager.instance.StartCoroutine(LoginFacebookAsync(onSuccess, onFail));
    }

    public Coroutine RefreshFBToken(Action<PAuth> onSuccess, Action<int, string> onFail)
    {
        return GameManager.instance.StartCoroutine(LoginFacebookAsync(onSuccess, onFail));
    }

    System.Collections.IEnumerator LoginFacebookAsync(Action<PAuth> onSuccess, Action<int, string> onFail)
    {
        if (!FB.IsInitialized)
        {
            FB.Init(() => {
                FB.ActivateApp();
            }, null, null);
            // Init's callback can arrive later, so the coroutine polls once per frame until the
            // SDK reports it is initialised.
            while (!FB.IsInitialized)
            {
                yield return new WaitForEndOfFrame();
            }
            Debug.Log("Facebook Initialisation in Login Manager");
        }

        // Tokens expiring within five minutes count as due: a token with three minutes left takes
        // the fresh login branch instead of Refresh.
        DateTime later = System.DateTime.Now.AddMinutes(5);
        Debug.Log("IS LOGGED IN? " + FB.IsLoggedIn);
        if (FB.IsLoggedIn && FacebookPermissions.HasPermissionNoConnect(FacebookPermissions.Permission.PublicProfile))
        {
            if (AccessToken.CurrentAccessToken.ExpirationTime.CompareTo(later) >= 0)
            {
                string failReason = string.Empty;
                // Failures arrive only through the callback, so failReason stays empty on success
                // and is checked once the inner coroutine has finished.
                yield return GameManager.instance.StartCoroutine(FacebookConnect.Refresh(null, fail => failReason = fail));
                if (!string.IsNullOrEmpty(failReason))
                {
                    Debug.LogError("Failed FB Token Refresh");
                    onFail(0, failReason);
                    yield break;
                }
            }
            else
            {
                string failReason = string.Empty;
                yield return GameManager.instance.StartCoroutine(FacebookConnect.Login(result =>
                {
                }, fail => failReason = fail, string.Empty));
                if (!string.IsNullOrEmpty(failReason))
                {
                    Debug.LogError("Failed FB Login");
                    onFail(0, failReason);
                    yield break;
                }
            }
        }
        else
        {
            string failReason = string.Empty;
            // Used when the user is not logged in or lacks the public profile permission.
            yield return GameManager.instance.StartCoroutine(FacebookConnect.Login(result =>
            {
            }, fail => failReason = fail, string.Empty));
            if (!string.IsNullOrEmpty(failReason))
            {
                Debug.LogError("Failed FB Login");
                onFail(0, failReason);
                yield break;
            }
        }

        // Reached only when no step above failed; the Facebook id is passed on to the server login
        // with the original callbacks.
        FacebookConnect.GetCredentials(
            fbId =>
            {
                LoginHTTPCalls.LoginFacebook(fbId.id, onSuccess, onFail);
            }
        );
    }

    void FacebookLogout()
    {
        if(FB.IsLoggedIn)
            FB.LogOut();
    }

    public void LoginLocalUser()
    {
        // The result is only logged; nothing here depends on it.
        Social.localUser.Authenticate(
            (bool success, string error) =>
            {
                if (success)
                {
                    Debug.Log("Logged in Social LocalUser");
                }
                else
                {
                    Debug.LogError("Failed to login on Social LocalUser" + "\n" + error);
                }
            });
    }

    public void Logout()
    {
        FacebookLogout();

        // One try covers every delete, so an exception skips the remaining ones while
        // GameManager.Delete still runs; File.Delete does not throw for a missing file.
        try
        {
            TutorialManager.instance.RestartTutorials();
            System.IO.File.Delete(Application.persistentDataPath + "/logo.pmb");
            System.IO.File.Delete(Application.persistentDataPath + "/cc.pmb");
            System.IO.File.Delete(Application.persistentDataPath + "/lc.pmb");
            System.IO.File.Delete(Application.persistentDataPath + "/ev.pmb");
            System.IO.File.Delete(Application.persistentDataPath + "/u.pmb");
        }
        catch (Exception e)
        {
            Debug.LogError("Error while logging out" + "\n" + e);
        }

        GameManager.Delete();
    }
}
