/*
 * One row in the challenge lists. It shows the opponent, both point totals, a win, draw or loss
 * colour with a slider position, and an arrow showing which side issued the challenge, then hands
 * the challenge to its ChallengeCounterBtn. Current challenges hide the winnings banner, while
 * previous ones show it only when winnings exist and the result is not a loss. Clicking the row
 * passes the stored challenge to onClick.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeItem : MonoBehaviour
{
    [SerializeField]
    private ImageURL profile;
    [SerializeField]
    private Text managerNameTxt;
    [SerializeField]
    private Text teamNameTxt;
    [SerializeField]
    private Text timeLeftTxt;
    [SerializeField]
    private Text myPointsTxt;
    [SerializeField]
    private Text oppPointsTxt;
    [SerializeField]
    private ChallengeCounterBtn counterBtn;
    [SerializeField]
    private RectTransform inOrOut;
    [SerializeField]
    private Slider winLoseSlider;
    [SerializeField]
    private Image sliderBackImg;

    [SerializeField]
    private Color challengeInCol;
    [SerializeField]
    private Color challengeOutCol;
    [SerializeField]
    private Color winCol;
    [SerializeField]
    private Color drawCol;
    [SerializeField]
    private Color lossCol;
    
    [SerializeField]
    private ChallengeItemWinningsBanner claimWinningsGo;

    private PChallenge challenge;

    public Action<PChallenge> onClick;
    
    public void InitialiseCurrent(string myClubId, PChallenge challenge, int counterCost)
    {
        Initialise(myClubId, challenge, true, counterCost);
        claimWinningsGo.SetActive(false);
    }

    public void InitialisePrevious(string myClubId, PChallenge challenge, PWinnings winnings)
    {
        Initialise(myClubId, challenge, false, 0);
        // WinState gives 1 for a win, 0 for a draw and -1 for a loss (see the switch below), so >=
        // 0 shows the banner for wins and draws.
        int winningsState = challenge.WinState(myClubId);
        claimWinningsGo.SetActive(winnings != null && winningsState >= 0);
        if (winnings != null && winningsState >= 0)
        {
            claimWinningsGo.Set(winnings.isClaimed);
        }
    }

    private void Initialise(string myClubId, PChallenge challenge, bool isCurrent, int counterCost)
    {
        this.challenge = challenge;

        PChallengeClub oppClub = challenge.opponentClub;

        profile.Initialise(oppClub.pClub.pic, false);
        managerNameTxt.text = oppClub.pClub.pManagerName;
        teamNameTxt.text = oppClub.pClub.name;
        myPointsTxt.text = challenge.thisClub.totalPoints.ToString();
        oppPointsTxt.text = oppClub.totalPoints.ToString();

        // Slider values 0, 1 and 2 mark win, draw and loss. Any other WinState leaves the colour
        // and the slider as they were.
        switch(challenge.WinState(myClubId))
        {
            case 1: sliderBackImg.color = winCol; winLoseSlider.value = 0; break;
            case 0: sliderBackImg.color = drawCol; winLoseSlider.value = 1; break;
            case -1: sliderBackImg.color = lossCol; winLoseSlider.value = 2; break;
        }

        // Challenges this club issued rotate the arrow by 180 degrees and use challengeInCol;
        // received ones stay at 0 and use challengeOutCol.
        inOrOut.localRotation = Quaternion.Euler(0, 0, challenge.isChallenger ? 180 : 0);
        inOrOut.GetComponent<Image>().color = challenge.isChallenger ? challengeInCol : challengeOutCol;

        // Passing isCurrent false with cost 0 makes the button show only whether the challenge was
        // countered.
        counterBtn.Initialise(challenge, myClubId, isCurrent, counterCost);
    }

    public void OnClick()
    {
        MasterSoundController.instance.PlayClick();
        if (onClick != null)
            onClick(challenge);
    }
}
