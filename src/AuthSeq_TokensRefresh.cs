/*
 * Runs the token refresh with retries. On final failure it shows an error that logs the user out,
 * then either reports through the caller's callback or removes itself.
 */
using UnityEngine;

/// <summary>
/// Facebook users refresh Facebook first and then the solmebex tokens; other users refresh only the
/// solmebex tokens.
/// </summary>
public class AuthSeq_TokensRefresh : AuthSequence
{
    /// <summary>
    /// The failure callback supplies the tries count, and the request is repeated while that count
    /// is below this value.
    /// </summary>
    private const int TokenRefreshTries = 2;
    private Auth_RefreshFacebook ref_facebook;
    private Auth_RefreshSolmebexToken ref_solmebexTokens;
    private System.Action<bool> onComplete;
    private bool showLoading;

    public static AuthSeq_TokensRefresh Instantiate()
    {
        AuthSeq_TokensRefresh seq = new GameObject("TokensRefresh").AddComponent<AuthSeq_TokensRefresh>();
        seq.transform.SetParent(AuthManager.instance.transform);
        return seq;
    }

    /// <summary>
    /// Must run before anything else on the sequence, since it creates the request components. The
    /// solmebex token component is always added, because Facebook users also reach that step after
    /// their Facebook refresh.
    /// </summary>
    public void Execute(System.Action<bool> onComplete, bool showLoading)
    {
        this.onComplete = onComplete;
        this.showLoading = showLoading;
        ref_solmebexTokens = gameObject.AddComponent<Auth_RefreshSolmebexToken>();

        if (UsingFacebook())
        {
            ref_facebook = gameObject.AddComponent<Auth_RefreshFacebook>();
            ExecuteFacebook();
        }
        else
            ExecuteSolmebexTokens(0);
    }

    private void ExecuteFacebook()
    {
        if (showLoading)
            GameManager.ShowLoading();

        ref_facebook.Execute(() =>
        {
            //If Facebook, execute updating solmebex tokens after
            ExecuteSolmebexTokens(0);
        }, failStr =>
        {
            // -1 marks a Facebook failure, so SequenceFailed shows the failure text instead of a
            // numeric code.
            SequenceFailed(-1, failStr);
        });
    }

    private void ExecuteSolmebexTokens(int currentTries)
    {
        if (showLoading)
            GameManager.ShowLoading();
        ref_solmebexTokens.Execute(pAuth =>
        {
            //Finish
            Finish(true);
        }, (errorCode, body, tries) =>
        {
            // Retries start again with the tries value from the failed request; only after the
            // limit is reached is the failure shown.
            if (tries < TokenRefreshTries)
                ExecuteSolmebexTokens(tries);
            else
                SequenceFailed(errorCode, body);
        }, currentTries);
    }

    private bool UsingFacebook()
    {
        return GameManager.exists && GameManager.instance.user != null && GameManager.instance.user.IsUsingFacebook;
    }

    /// <summary>
    /// With a connection, an error dialog is shown and closing it logs the user out. Without one,
    /// only the loading screen is closed. Both cases finish with false.
    /// </summary>
    private void SequenceFailed(int errorCode, string failReason)
    {
        NetworkCheck.HasConnection((hasCon, isServerHealthy) =>
        {
            if (hasCon)
                GameManager.ShowError(RenneVo.Tools.LanguageManager.Get("fail_token_refresh"), RenneVo.Tools.LanguageManager.Get("default_error_message"),
                    (obj) =>
                    {
                        AuthManager.instance.Logout();
                    }, null, errorCode == -1 ? failReason : errorCode.ToString());
            else
                GameManager.CloseLoading();

            Finish(false);
        });
    }

    /// <summary>
    /// When a callback was given, the caller decides what happens next and the sequence is not
    /// destroyed here. Without one, the sequence destroys itself.
    /// </summary>
    private void Finish(bool success)
    {
        if (onComplete != null)
            onComplete(success);
        else
            Destroy();
    }
}
