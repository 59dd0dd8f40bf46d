/*
 * Coordinates the challenge scene's pages. It wires each page's back event to GoBack, switches
 * which page is visible through ShowViewState, and rebuilds a page from saved navigation data when
 * the user returns to it. Initialise either restores the navigation item being loaded for this
 * scene or opens the current or previous challenge list. GoBack first reads the stored challenge,
 * winnings, team flag, player index and info player, then shows the requested page. When that page
 * lacks what it needs, GoBack falls back to the latest matching Current, Previous or Finder entry
 * in the navigation history, or to Current if there is none.
 */
using RenneVo.Tools;
using UnityEngine;

public class ChallengesSceneState : MonoBehaviour
{
	private ChallengesController _controller;
	public ChallengesCurrent currentChallenges;
	public ChallengesPrevious previousChallenges;
	public ChallengeFinder finder;
	public ChallengeTeamView teamView;
	public PlayerInformation playerInfo;
	[Space]
	[SerializeField] private RectTransform backImage;
	private User user;
	/// <summary>
	/// The last state given to ShowViewState; the parameterless ViewTeamPoints reads it to tell the
	/// user's team from the opponent's.
	/// </summary>
	public ChallengeViewState viewState;

	public PChallenge currentChallenge
	{
		get; private set;
	}

	/// <summary>
	/// The controller is looked up once and cached, unlike the results controller and data manager,
	/// which are fetched on every access.
	/// </summary>
	private ChallengesController controller
	{
		get
		{
			if(_controller == null)
			{
				_controller = GetComponent<ChallengesController>();
			}
			return _controller;
		}
	}
	private ChallengesResultsController resultsController { get { return GetComponent<ChallengesResultsController>(); } }
	private ChallengesDataManager dataManager { get { return GetComponent<ChallengesDataManager>(); } }

	void Start()
	{
		// Subscribes GoBack to the back events of all six pages, and OnDestroy removes the same
		// six.
		currentChallenges.navPage.onBackShow += GoBack;
		previousChallenges.navPage.onBackShow += GoBack;
		finder.navPage.onBackShow += GoBack;
		teamView.navPage.onBackShow += GoBack;

		resultsController.resultsList.navPage.onBackShow += GoBack;
		resultsController.resultsBreakdown.navPage.onBackShow += GoBack;

		currentChallenges.navPage.UpdateNavigationPages();
		previousChallenges.navPage.UpdateNavigationPages();
		finder.navPage.UpdateNavigationPages();
		teamView.navPage.UpdateNavigationPages();
		resultsController.resultsList.navPage.UpdateNavigationPages();
		resultsController.resultsBreakdown.navPage.UpdateNavigationPages();
	}

	void OnDestroy()
	{
		if(GameManager.exists)
		{
			currentChallenges.navPage.onBackShow -= GoBack;
			previousChallenges.navPage.onBackShow -= GoBack;
			finder.navPage.onBackShow -= GoBack;
			teamView.navPage.onBackShow -= GoBack;

			resultsController.resultsList.navPage.onBackShow -= GoBack;
			resultsController.resultsBreakdown.navPage.onBackShow -= GoBack;
		}
	}

	public void Initialise(User user, bool showCurrent)
	{
		this.user = user;
		finder.Initialise(user.club);
		var currentNavItem = GameManager.navigation.current;
		// When navigation is currently loading this scene, the page is rebuilt from that item's
		// state instead of opening a list.
		if(currentNavItem != null && currentNavItem.scene == SolmebexScenes.Challenges && currentNavItem.beingLoaded)
		{
			GoBack(GameManager.navigation.current.state, null);
		}
		else
		{
			if(showCurrent)
				currentChallenges.Initialise(user.club, dataManager);
			else
				previousChallenges.Initialise(user.club, dataManager);

			ShowViewState(showCurrent ? ChallengeViewState.CurrentChallenges : ChallengeViewState.PreviousChallenges);
		}
	}

	public void ShowPlayerInfo(PPlayer player, TeamModificationLevel modLevel, bool isSetupFinished)
	{
		playerInfo.SetPlayer(player, modLevel, user.club.isSetupFinished);
		ShowViewState(ChallengeViewState.PlayerInfo);
		// Saves the player so that GoBack for Player_Info can show the same player again.
		NavigationManager.SetData("callengeplayerInfo_pplayer", player);
	}

