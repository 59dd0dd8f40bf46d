/*
 * Fills the two winnings labels: the base total inside a localized claim phrase, and the total
 * with the extra. Each amount is prefixed by the sprite tag.
 */
using RenneVo.Tools;
using TMPro;
using UnityEngine;

public class ChallengeResultsFooterWinnings : MonoBehaviour
{
    public TMP_Text winningsTxt;
    public TMP_Text winningsAdTxt;

    public void SetValues(PWinnings winnings)
    {
        winningsTxt.text = LanguageManager.Format("chall_claim_dollars", "<sprite=1> ",SolmebexUtilities.MoneyToString(winnings.totalWinnings, true, false));
        winningsAdTxt.text = "<sprite=1> " + SolmebexUtilities.MoneyToString(winnings.totalWinningsWithExtra, true, false);
    }
}
