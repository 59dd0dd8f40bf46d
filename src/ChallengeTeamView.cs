/*
 * Team view for the challenges screens. It extends TeamView with landscape copies of the
 * substitution and transfer counters, a challenge button and a points button. Start sets margins
 * for the current orientation and subscribes to user refreshes, which update the stored club and
 * both sets of counters until OnDestroy unsubscribes. Initialise shows the counters only under
 * full modification, and only the pair that matches the orientation.
 */
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeTeamView : TeamView
{
    [SerializeField]
    protected Text subsValueLandscape;
    [SerializeField]
    protected Text transfersValueLandscape;

    public Button challengeBtn;
    public Button pointsBtn;

    public RectTransform topContentTr;
    public RectTransform teamNameContainer;
    public RectTransform subsTrPortrait;
    public RectTransform subsTrLandscape;
    public RectTransform transferTrPortrait;
    public RectTransform transferTrLandscape;
    public RectTransform bottomBtnTr;
    public Text teamName;

    public NavigationPage navPage { get { return GetComponent<NavigationPage>(); } }

    protected override void Start()
    {
        base.Start();
        User.UserRefreshed += UserRefresed;

        // Left offsets are 550 for the buttons and 490 for the team name in landscape, and 150 and
        // 0 in portrait. Orientation is read only here, so a later rotation does not redo this
        // layout.
        if (OrientationManager.IsLandscape())
        {
            bottomBtnTr.offsetMin = new Vector2(550, bottomBtnTr.offsetMin.y);
            teamNameContainer.offsetMin = new Vector2(490, teamNameContainer.offsetMin.y);
        }
        else
        {
            bottomBtnTr.offsetMin = new Vector2(150, bottomBtnTr.offsetMin.y);
            teamNameContainer.offsetMin = new Vector2(0, teamNameContainer.offsetMin.y);
        }
    }

    public override void Initialise(PClub currentClub, TeamModificationLevel modLevel)
    {
        base.Initialise(currentClub, modLevel);

        // At most one subs and one transfer container end up active. For example, full
        // modification in portrait shows only the two portrait ones.
        bool modEnabled = modLevel == TeamModificationLevel.FullModification;
        bool isLandscape = OrientationManager.IsLandscape();
        subsTrPortrait.gameObject.SetActive(modEnabled && !isLandscape);
        subsTrLandscape.gameObject.SetActive(modEnabled && isLandscape);
        transferTrPortrait.gameObject.SetActive(modEnabled && !isLandscape);
        transferTrLandscape.gameObject.SetActive(modEnabled && isLandscape);
        
        teamName.text = string.Format("<b>{0}</b> - {1}", currentClub.name, currentClub.pManagerName);
    }

    public void Show(bool show, bool showOpponent)
    {
        if (show)
        {
            // The navigation state records whether the opponent's team or the user's own team is
            // being viewed.
            NavigationState state = showOpponent ? NavigationState.Challenges_TeamOpponent : NavigationState.Challenges_TeamUser;
            navPage.Showing(state);
        }

        gameObject.SetActive(show);
    }

    private void UserRefresed(PClub currentClub)
    {
        // Replaces the stored club with the refreshed one before redrawing the counters.
        this.currentClub = currentClub;
        SetSubsAndTransfers(currentClub);
    }

    public void SetButtons(string challengeTxt, bool showPointsView)
    {
        // A null or empty label hides the challenge button; otherwise the label goes into its
        // child Text.
        if(string.IsNullOrEmpty(challengeTxt))
        {
            challengeBtn.gameObject.SetActive(false);
        }
        else
        {
            challengeBtn.GetComponentInChildren<Text>().text = challengeTxt;
            challengeBtn.gameObject.SetActive(true);
        }

        pointsBtn.gameObject.SetActive(showPointsView);
    }

    protected override void SetSubsAndTransfers(PClub club)
    {
        // The base call fills the portrait counters, and the landscape copies get the same values.
        base.SetSubsAndTransfers(club);
        subsValueLandscape.text = club.remainingSubstitutions.ToString();
        transfersValueLandscape.text = club.remainingTransfers.ToString();
    }

    private void OnDestroy()
    {
        User.UserRefreshed -= UserRefresed;
    }
}
