/*
 * Screen for choosing a challenge opponent. It fills a ChallengeUsersList from random challengers,
 * Facebook friends or an email search, and disables the tab of whichever list is showing. Every
 * result passes through OnUserListUpdated, which builds the list and closes the loading overlay
 * opened before the request. It also shows either the free-challenge invite counter or the plain
 * invite panel, updating it on Show and on each user refresh while enabled. Initialise must supply
 * the user's club before Show or a Facebook search.
 */
using Facebook.Unity;
using RenneVo.Tools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeFinder : MonoBehaviour
{
    public ChallengeUsersList usersList;
    [SerializeField]
    private ChallengeEmailSearch emailSearch;
    [SerializeField]
    private Text fbInviteValue;
    [SerializeField]
    private GameObject inviteForChallenges;
    [SerializeField]
    private GameObject inviteNormal;

    [SerializeField]
    private Button randomTab;
    [SerializeField]
    private Button facebookFriendsTab;

    private PClub userClub;

    public NavigationPage navPage { get { return GetComponent<NavigationPage>(); } }

    private void Start()
    {
        // Email search results are treated like random results when the tabs are set.
        emailSearch.onSearchResults = OnSearchResultsUpdated;
    }

    private void OnEnable()
    {
        // The subscription lasts only while this object is enabled, so refreshes on a hidden
        // screen are ignored.
        User.UserRefreshed += UserRefreshed;
    }

    private void OnDisable()
    {
        User.UserRefreshed -= UserRefreshed;
    }

    public void Initialise(PClub userClub)
    {
        this.userClub = userClub;
    }

    public void Show(bool show)
    {
        if (show)
        {
            navPage.Showing();
            // A new random list is requested on every show, replacing whatever list was there
            // before.
            RandomiseChallenge();
        }

        gameObject.SetActive(show);
        // Uses the stored club; before Initialise it is null and the invite panels stay as they
        // are.
        UserRefreshed(userClub);
    }

    private void UserRefreshed(PClub userClub)
    {
        if (userClub != null)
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
        }
    }

    public void RandomiseChallenge()
    {
        GameManager.ShowLoading();

        ChallengesHTTPCalls.RandomChallengers(list =>
        {
            OnUserListUpdated(list, true);
        });
    }

    public void FindFacebookFriends()
    {
        // A different loading call covers the permission check; the usual one follows once
        // permission succeeds.
        GameManager.ShowLoadingWithoutSafety();

        FacebookPermissions.CheckPermission(FacebookPermissions.Permission.UserFriends, returned =>
        {
            switch (returned)
            {
                case "success":

                    GameManager.ShowLoading();

                    // Asks for the first 25 friends, starting at offset 0, using the current
                    // Facebook token and the club's Facebook id.
                    ChallengesHTTPCalls.GetFacebookFriends(AccessToken.CurrentAccessToken.TokenString, userClub.facebookId, 0, 25, (list) =>
                    {
                        OnUserListUpdated(list, false);
                    });

                    break;
                // Both refusal results share one message; a connection failure shows nothing.
                case "not_granted":
                case "failed_FB":
                    GameManager.ShowMessage(RenneVo.Tools.LanguageManager.Get("no_permission"), RenneVo.Tools.LanguageManager.Get("notif_no_permission"), RenneVo.Tools.LanguageManager.Get("continue"), string.Empty, string.Empty);
                    break;
                case "connection_fail": break;
                default:
                    GameManager.ShowError(RenneVo.Tools.LanguageManager.Get("no_permission"), RenneVo.Tools.LanguageManager.Get("default_error_message"));
                    break;
            }
        });
        
    }

    private void OnSearchResultsUpdated(List<PChallenger> clubs)
    {
        OnUserListUpdated(clubs, true);
    }

    private void OnUserListUpdated(List<PChallenger> clubs, bool isRandom)
    {
        // Random and email results disable the random tab, and Facebook results disable the
        // Facebook tab, leaving the other tab to switch lists.
        randomTab.interactable = !isRandom;
        facebookFriendsTab.interactable = isRandom;
        OnUserListUpdated(clubs);
    }

    private void OnUserListUpdated(List<PChallenger> clubs)
    {
        usersList.SetupList(userClub, clubs);
        GameManager.CloseLoading();
    }
}
