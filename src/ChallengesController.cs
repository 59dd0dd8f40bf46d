/*
 * Drives the challenges scene. It wires UI callbacks from the scene-state views to handlers that
 * fetch challenges, clubs and teams over HTTP and then choose which view state to show. Most
 * handlers read or set the current challenge held in sceneStates. When an opponent team is opened
 * with no started challenge, a local placeholder challenge is built that pairs the user's club
 * with that opponent. ChallengeBtnClicked uses that challenge and oppositionSelected to move from
 * the opponent view to the user view, and then to create or counter a challenge on the server.
 */
using UnityEngine;
using RenneVo.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GoogleMobileAds.Api;

/// <summary>
/// Unity adds a ChallengesResultsController alongside this component, so the lazy lookup in
/// resultsController finds one.
/// </summary>
[RequireComponent(typeof(ChallengesResultsController))]
public class ChallengesController : SceneController {

    [SerializeField]
    private ChallengesSoundController soundCtrl;

    private ChallengesResultsController _resultsController;
    /// <summary>
    /// Cached on first access; the GetComponent lookup repeats only while the cached reference is
    /// null.
    /// </summary>
    public ChallengesResultsController resultsController
    {
        get
        {
            if (_resultsController == null)
            {
                _resultsController = this.GetComponent<ChallengesResultsController>();
            }
            return _resultsController;
        }
    }

    private ChallengesSceneState _sceneStates;
    /// <summary>
    /// Cached like resultsController, but no RequireComponent attribute guarantees that this
    /// component exists on the object.
    /// </summary>
    public ChallengesSceneState sceneStates
    {
        get
        {
            if (_sceneStates == null)
            {
                _sceneStates = this.GetComponent<ChallengesSceneState>();
            }
            return _sceneStates;
        }
    }

    /// <summary>
    /// Looked up again on every access, with no caching.
    /// </summary>
    private ChallengesDataManager dataManager
    {
        get
        {
            return this.GetComponent<ChallengesDataManager>();
        }
    }

    /// <summary>
    /// Opponent club most recently chosen for display; ChallengeBtnClicked needs it to be non-null
    /// before it creates or counters a challenge.
    /// </summary>
    private PClub oppositionSelected;

    [SerializeField]
    private GameObject winningAnimationGO;

    [SerializeField]
    private GameObject drawAnimationGO;

    /// <summary>
    /// Plain assignment replaces any earlier single-slot handler, while the += lines add to
    /// whatever is already subscribed.
    /// </summary>
    private void Start()
    {
        sceneStates.currentChallenges.onNewChallenge = NewChallengeClicked;
        sceneStates.currentChallenges.onCurrentChallenge = CurrentChallengeClicked;
        sceneStates.previousChallenges.onPreviousChallenge = PreviousChallengeClicked;
        sceneStates.finder.usersList.onClickOpponent = ShowOppositionTeam;
        sceneStates.teamView.onPlayersSwapped += PlayersSwapped;
        sceneStates.teamView.onPlayerClick = PlayerClicked;
        sceneStates.previousChallenges.onWinningsClaimed += WinningsClaimed;
        sceneStates.playerInfo.onMakeCaptain += MakeCaptain;
        sceneStates.playerInfo.onSellPlayer += SellPlayer;
    }

    /// <summary>
    /// ChallengeBtnClicked calls this with true after a challenge is created or countered, so the
    /// scene is rebuilt showing current challenges.
    /// </summary>
    public void Initialise(bool showCurrent)
    {
        this.sceneStates.Initialise(this.user, showCurrent);
    }

    /// <summary>
    /// Clears the current challenge first, so a later SetOppositionTeamView sees null and builds a
    /// placeholder. The remaining-challenge count is checked before connectivity, so a user with
    /// none left gets the medical team upgrade prompt even when offline.
    /// </summary>
    private void NewChallengeClicked()
    {
        sceneStates.SetCurrentChallenge(null);
        if (user.club.remainingChallenges > 0)
        {
            if (NetworkCheck.HasConnection())
            {
#pragma warning disable CS0618 // Type or member is obsolete
                sceneStates.ShowViewState(ChallengeViewState.FindChallenge);
#pragma warning restore CS0618 // Type or member is obsolete
            }
            else
            {
                GameManager.ShowError(LanguageManager.Get("fail_new_challenge"), LanguageManager.Get("notif_fail_new_chall"), null, null, "NoConnection");
            }
        }
        else
        {
            GameManager.ShowPerkUpgrade(Perks.medicalTeam);
        }
    }

