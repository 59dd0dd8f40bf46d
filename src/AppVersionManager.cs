using System.Collections;
using UnityEngine;
using RenneVo.Tools;

/// <summary>
/// Acts on the backend's verdict on the installed build and on the server's health.
/// </summary>
public class AppVersionManager : MonoBehaviour
{
    [SerializeField]
    private string appStoreId = string.Empty;

    private bool upgradeOffered = false;

    private string storeURL
    {
        get
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "itms-apps://itunes.apple.com/app/id" + appStoreId;
            }
            return "https://play.google.com/store/apps/details?id=" + Application.identifier;
        }
    }

    /// <summary>
    /// A deprecated build is blocked by a message whose only button opens the store; an available
    /// upgrade is offered once per run. A latest version number above the installed one counts as
    /// an available upgrade too.
    /// </summary>
    public void HandleAppVersion(AppHealth appHealth)
    {
        if (appHealth == null || appHealth.versions == null || appHealth.installedVersion == null || appHealth.installedVersion.front == null)
        {
            Debug.LogError("App version unknown");
            return;
        }

        FrontEndVersion installed = appHealth.installedVersion.front;
        FrontEndVersion latest = appHealth.latestVersion != null ? appHealth.latestVersion.front : null;

        FrontEnd_Status status = installed.currentStatusEnum;
        if (status == FrontEnd_Status.latest && latest != null && latest.GetVersion() != null && installed.GetVersion() != null
            && latest.GetVersion() > installed.GetVersion())
        {
            status = FrontEnd_Status.upgradeAvailable;
        }

        string latestNumber = latest != null ? latest.number : string.Empty;

        switch (status)
        {
            case FrontEnd_Status.deprecated:
                ShowUpdateRequired(latestNumber);
                break;
            case FrontEnd_Status.upgradeAvailable:
                if (!upgradeOffered)
                {
                    upgradeOffered = true;
                    GameManager.ShowMessage(LanguageManager.Get("update_available"), LanguageManager.Format("notif_update_available", latestNumber),
                        LanguageManager.Get("update"), LanguageManager.Get("not_now"), string.Empty, (obj) =>
                        {
                            SolmebexUtilities.OpenURL(storeURL);
                        });
                }
                break;
        }
    }

    /// <summary>
    /// Healthy unless the server names the "v6" module down or in maintenance, which the player is
    /// told, with the expected end of a maintenance. No answer, or no entry for the module, tells
    /// nothing about the server and counts as healthy.
    /// </summary>
    public bool IsServerHealthy(ServerHealth sh)
    {
        if (sh == null || sh.mainStatus == null)
        {
            return true;
        }

        switch (sh.mainStatus.currentStatusEnum)
        {
            case ServerState.down:
                GameManager.ShowMessage(LanguageManager.Get("server_down"), LanguageManager.Get("notif_server_down"), LanguageManager.Get("close"));
                return false;
            case ServerState.maintenance:
                GameManager.ShowMessage(LanguageManager.Get("server_maintenance"), LanguageManager.Format("notif_server_maintenance", sh.mainStatus.expectedEnd), LanguageManager.Get("close"));
                return false;
        }
        return true;
    }

    private void ShowUpdateRequired(string latestNumber)
    {
        GameManager.ShowMessage(LanguageManager.Get("update_required"), LanguageManager.Format("notif_update_required", latestNumber),
            LanguageManager.Get("update"), string.Empty, string.Empty, (obj) =>
            {
                SolmebexUtilities.OpenURL(storeURL);
                // The panel closes after this callback, so the block is shown again a frame later.
                StartCoroutine(ShowAgain(latestNumber));
            });
    }

    private IEnumerator ShowAgain(string latestNumber)
    {
        yield return null;
        ShowUpdateRequired(latestNumber);
    }
}