	public void ShowViewState(ChallengeViewState viewState)
	{
		// Each page is shown only when the state matches. The team view's second argument tells
		// the opponent view from the user view.
		currentChallenges.Show(viewState == ChallengeViewState.CurrentChallenges);
		previousChallenges.Show(viewState == ChallengeViewState.PreviousChallenges);
		finder.Show(viewState == ChallengeViewState.FindChallenge);
		teamView.Show(viewState == ChallengeViewState.OpponentTeamView || viewState == ChallengeViewState.UserTeamView, viewState == ChallengeViewState.OpponentTeamView);
		playerInfo.Show(viewState == ChallengeViewState.PlayerInfo);

		resultsController.ShowViewState(viewState);

		switch(viewState)
		{
			case ChallengeViewState.CurrentChallenges:
			case ChallengeViewState.PreviousChallenges:
				// List states stretch the back image with zero values. Team views pass 480 to the
				// anchor helper only in landscape, and every other state hides the image.
				RectTransformHelper.SetAnchor(backImage, RectTransformHelper.AnchorPresets.StretchAll, 0, 0, 0, 0, 0, 0);
				backImage.gameObject.SetActive(true);
				break;
			case ChallengeViewState.UserTeamView:
			case ChallengeViewState.OpponentTeamView:
				if(OrientationManager.IsLandscape())
					RectTransformHelper.SetAnchor(backImage, RectTransformHelper.AnchorPresets.StretchAll, 0, 0, 480, 0, 0, 0);
				else
					RectTransformHelper.SetAnchor(backImage, RectTransformHelper.AnchorPresets.StretchAll, 0, 0, 0, 0, 0, 0);
				backImage.gameObject.SetActive(true);
				break;
			default:
				backImage.gameObject.SetActive(false);
				break;
		}

		this.viewState = viewState;
	}