    private void CurrentChallengeClicked(PChallenge currentChallenge)
    {
        if (NetworkCheck.HasConnection())
        {
            // Set before the request so this challenge is current while loading.
            sceneStates.SetCurrentChallenge(currentChallenge);
            GameManager.ShowLoading();
            // On success the fetched data is merged into the existing object and saved to the
            // current-challenges file before the opponent team is shown.
            ChallengesHTTPCalls.GetChallenge(currentChallenge.id, newChallenge =>
            {
                currentChallenge.UpdateChallenge(newChallenge);
                dataManager.SaveChallengesLocal(true);
                ShowOppositionTeam();
                // Set again because SetOppositionTeamView replaces the stored challenge with a
                // placeholder when this one has not started.
                sceneStates.SetCurrentChallenge(currentChallenge);
                NavigationManager.SetData("callengedata_pchallenge", currentChallenge);
                GameManager.CloseLoading();
            }, reason =>
            {
                // Cached data is used only when an opponent club was already stored; otherwise an
                // error is shown.
                if (currentChallenge.OpponentClubSet)
                {
                    //in case the challenge cant be obtained through the network, try and display the challenge locally instead
                    sceneStates.SetCurrentChallenge(currentChallenge);
                    NavigationManager.SetData("callengedata_pchallenge", currentChallenge);
                    ShowOppositionTeam();
                    GameManager.CloseLoading();
                }
                else
                {
                    GameManager.ShowError(LanguageManager.Get("unable_load_chal"), LanguageManager.Get("notif_unable_load_chal"), null, null, string.Empty);
                }
            });
        }
        else
        {
            GameManager.ShowMessage(LanguageManager.Get("you_offline"), LanguageManager.Get("notif_offline_challenges"), LanguageManager.Get("continue"));
        }
    }

    /// <summary>
    /// A cached challenge needs no network request, but the whole method still does nothing beyond
    /// a message when offline.
    /// </summary>
    private void PreviousChallengeClicked(PChallenge currentChallenge, PWinnings winnings)
    {
        if (NetworkCheck.HasConnection())
        {
            sceneStates.SetCurrentChallenge(currentChallenge);
            if (currentChallenge.OpponentClubSet)
            {
                //if we have the challenge cached, immediately show the results page with that info
                soundCtrl.PlayResultSound(currentChallenge.WinState(user.club.identityId));
                resultsController.ChallengeClicked(currentChallenge.thisClub.pClub, currentChallenge, winnings, false);
                sceneStates.ShowViewState(ChallengeViewState.ResultsList);
                NavigationManager.SetData("callengedata_pchallenge", currentChallenge, winnings);
            }
            else
            {
                //If we do not have the challenge cached, then get it from the server, save it locally and then display it
                GameManager.ShowLoading();
                ChallengesHTTPCalls.GetChallenge(currentChallenge.id, newChallenge =>
                {
                    currentChallenge.UpdateChallenge(newChallenge);
                    // Saved with false, so it goes to the previous-challenges file, unlike the
                    // current-challenge path, which saves with true.
                    dataManager.SaveChallengesLocal(false);
                    soundCtrl.PlayResultSound(currentChallenge.WinState(user.club.identityId));
                    resultsController.ChallengeClicked(currentChallenge.thisClub.pClub, currentChallenge, winnings, false);
                    sceneStates.ShowViewState(ChallengeViewState.ResultsList);
                    sceneStates.SetCurrentChallenge(currentChallenge);
                    NavigationManager.SetData("callengedata_pchallenge", currentChallenge, winnings);
                    GameManager.CloseLoading();
                }, reason =>
                {
                    GameManager.ShowError(LanguageManager.Get("unable_load_chal"), LanguageManager.Get("notif_unable_load_chal"), null, null, string.Empty);
                });
            }
        }
        else
        {
            GameManager.ShowMessage(LanguageManager.Get("you_offline"), LanguageManager.Get("notif_offline_challenges"), LanguageManager.Get("continue"));
        }
    }

