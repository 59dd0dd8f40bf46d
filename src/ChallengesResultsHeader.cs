/*
 * Writes both clubs' names and point totals into the results header and marks a winner. No winner
 * marker shows while the challenge is current, or when the thisClub and opponentClub totals are
 * equal. Otherwise the challenger marker shows only if the challenger has strictly more points,
 * and the opponent marker shows in every other case.
 */
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesResultsHeader : MonoBehaviour
{
    public GameObject challengerWin;
    public GameObject opponentWin;
    public Text challengerNameTxt;
    public Text challengerPtsTxt;
    public Text opponentNameTxt;
    public Text opponentPtsTxt;

    public void Initialise(PChallenge challenge, PWinnings winnings, bool isCurrent)
    {
        PChallengeClub challengeClub = challenge.challenger;
        PChallengeClub opponentClub = challenge.challengee;

        challengerNameTxt.text = challengeClub.pClub.name;
        // Each total is followed by the localized points label in upper case, for example 12 then
        // the label.
        challengerPtsTxt.text = string.Format("{0} {1}", challengeClub.totalPoints, LanguageManager.Get("points", ModifierType.UpperCase));

        opponentNameTxt.text = opponentClub.pClub.name;
        opponentPtsTxt.text = string.Format("{0} {1}", opponentClub.totalPoints, LanguageManager.Get("points", ModifierType.UpperCase));

        if (isCurrent || (challenge.thisClub.totalPoints == challenge.opponentClub.totalPoints))
        {
            challengerWin.SetActive(false);
            opponentWin.SetActive(false);
        }
        else
        {
            bool challengerWinner = (challengeClub.totalPoints > opponentClub.totalPoints);
            challengerWin.SetActive(challengerWinner);
            opponentWin.SetActive(!challengerWinner);
        }
    }
}
