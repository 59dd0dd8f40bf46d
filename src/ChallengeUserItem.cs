/*
 * One opponent row in the challenger list. It shows the club, manager, season points and picture,
 * and gives the stored challenger to the callback when clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeUserItem : MonoBehaviour
{
    public Text club;
    public Text manager;
    public Text points;
    public ImageURL profile;

    private PChallenger challenger;
    private Action<PChallenger> onClick;

    public void SetUserItem(PChallenger challenger, Action<PChallenger> onClick)
    {
        this.challenger = challenger;
        this.onClick = onClick;
        club.text = challenger.pClubName;
        manager.text = challenger.pManagerName;
        points.text = challenger.pSeasonPoints.ToString();
        profile.Initialise(challenger.pic, false);

        // Clubs that cannot be challenged stay in the list, but their button does not respond.
        GetComponent<Button>().interactable = challenger.canBeChallenged;
    }

    public void OnClick()
    {
        if (onClick != null)
            onClick(challenger);
    }
}
