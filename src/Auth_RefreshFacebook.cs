using System;
using System.Collections;

using Facebook.Unity;
using UnityEngine;
public class Auth_RefreshFacebook : MonoBehaviour
{
    //*** vars & components
    private Coroutine coroutine = null;
    //*** events & actions
    //*** properties & getters
    //*** EXECUTE
    public void Execute(Action onSuccess, Action<string> onFail)
    {
        // Double check if we are trully logged in through facebook
        if(FB.IsInitialized &&
            FB.IsLoggedIn &&
            FacebookPermissions.HasPermissionNoConnect(FacebookPermissions.Permission.PublicProfile))
        {
            // Refresh the token and call onSuccess, or call onFail
            coroutine = RefreshFacebookToken(onSuccess, onFail);
        }
        // We are not logged in anymore, so we can't refresh the active token
        else
        {
            Debug.LogError("AuthManager: Trying to refresh Facebook by user is not logged in", gameObject);
            // Fails synchronously, before Execute returns, and starts no coroutine.
            onFail("not_logged_in");
        }
    }
    
    protected Coroutine RefreshFacebookToken(Action onSuccess, Action<string> onFail)
    {
        return StartCoroutine(C_RefreshFacebookToken(onSuccess, onFail));
    }
    IEnumerator C_RefreshFacebookToken(Action onSuccess, Action<string> onFail)
    {
        string failReason = string.Empty;
        // This runs on GameManager, so stopping the wrapper in OnDestroy leaves the refresh
        // running and only suppresses onSuccess and onFail.
        yield return GameManager.instance.StartCoroutine(FacebookConnect.Refresh(null, (string fail) =>
        {
            failReason = fail;
        }));

        // Success is inferred from an empty reason, so a failure reported as null or empty counts
        // as success.
        if (!string.IsNullOrEmpty(failReason))
        {
            Debug.LogError("Failed FB Token Refresh");
            onFail(failReason);
            yield break;
        }

        onSuccess();
    }

    void OnDestroy()
    {
        if (coroutine != null)
            StopCoroutine(coroutine);
    }
}
