/*
 * Switches the challenge results screen between a club's player list and one player's points
 * breakdown. ChallengeClicked and PointsRecordClicked first store the club, challenge, winnings
 * and current flag through Initialise. They then rebuild the list and wire its callbacks, so list
 * clicks and breakdown paging come back to this controller. The view is changed through the
 * sibling ChallengesController's sceneStates, and ShowViewState activates only the panel that
 * matches.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengesResultsController : MonoBehaviour
{
    public ChallengesResultsList resultsList;
    public ChallengesResultsBreakdown resultsBreakdown;

    private ChallengesController _controller;
    /// <summary>
    /// Finds the ChallengesController on the same GameObject on first use and caches it.
    /// </summary>
    private ChallengesController controller
    {
        get
        {
            if (_controller == null)
            {
                _controller = GetComponent<ChallengesController>();
            }
            return _controller;
        }
    }

    private string userClubId;
    private string clubId;
    private PClub club;
    private PChallenge challenge;
    private PWinnings winnings;
    private bool isCurrent;

    /// <summary>
    /// Must run before ShowPointsRecord or ShowBreakdown, since both read the fields set here. Each
    /// call reassigns both callbacks, replacing the earlier ones.
    /// </summary>
    private void Initialise(PClub club, PChallenge challenge, PWinnings winnings, bool isCurrent)
    {
        userClubId = GameManager.instance.user.club.identityId;
        clubId = club.identityId;
        this.club = club;
        this.challenge = challenge;
        this.isCurrent = isCurrent;
        this.winnings = winnings;
        resultsBreakdown.onPlayerIndexChanged = ShowPointsRecord;
        resultsList.onShowClubBreakdownClicked = ShowBreakdown;
    }

    /// <summary>
    /// Called when the breakdown pages between players. An index past either end wraps around: with
    /// 11 players, 11 becomes 0 and -1 becomes 10.
    /// </summary>
    private void ShowPointsRecord(int index)
    {
        if (challenge == null)
        {
            return;
        }

        if (index < 0)
        {
            // Bounds come from the shown club's default team, the team the player is taken from.
            index = club.GetDefaultTeam().pPlayers.Length - 1;
        }
        else if (index >= club.GetDefaultTeam().pPlayers.Length)
        {
            index = 0;
        }

        // The own-club flag is true only when the shown club is the user's club.
        resultsBreakdown.Setup(clubId, challenge, winnings, club.GetDefaultTeam().pPlayers[index], index, userClubId == clubId, isCurrent);
        controller.sceneStates.ShowViewState(ChallengeViewState.ResultsBreakdown);
    }

    private void ShowBreakdown(bool challenger)
    {
        // Picks the challenger or challengee side. If that side is the club already shown, nothing
        // happens, so only the other club's list is ever opened.
        PChallengeClub challengeClub = challenger ? challenge.challenger : challenge.challengee;
        if (challengeClub.pClub.identityId != club.identityId)
        {
            ChallengeClicked(challengeClub.pClub, challenge, winnings, isCurrent);
        }
    }

    public void ChallengeClicked(PClub club, PChallenge challenge, PWinnings winnings, bool isCurrent)
    {
        Initialise(club, challenge, winnings, isCurrent);
        resultsList.Initialise(club, challenge, winnings, isCurrent);
        resultsList.onRecordClicked = PointsRecordClicked;
        controller.sceneStates.ShowViewState(ChallengeViewState.ResultsList);
    }

    /// <summary>
    /// Opens a player breakdown directly, but first rebuilds the list for the same club so the list
    /// state matches.
    /// </summary>
    public void PointsRecordClicked(PClub club, PChallenge challenge, PWinnings winnings, bool isCurrent, PPlayer player, int index)
    {
        Initialise(club, challenge, winnings, isCurrent);
        resultsList.Initialise(club, challenge, winnings, isCurrent);
        resultsList.onRecordClicked = PointsRecordClicked;
        PointsRecordClicked(player, index);
    }

    /// <summary>
    /// Does nothing until Initialise has stored a challenge.
    /// </summary>
    private void PointsRecordClicked(PPlayer player, int index)
    {
        if (challenge != null)
        {
            resultsBreakdown.Setup(clubId, challenge, winnings, player, index, userClubId == clubId, isCurrent);
            controller.sceneStates.ShowViewState(ChallengeViewState.ResultsBreakdown);
        }
    }

    public void ShowViewState(ChallengeViewState viewState)
    {
        resultsList.Show(viewState == ChallengeViewState.ResultsList);
        resultsBreakdown.Show(viewState == ChallengeViewState.ResultsBreakdown);
    }
}
