/*
 * Decides what the challenge results footer shows for the viewing club and reports how much room
 * it needs. SetValues stores the challenge and winnings. It then shows a text message, nothing, or
 * the full claim panel, and returns Full, Half or None so the caller can lay out the screen. The
 * claim buttons raise the static onWinningClicked event with the stored values, so SetValues must
 * run before either button is used.
 */
using System;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesResultsFooter : MonoBehaviour
{

    [SerializeField] private Text myValue;
    [SerializeField] private Text opponentValue;
    [SerializeField] private Text managerLevel;
    [SerializeField] private Text ticketSales;
    [SerializeField] private Text textOnly;

    [SerializeField] private ChallengeResultsFooterWinnings winningsPortrait;
    [SerializeField] private ChallengeResultsFooterWinnings winningsLandscape;

    [SerializeField] private GameObject claimWinnings;
    [SerializeField] private GameObject footer;

    private PWinnings winnings;
    private PChallenge challenge;

    /// <summary>
    /// Static, so a listener gets clicks from every footer instance. The bool is true for the claim
    /// through an ad.
    /// </summary>
    public static event Action<PChallenge, PWinnings, bool> onWinningClicked;

    public WinningsFooter SetValues(string currentClubId, PChallenge challenge, PWinnings winnings, bool showFooter)
    {
        this.winnings = winnings;
        this.challenge = challenge;
        if (showFooter)
        {
            footer.SetActive(true);

            // A negative win state means there is nothing to claim. Otherwise the message depends
            // on whether this club challenged or countered.
            int winState = challenge.WinState(currentClubId);
            if (winState < 0)
            {
                textOnly.text = LanguageManager.Get("nothing_to_claim");
                textOnly.gameObject.SetActive(true);
                claimWinnings.gameObject.SetActive(false);
            }
            else if (!challenge.isChallenger && !challenge.isCountered)
            {
                // Reached when the club was challenged and did not counter.
                textOnly.text = LanguageManager.Get("next_time_counter");
                textOnly.gameObject.SetActive(true);
                claimWinnings.gameObject.SetActive(false);
            }
            else
            {
                // Missing winnings hide both the message and the claim panel, returning None while
                // the footer object itself stays active.
                if (winnings == null)
                {
                    textOnly.gameObject.SetActive(false);
                    claimWinnings.gameObject.SetActive(false);
                    return WinningsFooter.None;
                }

                // Either claim, plain or extra, counts as claimed and replaces the buttons with a
                // message.
                if (winnings.isClaimed || winnings.isExtraClaimed)
                {
                    textOnly.text = LanguageManager.Get("claimed_winnings2");
                    textOnly.gameObject.SetActive(true);
                    claimWinnings.gameObject.SetActive(false);
                }
                else
                {
                    textOnly.gameObject.SetActive(false);
                    claimWinnings.gameObject.SetActive(true);

                    SetClaimWinnings(challenge.isChallenger);

                    return WinningsFooter.Full;
                }

            }

            // Both message-only cases end here and get the smaller Half layout.
            return WinningsFooter.Half;
        }

        footer.SetActive(false);
        return WinningsFooter.None;
    }

    private void SetClaimWinnings(bool isChallenger)
    {
        // team1 holds the challenger's value, so swapping on isChallenger keeps the viewing club's
        // value in myValue.
        myValue.text = string.Format("{0:n0}", SolmebexUtilities.MoneyToString(isChallenger ? winnings.team1Value : winnings.team2Value, true, true));
        opponentValue.text = string.Format("{0:n0}", SolmebexUtilities.MoneyToString(isChallenger ? winnings.team2Value : winnings.team1Value, true, true));
        managerLevel.text = string.Format("{0} (+{1}%)", winnings.managerLevel, winnings.managerPercentage);
        ticketSales.text = winnings.stadiumWinnings.ToString();

        winningsPortrait.SetValues(winnings);
        winningsLandscape.SetValues(winnings);
        // Both orientation variants are filled, but only the one matching the current orientation
        // is left active.
        winningsPortrait.gameObject.SetActive(!OrientationManager.IsLandscape());
        winningsLandscape.gameObject.SetActive(OrientationManager.IsLandscape());
    }

    public void WinningsClicked()
    {
        if (onWinningClicked != null)
        {
            onWinningClicked(challenge, winnings, false);
        }
    }

    public void WinningsWithAdClicked()
    {
        if (onWinningClicked != null)
        {
            onWinningClicked(challenge, winnings, true);
        }
    }
}
