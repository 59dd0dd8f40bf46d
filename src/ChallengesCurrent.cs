/*
 * Shows the user's ongoing challenges as a list, together with the controls for starting a new
 * one. UserRefreshed redraws the invite panels, the new-challenge button and the upgrade prompts
 * from club data, both on Initialise and on every user refresh. ChallengesListChanged fills one
 * item per challenge and hides leftovers. Item clicks are passed up through onCurrentChallenge.
 */
using UnityEngine;
using UnityEngine.UI;
using RenneVo.Tools;
using System.Collections.Generic;

public class ChallengesCurrent : ChallengesUIParent {

    [SerializeField]
    private Text fbInviteValue;
    [SerializeField]
    private GameObject inviteForChallenges;
    [SerializeField]
    private GameObject inviteNormal;
    [SerializeField]
    private ChallengeNewBtn newChallenge;
    [SerializeField]
    private Animator facebookBtnAnim;
    [SerializeField]
    private AnimatorTrigger zeroAnimation;

    public System.Action<PChallenge> onCurrentChallenge;
    public System.Action onNewChallenge;

    private void Start()
    {
        User.UserRefreshed += UserRefreshed;
        ProfileBar.instance.upgradeTab.AddListener(zeroAnimation.Trigger);
    }

    public override void Initialise(PClub userClub, ChallengesDataManager dataManager)
    {
        base.Initialise(userClub, dataManager);
        UserRefreshed(userClub);
    }

    /// <summary>
    /// Once the free-challenge limit is reached, the invite counter panel is swapped for the plain
    /// one. The upgrade button bounces only when no challenges remain and the perk is still
    /// upgradeable. The invite button animates when none remain but invites can still earn free
    /// challenges.
    /// </summary>
    void UserRefreshed(PClub userClub)
    {
        if (userClub.incentivizedInvites.freeChallengesLimitReached)
        {
            inviteForChallenges.SetActive(false);
            inviteNormal.SetActive(true);
        }
        else
        {
            fbInviteValue.text = userClub.incentivizedInvites.invitesToNextFreeChallenge.ToString();
            inviteForChallenges.SetActive(true);
            inviteNormal.SetActive(false);
        }
        // The lambda reads onNewChallenge at click time rather than when the button is
        // initialised.
        newChallenge.Initialise(userClub, () =>
        {
            onNewChallenge();
        });
        ProfileBar.instance.BounceUpgradeBtn(userClub.remainingChallenges <= 0 && GameManager.perksManager.IsUpgradeable(Perks.medicalTeam));
        facebookBtnAnim.enabled = (userClub.remainingChallenges <= 0 && !userClub.incentivizedInvites.freeChallengesLimitReached);
    }

    /// <summary>
    /// With resetList true, existing items are marked for hiding and the scroll returns to the top;
    /// with false, items are appended for a further page.
    /// </summary>
    protected override void ChallengesListChanged(List<PChallenge> challenges, bool resetList)
    {
        if(resetList) MarkToHide();
        if(challenges != null)
        {
            foreach(PChallenge c in challenges)
            {
                ChallengeItem item = this.GetChallengeItem();
                item.InitialiseCurrent(userClub.identityId, c, userClub.pChallengeCost);
                item.onClick = OnChallengeClicked;
            }
        }
        if (resetList) content.anchoredPosition = Vector2.zero;
        HideUnusedRecords();
        if (dataManager.GetListCount() == 0)
        {
        }
        GameManager.CloseLoading();
    }

    /// <summary>
    /// A click is dropped when the challenge is null or no handler is set.
    /// </summary>
    protected override void OnChallengeClicked(PChallenge challenge)
    {
        if(challenge != null && onCurrentChallenge != null)
        {
            onCurrentChallenge.Invoke(challenge);
        }
    }

    private void OnDestroy()
    {
        User.UserRefreshed -= UserRefreshed;
        if (GameManager.exists)
        {
            ProfileBar.instance.upgradeTab.RemoveListener(zeroAnimation.Trigger);
        }
    }
}