    /// <summary>
    /// Uses the opponent of the stored current challenge, so a challenge with an opponent club must
    /// already be set.
    /// </summary>
    private void ShowOppositionTeam()
    {
        ShowOppositionTeam(sceneStates.currentChallenge.opponentClub.pClub);
    }

    public void SetSelectedOpposition(PClub club)
    {
        oppositionSelected = club;
    }

    /// <summary>
    /// The selection is stored first, the team view is built next, and the view state is switched
    /// last.
    /// </summary>
    public void ShowOppositionTeam(PClub club)
    {
        SetSelectedOpposition(club);
        SetOppositionTeamView(club);
        sceneStates.ShowViewState(ChallengeViewState.OpponentTeamView);
    }

    /// <summary>
    /// Used as the click handler of the finder's user list.
    /// </summary>
    private void ShowOppositionTeam(PChallenger challenger)
    {
        // The club is fetched only when no team data is present. The result is copied into
        // challenger.club, or becomes it when the entry has no club yet.
        if(challenger.club == null || challenger.club.pTeams == null || challenger.club.pTeams.Count == 0)
        {
            GameManager.ShowLoading();
            ChallengesHTTPCalls.GetClub(challenger.pClubId, tempClub =>
            {
                if(challenger.club == null)
                    challenger.club = tempClub;
                else
                    challenger.club.CopyOver(tempClub);
                ShowOppositionTeam(challenger.club);
                GameManager.CloseLoading();
            });
        }
        else
        {
            ShowOppositionTeam(challenger.club);
        }
    }

    /// <summary>
    /// Chooses the button label from the challenge state. No challenge, or one not yet started,
    /// gives a placeholder and "challenge" with the checkbox off. If the user is not the challenger
    /// and has not countered, and timeRemainingForCounterChallenge parses to a positive span (for
    /// example "01:30:00", 5400 seconds), the label is "counter_challenge". Anything else,
    /// including "00:00:00" or text that does not parse, gives "view_my_team".
    /// </summary>
    private void SetOppositionTeamView(PClub club)
    {
        sceneStates.teamView.Initialise(club, TeamModificationLevel.NoModifcation);

        PChallenge currentChallenge = sceneStates.currentChallenge;
        //if there is no challenge, or if there is a challenge and the challenge has not yet started
        if (currentChallenge == null || !currentChallenge.isStarted)
        {
            //set a fake current challenge
            currentChallenge = new PChallenge();
            currentChallenge.thisClub = new PChallengeClub();
            currentChallenge.thisClub.pClub = user.club;
            currentChallenge.opponentClub = new PChallengeClub();
            currentChallenge.opponentClub.pClub = club;
            currentChallenge.isStarted = false;
            // Storing the placeholder lets ChallengeBtnClicked treat it as not started and create
            // a new challenge against this club.
            this.sceneStates.SetCurrentChallenge(currentChallenge);
            NavigationManager.SetData("callengedata_pchallenge", currentChallenge);
            //set the right button text and checkbox
            sceneStates.teamView.SetButtons(LanguageManager.Get("challenge", ModifierType.UpperCase), false);
        }
        else if (!currentChallenge.isCountered && !currentChallenge.isChallenger && System.TimeSpan.TryParse(currentChallenge.timeRemainingForCounterChallenge, out System.TimeSpan timeLeft) && timeLeft.TotalSeconds > 0)
        {
            sceneStates.teamView.SetButtons(LanguageManager.Get("counter_challenge", ModifierType.UpperCase), true);
        }
        else
        {
            //set the right button text and checkbox
            sceneStates.teamView.SetButtons(LanguageManager.Get("view_my_team", ModifierType.UpperCase), true);
        }
        // Records for navigation that the opponent's team, not the user's, is on screen.
        NavigationManager.SetData("resultsismyteam_bool", false);
    }

