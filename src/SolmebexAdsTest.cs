/*
 * Test scene component whose button handlers append the name of each action to an on-screen Text.
 * On start it logs a few FixtureStatus parses. Other handlers run Facebook login, a Facebook share
 * or local-user authentication, and their results are written to the same Text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SolmebexAdsTest : MonoBehaviour
{
    [SerializeField]
    private Text text;
    
    private void Start()
    {
        text.text = string.Empty;

        // Each result of parsing a status string is written to the console.
        Debug.Log(EnumsHelper.TryParse<FixtureStatus>("1st_half"));        
        Debug.Log(EnumsHelper.TryParse<FixtureStatus>("2nd_half"));
        Debug.Log(EnumsHelper.TryParse<FixtureStatus>("overtime"));

        Debug.Log(EnumsHelper.TryParse<FixtureStatus>("asd").Value);
    }

    public void ShowVideo()
    {
        Log("Show Video Ad");
    }

    public void ShowBanner()
    {
        Log("Show Banner");
    }
    public void HideBanner()
    {
        Log("Hide Banner");
    }
    public void ShowInterstital()
    {
        Log("Show Interstitial");
    }

    public void Log(string str)
    {
        // Every entry starts with a newline, so the text begins with a blank line after the first
        // log.
        text.text += "\n" + str;
    }

    public void FacebookLogin()
    {
        Log("Start Login");

        StartCoroutine(LogInToFacebookAsync((callback) =>
        {
            Log("Login Returned: " + callback);
        }));
    }

    public void FacebookStartInvite()
    {
        Log("Start Invite");
    }

    public void FacebookStartShare()
    {
        Log("Start Share");
        FacebookShare.instance.StartShare(FacebookShare.Reasons.ChallengeWin);
    }

    public void LoginLocalUser()
    {
        Log("Start Local User Login");
        // The Social API reports success and an optional error string, and the error line appears
        // only when it is non-empty.
        Social.localUser.Authenticate((bool success, string error) =>
        {
            Log("Local User Login: " + success);
            if (!string.IsNullOrEmpty(error))
            {
                Log("E: " + error);
            }
        });
    }

    /// <summary>
    /// Initialises the SDK if needed, then takes one of two paths. A session that has
    /// public_profile and does not expire within five minutes gets its token refreshed; anything
    /// else is logged out and logged in again. Either failure reports failed_FB and a success
    /// reports "authentication next". Each wait polls the result once per frame with no timeout.
    /// </summary>
    public IEnumerator LogInToFacebookAsync(System.Action<string> callback)
    {
        if (!Facebook.Unity.FB.IsInitialized)
        {
            // ActivateApp runs from the init callback; the loop below just waits for
            // IsInitialized.
            Facebook.Unity.FB.Init(() => { Facebook.Unity.FB.ActivateApp(); });

            while(!Facebook.Unity.FB.IsInitialized)
            {
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("Facebook Initialisation in Login Manager");
        }

        System.DateTime later = System.DateTime.Now.AddMinutes(5);

        Debug.Log("IS LOGGED IN? " + Facebook.Unity.FB.IsLoggedIn);

        if (Facebook.Unity.FB.IsLoggedIn && FacebookPermissions.HasPermissionNoConnect(FacebookPermissions.Permission.PublicProfile)
            && Facebook.Unity.AccessToken.CurrentAccessToken.ExpirationTime.CompareTo(later) >= 0)
        {
            Debug.Log("Already Logged in. Attempting FB Token Refresh");

            Facebook.Unity.IAccessTokenRefreshResult fbRefreshResult = null;
            Facebook.Unity.FB.Mobile.RefreshCurrentAccessToken((result) => { fbRefreshResult = result; });

            while (fbRefreshResult == null)
            {
                yield return new WaitForEndOfFrame();
            }

            if (!string.IsNullOrEmpty(fbRefreshResult.Error))
            {
                Debug.LogError("Failed FB Token Refresh");
                callback("failed_FB");
                yield break;
            }
        }
        else
        {
            Debug.Log("Attempting login with FB");

            Facebook.Unity.ILoginResult fbLoginResult = null;
            List<string> permissions = new List<string>() { "public_profile, email" };
            // Logging out first means the login below starts from a fresh session.
            Facebook.Unity.FB.LogOut();

            Facebook.Unity.FB.LogInWithReadPermissions(permissions, (result) => { fbLoginResult = result; });

            while (fbLoginResult == null)
            {
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("Login attempt made and result returned. Result:\n" + fbLoginResult.RawResult);

            // An error, or still not being logged in after the result arrives, ends the coroutine
            // after reporting failed_FB.
            if ((fbLoginResult != null && !string.IsNullOrEmpty(fbLoginResult.Error)) || !Facebook.Unity.FB.IsLoggedIn)
            {
                if (fbLoginResult != null)
                {
                    callback("failed_FB");
                }

                fbLoginResult = null;
                yield break;
            }
        }

        // Reached only after a successful token refresh or login.
        callback("authentication next");
    }

}
