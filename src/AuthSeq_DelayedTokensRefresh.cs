/*
 * Waits until shortly before the saved credentials expire and then starts a token refresh. On
 * creation it takes the earlier of the SQS credential expiry and, for Facebook users, the Facebook
 * token expiry. It waits until ten minutes before that time, or at least 3 s, with 50 minutes as
 * the fallback. It then adds an AuthSeq_TokensRefresh to the same GameObject and removes only its
 * own component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AuthSeq_DelayedTokensRefresh : AuthSequence
{
    /// <summary>
    /// Fallback wait, used when neither expiry date can be found.
    /// </summary>
    private const int RefreshRateInMin = 50;

    /// <summary>
    /// Serialized for the inspector, but Awake overwrites it before it is used.
    /// </summary>
    [SerializeField]
    private float refreshTime = RefreshRateInMin * 60;

    public static AuthSeq_DelayedTokensRefresh Instantiate()
    {
        AuthSeq_DelayedTokensRefresh seq = new GameObject("DelayedTokensRefresh").AddComponent<AuthSeq_DelayedTokensRefresh>();
        seq.transform.SetParent(AuthManager.instance.transform);
        return seq;
    }

    private void Awake()
    {
        //Calculate time left
        PAuth credentials = AuthManager.GetUserDetails();
        DateTime sqsDate;
        // Saved credentials must exist, since their SQS expiration is read directly. Text that
        // does not parse becomes default(DateTime), which the code below treats as no date.
        if (!DateTime.TryParse(credentials.sqsCredentials.expiration, out sqsDate))
            sqsDate = new DateTime();
        // Non-Facebook users get the SQS date here as well, so the pick below just returns it.
        DateTime fbTime = GameManager.exists && GameManager.instance.user != null && GameManager.instance.user.IsUsingFacebook ? Facebook.Unity.AccessToken.CurrentAccessToken.ExpirationTime : sqsDate;

        refreshTime = RefreshRateInMin * 60;

        //Got valid date
        if (sqsDate != new DateTime() || fbTime != new DateTime())
        {
            // The earlier of the dates that are set; a default one means "no date" and is skipped.
            DateTime soonTime = sqsDate == new DateTime() || fbTime != new DateTime() && sqsDate.CompareTo(fbTime) > 0 ? fbTime : sqsDate;

            // Example: earliest expiry 30 minutes away gives 1800 - 600 = 1200 s. An expiry less
            // than ten minutes away, or already past, gives the 3 s minimum.
            refreshTime = Mathf.Max(3, (float)(soonTime - DateTime.Now).TotalSeconds - (60 * 10));
        }

        StartCoroutine(DelayedCall(() =>
        {
            // Destroy(this) removes only this component; the GameObject and the token refresh on
            // it stay under AuthManager.
            gameObject.AddComponent<AuthSeq_TokensRefresh>().Execute(null, false);
            Destroy(this);
        }, refreshTime));
    }

    /// <summary>
    /// WaitForSecondsRealtime counts real time, so a changed Time.timeScale does not stretch the
    /// wait.
    /// </summary>
    private IEnumerator DelayedCall(Action action, float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);

        action();
    }
}
