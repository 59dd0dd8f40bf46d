/*
 * Button for starting a new challenge, showing how many challenges remain and what a challenge
 * costs.
 */
using RenneVo.Tools;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeNewBtn : MonoBehaviour
{
    private Action onClick;
    [SerializeField]
    private TMP_Text costTxt;
    [SerializeField]
    private Text remainingTxt;
    [SerializeField]
    private Button btn;
    [SerializeField]
    private Color zeroChall;
    [SerializeField]
    private Color normal;

    public void Initialise(PClub userClub, Action onClick)
    {
        // The button can be clicked while challenges remain or the medical team perk can still be
        // upgraded; otherwise no callback is stored.
        if(userClub.remainingChallenges > 0 || GameManager.perksManager.IsUpgradeable(Perks.medicalTeam))
        {
            this.onClick = onClick;
            btn.interactable = true;
        }
        else
        {
            btn.interactable = false;
        }

        remainingTxt.text = userClub.remainingChallenges.ToString();
        // A count of zero is drawn in the zeroChall colour.
        remainingTxt.color = userClub.remainingChallenges > 0 ? normal : zeroChall;
        costTxt.text = "<sprite=1> " + SolmebexUtilities.MoneyToString(userClub.pChallengeCost, true);
    }

    public void Clicked()
    {
        // Relies on Initialise having enabled the button, the only place onClick is set.
        onClick();
    }
}
