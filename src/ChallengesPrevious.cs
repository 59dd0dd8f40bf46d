/*
 * Lists past challenges with the winnings linked to each and handles claiming them, optionally
 * with extra winnings after a reward video. Winnings are fetched on Initialise. List updates and
 * clicks that arrive before the winnings are ready wait in a coroutine that polls winningsReady
 * every frame. A successful claim replaces the stored winnings and raises onWinningsClaimed, which
 * the controller uses to show the win or draw result.
 */
using UnityEngine;
using UnityEngine.UI;
using RenneVo.Tools;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;

public class ChallengesPrevious : ChallengesUIParent {

    [SerializeField]
    private GameObject noRecords;

    public System.Action<PChallenge, PWinnings> onPreviousChallenge;
    public System.Action<PWinnings, bool> onWinningsClaimed;
    private PWinningsList winningsList;
    /// <summary>
    /// Set to false when a winnings request starts, and to true when it returns or fails while a
    /// connection is present.
    /// </summary>
    private bool winningsReady;

    private void Start()
    {
        ChallengesResultsFooter.onWinningClicked += WinningsClicked;
    }

    public override void Initialise(PClub userClub, ChallengesDataManager dataManager)
    {
        base.Initialise(userClub, dataManager);
        GetPreviousWinnings();
    }

    /// <summary>
    /// Defers itself until winnings are ready, so each item is drawn with its matching winnings.
    /// </summary>
    protected override void ChallengesListChanged(List<PChallenge> challenges, bool resetList)
    {
        if (winningsReady)
        {
            if (resetList) MarkToHide();
            if (challenges != null)
            {
                foreach (PChallenge c in challenges)
                {
                    ChallengeItem item = this.GetChallengeItem();
                    item.InitialisePrevious(userClub.identityId, c, GetWinning(c));
                    item.onClick = OnChallengeClicked;
                }
            }
            if (resetList) content.anchoredPosition = Vector2.zero;
            HideUnusedRecords();
            // The empty-records message changes only on a reset, since an empty appended page does
            // not mean the list is empty.
            if (resetList) noRecords.gameObject.SetActive(challenges == null || (challenges != null && challenges.Count == 0));
            GameManager.CloseLoading();
        }
        else
        {
            StartCoroutine(WaitForWinnings(() => { ChallengesListChanged(challenges, resetList); }));
        }
    }

    protected override void OnChallengeClicked(PChallenge challenge)
    {
        if (onPreviousChallenge != null)
        {
            if (!winningsReady)
            {
                GameManager.ShowLoading();
                StartCoroutine(WaitForWinnings(() =>
                {
                    onPreviousChallenge(challenge, GetWinning(challenge));
                    GameManager.CloseLoading();
                }));
            }
            else
            {
                onPreviousChallenge(challenge, GetWinning(challenge));
            }
        }
    }

    /// <summary>
    /// Looks in unclaimed winnings first, then in claimed; returns null when nothing matches or no
    /// list is loaded.
    /// </summary>
    private PWinnings GetWinning(PChallenge challenge)
    {
        PWinnings winning = null;
        if (winningsList != null)
        {
            if (winningsList.unclaimedWinnings != null) winning = winningsList.unclaimedWinnings.Find(temp => temp.pChallenge.id == challenge.id);
            if (winning == null && winningsList.claimedWinnings != null) winning = winningsList.claimedWinnings.Find(temp => temp.pChallenge.id == challenge.id);
        }
        return winning;
    }

    private void GetPreviousWinnings()
    {
        winningsReady = false;
        ChallengesHTTPCalls.GetWinnings(string.Empty, winnings =>
        {
            this.winningsList = winnings;
            winningsReady = true;
        }, (failReason) =>
        {
            if (NetworkCheck.HasConnection())
            {
                GameManager.ShowError(LanguageManager.Get("fail_get_winnings"), failReason, null, null, string.Empty);
                winningsReady = true;
            }
        });
    }

    /// <summary>
    /// Yields once per frame and runs onFinish on the first frame that the flag is true.
    /// </summary>
    private IEnumerator WaitForWinnings(System.Action onFinish)
    {
        while (!winningsReady)
        {
            yield return null;
        }
        onFinish();
    }

    /// <summary>
    /// With addedExtra, a reward video plays first and totalWinningsWithExtra is claimed once the
    /// reward arrives. Closing the video without a reward only removes loading. If the ad fails,
    /// confirming the error dialog still claims the extra amount. Without addedExtra, totalWinnings
    /// is claimed directly.
    /// </summary>
    private void WinningsClicked(PChallenge challenge, PWinnings winnings, bool addedExtra)
    {
        if (addedExtra)
        {
            GameManager.ShowLoadingWithoutSafety();
            SolmebexAdManager.instance.rewardVideoAd.ShowWinClaim(reward =>
            {
                GameManager.ShowLoading();
                ClaimWinnings(winnings, challenge.id, winnings.totalWinningsWithExtra, addedExtra);
            }, () =>
            {
                GameManager.CloseLoading();
            },  failedEventArgs =>
            {
                GameManager.ShowError(LanguageManager.Get("fail_load_ad"), LanguageManager.Get("notif_failed_load_ad_winnings"), (o) =>
                {
                    ClaimWinnings(winnings, challenge.id, winnings.totalWinningsWithExtra, addedExtra);
                }, null, string.Empty);
            });
        }
        else
        {
            GameManager.ShowLoading();
            ClaimWinnings(winnings, challenge.id, winnings.totalWinnings, addedExtra);
        }
    }

    private void ClaimWinnings(PWinnings winnings, string challengeId, int totalWinnings, bool addedExtra)
    {
        // The reply replaces the local winningsList, so later GetWinning lookups use the updated
        // lists.
        ChallengesHTTPCalls.ClaimWinnings(winnings.id, addedExtra, challengeId, totalWinnings, winningsList =>
        {
            this.winningsList = winningsList;
            GameManager.CloseLoading();
            if (onWinningsClaimed != null) onWinningsClaimed(winnings, addedExtra);
        });
    }

    private void OnDestroy()
    {
        // The static footer event is unsubscribed only while GameManager exists.
        if (GameManager.exists)
        {
            ChallengesResultsFooter.onWinningClicked -= WinningsClicked;
        }
    }
}
