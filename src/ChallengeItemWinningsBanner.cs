/*
 * Banner on a finished challenge row that shows either the claim or the claimed text, with
 * matching colours for its background and tail. ChallengeItem controls when it is shown.
 */
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeItemWinningsBanner : MonoBehaviour
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private Color claim;
    [SerializeField]
    private Color claimTail;
    [SerializeField]
    private Color claimed;
    [SerializeField]
    private Color claimedTail;
    [SerializeField]
    private Image back;
    [SerializeField]
    private Image tail;

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Set only restyles the banner; whether it is visible is controlled separately through
    /// SetActive.
    /// </summary>
    public void Set(bool isClaimed)
    {
        if (isClaimed)
        {
            text.text = LanguageManager.Get("claimed_winnings");
            back.color = claimed;
            tail.color = claimedTail;
        }
        else
        {
            text.text = LanguageManager.Get("claim_winnings");
            back.color = claim;
            tail.color = claimTail;
        }
    }
}
