/*
 * Starts a refresh of the user's data as a coroutine that runs on the game manager.
 */
using System;
using UnityEngine;

public class Auth_RefreshUserData : MonoBehaviour
{
    private Coroutine coroutine;

    public void Execute(Action<bool> onSuccess, Action<string> onFail)
    {
        Debug.Log("AuthManager: Getting User Data", gameObject);

        coroutine = GameManager.instance.user.RefreshData(onSuccess, false, true, onFail);
    }

    private void OnDestroy()
    {
        // The coroutine runs on the game manager rather than here, so it has to be stopped there
        // when this object is destroyed.
        if(coroutine != null && GameManager.exists)
        {
            GameManager.instance.StopCoroutine(coroutine);
        }
    }
}