    /// <summary>
    /// Builds the user's own team with full editing. The start button shows when there is no
    /// challenge, when it has not started, or when a counter is still possible under the same rule
    /// as SetOppositionTeamView. Otherwise the button text is empty.
    /// </summary>
    public void SetUserTeamView()
    {
        PChallenge currentChallenge = sceneStates.currentChallenge;
        sceneStates.teamView.Initialise(user.club, TeamModificationLevel.FullModification);

        if (currentChallenge == null || !currentChallenge.isStarted || ((!currentChallenge.isCountered && !currentChallenge.isChallenger) && System.TimeSpan.TryParse(currentChallenge.timeRemainingForCounterChallenge, out System.TimeSpan timeLeft) && timeLeft.TotalSeconds > 0))
        {
            sceneStates.teamView.SetButtons(LanguageManager.Get("start_challenge", ModifierType.UpperCase), false);
        }
        else
        {
            sceneStates.teamView.SetButtons(string.Empty, true);
        }
        NavigationManager.SetData("resultsismyteam_bool", true);
    }

    /// <summary>
    /// Two steps: from the opponent view it only switches to the user's team, and from any other
    /// view with an opponent selected it sends the create or counter request.
    /// </summary>
    public void ChallengeBtnClicked()
    {
        if (sceneStates.viewState == ChallengeViewState.OpponentTeamView)
        {
            SetUserTeamView();
            sceneStates.ShowViewState(ChallengeViewState.UserTeamView);
        }
        else if (oppositionSelected != null)
        {
            PChallenge currentChallenge = sceneStates.currentChallenge;
            //if there is no current challenge or the current challenge has not started, then create a new challenge
            if (currentChallenge == null || !currentChallenge.isStarted)
            {
                GameManager.ShowLoading();
                // User data is refreshed before the event is built, so the balances and remaining
                // count are read after the refresh.
                ChallengesHTTPCalls.CreateChallenge(oppositionSelected.identityId, newChallenge =>
                {
                    this.user.RefreshData(ready =>
                    {
                        soundCtrl.PlayerStartChallenge();
                        var eventProperties = new Dictionary<string, string> {
                            { "coinsBalance", user.club.pCoinsBalance.ToString() },
                            { "dollarsBalance", user.club.pFinancialBalance.ToString() },
                            { "challengesRemaining", user.club.remainingChallenges.ToString() }
                        };

                        // The challenge id is added only when the server returned a challenge
                        // object.
                        if(newChallenge != null)
                        {
                            eventProperties.Add("challengeId", newChallenge.id);
                        }
                        FirebaseAnalyticsController.FirebaseLogEvent("startChallenge", eventProperties);
                        this.Initialise(true);
                    });
                });
            }
            //If we are to counter a challenge, and the current challenge is not countered and the user is not the challenger, then we go ahead and counter
            else if (!currentChallenge.isCountered && !currentChallenge.isChallenger && System.TimeSpan.TryParse(currentChallenge.timeRemainingForCounterChallenge, out System.TimeSpan timeLeft) && timeLeft.TotalSeconds > 0)
            {
                GameManager.ShowLoading();
                // Countering sends the existing challenge id rather than the opponent's identity.
                ChallengesHTTPCalls.CounterChallenge(currentChallenge.id, newChallenge =>
                {
                    GameManager.ShowLoading();
                    this.user.RefreshData(ready =>
                    {
                        soundCtrl.PlayerStartChallenge();
                        var eventProperties = new Dictionary<string, string> {
                            { "coinsBalance", user.club.pCoinsBalance.ToString() },
                            { "dollarsBalance", user.club.pFinancialBalance.ToString() },
                            { "challengesRemaining", user.club.remainingChallenges.ToString() }
                        };

                        if (newChallenge != null)
                        {
                            eventProperties.Add("challengeId", newChallenge.id);
                        }
                        FirebaseAnalyticsController.FirebaseLogEvent("counterChallenge", eventProperties);
                        this.Initialise(true);
                    });
                });
            }
        }
    }

    /// <summary>
    /// Replaces the local captain reference with the matching player from the returned team, so the
    /// info panel shows the server's data.
    /// </summary>
    private void MakeCaptain(PPlayer captain)
    {
        GameManager.ShowLoading();
        TeamViewHTTPCalls.MakeCaptain(captain.rlPlayer.id, (PTeam team) =>
        {
            // Null slots are skipped; if no id matches, Array.Find returns null and that null is
            // passed to SetPlayer.
            captain = Array.Find(team.pPlayers, player => { return player != null && player.rlPlayer.id == captain.rlPlayer.id; });
            user.SetDefaultTeam(team);
            sceneStates.playerInfo.SetPlayer(captain, TeamModificationLevel.FullModification, user.club.isSetupFinished);
            GameManager.CloseLoading();
        });
    }

