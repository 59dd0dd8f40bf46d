/*
 * Gets fresh tokens by logging in again with the stored user details, then saves them and restarts
 * dependent services through ProcessAuth. On failure it reports the error code, body and try
 * count.
 */
using System;
using UnityEngine;

public class Auth_RefreshSolmebexToken : MonoBehaviour
{
    //*** vars & components
    private Coroutine coroutine = null;
    //*** events & actions
    //*** properties & getters
    //*** EXECUTE

    public void Execute(Action<PAuth> onSuccess, Action<int, string, int> onFail, int tryCount = 0)
    {
        coroutine = LoginHTTPCalls.Login(AuthManager.GetUserDetails(), (PAuth pAuth) =>
        {
            Debug.Log("Auth Manager: Successfully refreshed Solmebex Tokens", gameObject);

            ProcessAuth(pAuth);

            if (onSuccess != null)
                onSuccess(pAuth);
        }, (int errorCode, string body) =>
        {
            Debug.Log("AuthManager: Error while refreshing authentication EC:" + errorCode + "\n" + body, gameObject);
            // The count holds only within this call, so a call given 2 reports 3. The caller must
            // pass that value back to keep counting.
            tryCount++;

            if (onFail != null)
                onFail(errorCode, body, tryCount);
        });
    }

    public static void ProcessAuth(PAuth auth)
    {
        AuthManager.a0id = auth.idToken;
        AuthManager.SaveUserDetails(auth);
        
        AmazonSQS.instance.StartSQS(auth, 3f);   

        AuthManager.instance.StartDelayedAuthManager();
    }

    void OnDestroy()
    {
        if (coroutine != null && GameManager.exists)
            GameManager.instance.StopCoroutine(coroutine);
    }
}
