/*
 * Sends the installed app version to the server with a GET and passes the parsed AppHealth to
 * onSuccess, or the raw body to onFail. The coroutine from HTTPCall.APIGet is returned so callers
 * can wait on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GenericHTTPCalls
{
    public static Coroutine BlockCheck(System.Action<AppHealth> onSuccess, System.Action<string> onFail)
    {
        return HTTPCall.APIGet("misc/versions", string.Format("installedVersion={0}", Application.version),
            (bool success, Dictionary<string, string> headers, string body) =>
            {
                if (success)
                {
                    // Only a body that will not parse fails; onSuccess runs outside the try.
                    AppHealth appHealth;
                    try
                    {
                        appHealth = JsonUtility.FromJson<AppHealth>(body);
                    }
                    catch
                    {
                        onFail(body);
                        return;
                    }
                    onSuccess(appHealth);
                }
                else
                {
                    // A failed request gives onFail the raw response body, just as a parse failure
                    // does.
                    onFail(body);
                }
            });
    }
}
