using System;
using UnityEngine;

public class Auth_AppVersion : MonoBehaviour
{
    //*** vars & components
    private Coroutine coroutine = null;
    //*** events & actions
    //*** properties & getters

    //*** EXECUTE
    /// <summary>
    /// Requests the app health from the backend
    /// </summary>
    /// <param name="onSuccess"> Invoked with the app health returned by the backend</param>
    /// <param name="onFail"> Invoked with the failure body when the request fails</param>
    public void Execute(Action<AppHealth> onSuccess, Action<string> onFail)
    {
        // The handle is kept so OnDestroy can stop the request and no callback fires afterwards.
        coroutine = GenericHTTPCalls.BlockCheck((AppHealth appHealth) =>
        {
            onSuccess(appHealth);
        }, (string failBody) =>
        {
            onFail(failBody);
        });
    }

    void OnDestroy()
    {
        // Stopped through GameManager, which must be the runner that started it.
        if (coroutine != null && GameManager.exists)
            GameManager.instance.StopCoroutine(coroutine);
    }
}
