/*
 * Shows the claimed amount after winnings are collected. The Facebook share button appears only
 * when the SDK is initialised and logged in. ContinueClicked fires the animator's out trigger, and
 * AnimationFinished runs the continue callback and then destroys this object.
 */
using System;
using Facebook.Unity;
using RenneVo.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChallengesWinningsAnimation : MonoBehaviour
{
    [SerializeField] private TMP_Text winningsValue;
    [SerializeField] private Button facebookShare;

    private Action onContinue;
    private PChallenge challenge;

    public void Initialise(PChallenge challenge, int amount, Action onContinue)
    {
        this.onContinue = onContinue;
        this.challenge = challenge;
        winningsValue.SetText(LanguageManager.Format("chall_you_claimed_dollars", "<sprite=1> ", SolmebexUtilities.MoneyToString(amount, true, false)));
        facebookShare.gameObject.SetActive(FB.IsInitialized && FB.IsLoggedIn);
    }

    public void AnimationIn()
    {
    }

    /// <summary>
    /// onContinue is called without a null check, so Initialise must have set it first.
    /// </summary>
    public void AnimationFinished()
    {
        onContinue();
        Destroy(gameObject);
    }

    public void ContinueClicked()
    {
        GetComponent<Animator>().SetTrigger("out");
    }

    /// <summary>
    /// Both share calls send the opponent club's name and this club's total points.
    /// </summary>
    public void ShareWin()
    {
        FacebookShare.instance.StartShare(FacebookShare.Reasons.ChallengeWin, challenge.opponentClub.pClub.name, challenge.thisClub.totalPoints);
    }

    public void ShareDraw()
    {
        FacebookShare.instance.StartShare(FacebookShare.Reasons.ChallengeDraw, challenge.opponentClub.pClub.name, challenge.thisClub.totalPoints);
    }
}