	public void GoBack(NavigationState state, NavigationItem removed)
	{
		// Defaults used when nothing was saved: no winnings, the team flag set to true, the first
		// player, and no info player.
		PWinnings winnings = null;
		bool breakDownIsSold = true;
		int resultsIndex = 0;
		PPlayer infoPlayer = null;

		switch(state)
		{
			case NavigationState.Challenges_TeamUser:
			case NavigationState.Challenges_TeamOpponent:
			case NavigationState.Challenges_ResultsList:
			case NavigationState.Challenges_ResultsBreakdown:
			case NavigationState.Player_Info:
				// Saved data is read only for pages that need a challenge. Element 0 is the
				// challenge, and element 1, if present, is the winnings.
				if(NavigationManager.HasData("callengedata_pchallenge"))
				{
					var data = NavigationManager.GetData("callengedata_pchallenge");

					currentChallenge = (PChallenge)data[0];
					winnings = data.Length > 1 ? (PWinnings)data[1] : null;
					// For a challenge that has not started, the opponent club is selected again on
					// the controller.
					if(!currentChallenge.isStarted)
					{
						controller.SetSelectedOpposition(currentChallenge.opponentClub.pClub);
					}

					// True only when the flag was saved and is true. Later it picks the user's
					// club (true) or the opponent's club (false).
					breakDownIsSold = NavigationManager.HasData("resultsismyteam_bool") && (bool)NavigationManager.GetData("resultsismyteam_bool")[0];
					if(NavigationManager.HasData("resultsplayerindex_int"))
					{
						resultsIndex = (int)NavigationManager.GetData("resultsplayerindex_int")[0];
					}

					if(NavigationManager.HasData("callengeplayerInfo_pplayer"))
					{
						infoPlayer = (PPlayer)NavigationManager.GetData("callengeplayerInfo_pplayer")[0];
					}
				}
				break;
		}

		switch(state)
		{
			case NavigationState.Challenges_Previous:
				previousChallenges.Initialise(user.club, dataManager);
				ShowViewState(ChallengeViewState.PreviousChallenges);
				break;
			case NavigationState.Challenges_Current:
				currentChallenges.Initialise(user.club, dataManager);
				ShowViewState(ChallengeViewState.CurrentChallenges);
				break;
			case NavigationState.Challenges_Finder:
				ShowViewState(ChallengeViewState.FindChallenge);
				break;
			case NavigationState.Challenges_TeamUser:
				// Without a restored challenge, the club comes from the finder's selected club.
				var club = 
					currentChallenge != null ? 
						currentChallenge.opponentClub.pClub
						: finder.usersList.selectedClub.club;
				// A club with no teams falls back to the latest Current or Finder entry, or to
				// Current. The re-entry lands on a list or finder state, which does not call
				// GoBack again.
				if(club == null || club.pTeams == null || club.pTeams.Count == 0)
				{
					var navItem = NavigationManager.GetLatestNavigationItem(
						new NavigationTuple(SolmebexScenes.Challenges, NavigationState.Challenges_Current),
						new NavigationTuple(SolmebexScenes.Challenges, NavigationState.Challenges_Finder)
					);
					if(navItem != null)
						GoBack(navItem.state, null);
					else
						GoBack(NavigationState.Challenges_Current, null);
				}
				else
				{
					controller.SetUserTeamView();
					ShowViewState(ChallengeViewState.UserTeamView);
				}
				break;
			case NavigationState.Challenges_TeamOpponent:
				var opClub = 
					currentChallenge != null ? 
						currentChallenge.opponentClub.pClub
						: finder.usersList.selectedClub.club;
				if(opClub == null || opClub.pTeams == null || opClub.pTeams.Count == 0)
				{
					var navItem = NavigationManager.GetLatestNavigationItem(
						new NavigationTuple(SolmebexScenes.Challenges, NavigationState.Challenges_Current),
						new NavigationTuple(SolmebexScenes.Challenges, NavigationState.Challenges_Finder)
					);
					if(navItem != null)
						GoBack(navItem.state, null);
					else
						GoBack(NavigationState.Challenges_Current, null);
				}
				else
				{
					// The opponent view is shown through the controller, not through ShowViewState
					// here.
					controller.ShowOppositionTeam(opClub);
				}
				break;
			case NavigationState.Player_Info:
				if(currentChallenge != null && infoPlayer != null)
				{
					// When the saved flag is true, player info opens with no modification allowed;
					// otherwise it opens with full modification.
					ShowPlayerInfo(infoPlayer, breakDownIsSold ? TeamModificationLevel.NoModifcation : TeamModificationLevel.FullModification, user.club.isSetupFinished);
					ShowViewState(ChallengeViewState.PlayerInfo);
				}
				else
				{
					var navItem = NavigationManager.GetLatestNavigationItem(
						new NavigationTuple(SolmebexScenes.Challenges, NavigationState.Challenges_Current),
						new NavigationTuple(SolmebexScenes.Challenges, NavigationState.Challenges_Previous),
						new NavigationTuple(SolmebexScenes.Challenges, NavigationState.Challenges_Finder)
					);
					if(navItem != null)
						GoBack(navItem.state, null);
					else
						GoBack(NavigationState.Challenges_Current, null);
				}
				break;

			case NavigationState.Challenges_ResultsList:
				if(currentChallenge != null)
				{
					var myTeamClub = breakDownIsSold ? currentChallenge.thisClub.pClub : currentChallenge.opponentClub.pClub;
					// Reopens the results list for the chosen club, and passes true as the last
					// argument when no winnings were saved.
					controller.resultsController.ChallengeClicked(myTeamClub, currentChallenge, winnings, winnings == null);
				}
				else
				{
					var navItem = NavigationManager.GetLatestNavigationItem(new NavigationTuple(SolmebexScenes.Challenges, NavigationState.Challenges_Current), new NavigationTuple(SolmebexScenes.Challenges, NavigationState.Challenges_Previous));
					if(navItem != null)
						GoBack(navItem.state, null);
					else
						GoBack(NavigationState.Challenges_Current, null);
				}
				break;

			case NavigationState.Challenges_ResultsBreakdown:
				if(currentChallenge != null)
				{
					var myTeamClub = breakDownIsSold ? currentChallenge.thisClub.pClub : currentChallenge.opponentClub.pClub;
					// The player is taken from the club's default team at the saved index, and a
					// null entry sends the user to the current list.
					var breakPlayer = myTeamClub.GetDefaultTeam().pPlayers[resultsIndex];
					if(breakPlayer == null)
					{
						GoBack(NavigationState.Challenges_Current, null);
					}
					else
					{
						controller.resultsController.PointsRecordClicked(myTeamClub, currentChallenge, winnings, winnings == null, breakPlayer, resultsIndex);
						ShowViewState(ChallengeViewState.ResultsBreakdown);
					}
				}
				else
				{
					var navItem = NavigationManager.GetLatestNavigationItem(new NavigationTuple(SolmebexScenes.Challenges, NavigationState.Challenges_Current), new NavigationTuple(SolmebexScenes.Challenges, NavigationState.Challenges_Previous));
					if(navItem != null)
						GoBack(navItem.state, null);
					else
						GoBack(NavigationState.Challenges_Current, null);
				}
				break;
			default:
				// Any state not handled above leaves the scene by going home.
				NavigationManager.ToHome();
				break;
		}
	}

	public void ViewTeamPoints()
	{
		// In UserTeamView the user's own club is used, and in any other state the opponent's club
		// is used.
		ViewTeamPoints(viewState == ChallengeViewState.UserTeamView);
	}

	public void ViewTeamPoints(bool isMyTeam)
	{
		if(isMyTeam)
		{
			// Points are always opened with no winnings and true for the last argument.
			resultsController.ChallengeClicked(currentChallenge.thisClub.pClub, currentChallenge, null, true);
		}
		else
		{
			resultsController.ChallengeClicked(currentChallenge.opponentClub.pClub, currentChallenge, null, true);
		}
		ShowViewState(ChallengeViewState.ResultsList);
	}

	public void SetCurrentChallenge(PChallenge currentChallenge)
	{
		this.currentChallenge = currentChallenge;
	}
}