    /// <summary>
    /// After the sale succeeds, the updated club replaces the user's club and navigation steps
    /// back.
    /// </summary>
    private void SellPlayer(PPlayer pPlayer)
    {
        TeamViewHTTPCalls.SellPlayerWithPrompt(pPlayer.rlPlayer, (updatedClub) =>
        {
            user.UpdateUserClub(updatedClub);
            NavigationManager.Back();
        });
    }

    /// <summary>
    /// The user team view is rebuilt only while it is on screen, so its buttons reflect the swapped
    /// team.
    /// </summary>
    private void PlayersSwapped(PTeam team)
    {
        GameManager.CloseLoading();
        user.UpdateUserTeam(team);
        if (sceneStates.viewState == ChallengeViewState.UserTeamView)
        {
            this.SetUserTeamView();
        }
    }

    private void PlayerClicked(PPlayer player)
    {
        // Ignores empty slots: a null player or one whose rlPlayer id is empty.
        if (player == null || string.IsNullOrEmpty(player.rlPlayer.id)) return;
        // Editing is allowed only from the user's own team view.
        var teamModLvL = sceneStates.viewState == ChallengeViewState.UserTeamView ? TeamModificationLevel.FullModification : TeamModificationLevel.NoModifcation;
        sceneStates.ShowPlayerInfo(player, teamModLvL, user.club.isSetupFinished);
    }

    public void ViewCurrentTeamPoints()
    {
        sceneStates.ViewTeamPoints();
    }

    /// <summary>
    /// Starts a user data refresh without waiting for it. WinState then picks the outcome: a
    /// positive value plays the win animation, zero plays the draw animation, and a negative value
    /// returns straight to the previous list. With addedExtra true, the animation is given
    /// totalWinningsWithExtra instead of totalWinnings.
    /// </summary>
    private void WinningsClaimed(PWinnings winnings, bool addedExtra)
    {
        user.RefreshData(null);
        GameManager.CloseLoading();
        //if we have won the challenge, show the win animation
        int challengeResult = sceneStates.currentChallenge.WinState(user.club.identityId);
        int winningsValue = addedExtra ? winnings.totalWinningsWithExtra : winnings.totalWinnings;
        if (challengeResult > 0)
        {
            // The callback given to the animation shows the previous-challenges list.
            ChallengesWinningsAnimation animation = Instantiate(winningAnimationGO, new Vector3(0, 0, -5), Quaternion.identity).GetComponent<ChallengesWinningsAnimation>();
            animation.Initialise(sceneStates.currentChallenge, winningsValue, () =>
            {
                sceneStates.ShowViewState(ChallengeViewState.PreviousChallenges);
            });
        }
        //else if we have drawn the challenge, show the draw animation
        else if (challengeResult == 0)
        {
            ChallengesWinningsAnimation animation = Instantiate(drawAnimationGO, new Vector3(0, 0, -5), Quaternion.identity).GetComponent<ChallengesWinningsAnimation>();
            animation.Initialise(sceneStates.currentChallenge, winningsValue, () =>
            {
                sceneStates.ShowViewState(ChallengeViewState.PreviousChallenges);
            });
        }
        //otherwise just show the same info again
        else
        {
            sceneStates.ShowViewState(ChallengeViewState.PreviousChallenges);
        }
    }

    private void OnDestroy()
    {
        // Handlers are removed only while GameManager still exists.
        if (GameManager.exists)
        {
            this.sceneStates.teamView.onPlayersSwapped -= PlayersSwapped;
            this.sceneStates.previousChallenges.onWinningsClaimed -= WinningsClaimed;
            this.sceneStates.playerInfo.onMakeCaptain -= MakeCaptain;
        }
    }

    /// <summary>
    /// Passes the club's incentivized-invite data to the invite flow.
    /// </summary>
    public void SendFacebookInvites()
    {
        FacebookInvites.instance.StartInvite(user.club.incentivizedInvites);
    }
}
