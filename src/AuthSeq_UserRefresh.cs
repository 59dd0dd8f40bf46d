/*
 * Refreshes the signed-in user's data, using components that Execute adds to a GameObject that
 * Instantiate parents under the auth manager. If the first fetch succeeds, the loading screen
 * closes and a token refresh runs with no callback. If it fails, tokens are refreshed and the
 * user-data fetch is retried once. A second failure shows an error dialog whose callback logs out,
 * and then the object is destroyed. OnDestroy closes any loading screen still shown.
 */
using RenneVo.Tools;
using UnityEngine;

public class AuthSeq_UserRefresh : AuthSequence
{
    //*** vars & components
    Auth_RefreshUserData ref_userData = null;
    AuthSeq_TokensRefresh seq_tokensRefresh = null;
    //*** events & actions
    //*** properties & getters
    //*** EXECUTE
    public static AuthSeq_UserRefresh Instantiate()
    {
        AuthSeq_UserRefresh a = new GameObject("UserRefresh").AddComponent<AuthSeq_UserRefresh>();
        a.transform.SetParent(AuthManager.instance.transform);

        return a;
    }

    /// <summary>
    /// Execute must run before any other step, because both fetch paths call the components it adds
    /// here.
    /// </summary>
    public void Execute()
    {
        //*** Allocate components
        ref_userData = gameObject.AddComponent<Auth_RefreshUserData>();
        seq_tokensRefresh = gameObject.AddComponent<AuthSeq_TokensRefresh>();

        //---
        Debug.Log("Auth Manager: Starting User Refresh sequence", gameObject);

        ExecuteUserRefresh();
    }
    void ExecuteUserRefresh()
    {
        GameManager.ShowLoading();
        ref_userData.Execute(
        (bool success) =>
        {
            // Only a true result moves on, and only the fail callback starts the retry path.
            if (success)
            {
                GameManager.CloseLoading();
                Debug.Log("Auth Manager: Successfully refreshed user data", gameObject);
                ExecuteTokensRefresh();
            }
        },
        (string failBody) =>
        {
            Debug.LogWarning("Auth Manager: Failed refresh user data. Check Authorisation", gameObject);
            ExecuteTokensRefreshAndUserRetry();
        });
    }
    void ExecuteTokensRefresh()
    {
        // No callback is passed, so this path leaves the object alive.
        seq_tokensRefresh.Execute(null, false);
    }
    void ExecuteTokensRefreshAndUserRetry()
    {
        GameManager.ShowLoading();
        // The user-data fetch is retried only when the token refresh reports success.
        seq_tokensRefresh.Execute((bool tokenSuccess) =>
        {
            if(tokenSuccess)
            {
                GameManager.ShowLoading();
                ref_userData.Execute(
                (bool success) =>
                {
                    if (success)
                    {
                        GameManager.CloseLoading();
                        Debug.Log("Auth Manager: Successfully refreshed user data after Tokens refresh", gameObject);
                        Destroy();
                    }
                },
                (string failBody) =>
                {
                    SequenceFailed(failBody);
                });
            }
        }, true);
    }
    void SequenceFailed(string failReason)
    {
        GameManager.ShowError(LanguageManager.Get("fail_user_data"), failReason, (object obj) =>
        {
            AuthManager.instance.Logout();
        }, null, string.Empty);
        // The object is destroyed straight away, and its OnDestroy closes loading while the dialog
        // stays open for the logout callback.
        Destroy();
    }
    void OnDestroy()
    {
        if (GameManager.exists)
            GameManager.CloseLoading();
    }


}
