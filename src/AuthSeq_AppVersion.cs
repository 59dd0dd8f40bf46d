/*
 * Checks the app version as soon as it is created under AuthManager, and passes the resulting
 * AppHealth to the version manager before removing itself.
 */
using UnityEngine;

public class AuthSeq_AppVersion : AuthSequence
{
    private Auth_AppVersion appVersion;

    public static AuthSeq_AppVersion Instantiate()
    {
        AuthSeq_AppVersion seq = new GameObject("AppVersion").AddComponent<AuthSeq_AppVersion>();
        seq.transform.SetParent(AuthManager.instance.transform);
        return seq;
    }

    private void Awake()
    {
        appVersion = gameObject.AddComponent<Auth_AppVersion>();

        // A failure is only logged and the sequence stays a child until the next CheckAppVersion
        // call removes it.
        appVersion.Execute(HandleAppHealth, (failBody) =>
        {
            Debug.LogError($"Failed to finish App Versioning Sequence:\n{failBody}");
        });
    }

    private void HandleAppHealth(AppHealth appHealth)
    {
        GameManager.versionManager.HandleAppVersion(appHealth);
        Destroy();
    }
}
