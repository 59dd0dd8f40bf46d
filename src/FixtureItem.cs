/*
 * Fills one fixture row from an RlMatch: team names, scores once play has started, kick-off time
 * or status text, an earnings line for fixtures involving players, and fades on team names too
 * wide for their text boxes. The two status helpers decide whether scores and the date apply.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RenneVo.Tools;

public class FixtureItem : MonoBehaviour
{
    [SerializeField]
    Image leagueImg;
    [SerializeField]
    Text teamA;
    [SerializeField]
    Text teamB;
    [SerializeField]
    Text scoreA;
    [SerializeField]
    Text scoreB;
    [SerializeField]
    Text status;
    [SerializeField]
    Text solmebexDetTxt;
    [SerializeField]
    GameObject solmebexDetGo;
    [SerializeField]
    Image fadeTeamA;
    [SerializeField]
    Image fadeTeamB;

    /// <summary>
    /// GetComponent runs on every access; only Initialise uses this property.
    /// </summary>
    LayoutElement layout { get { return GetComponent<LayoutElement>(); } }

    public void Initialise(RlMatch fixture, Sprite leagueSpr)
    {
        leagueImg.sprite = leagueSpr;

        teamA.text = fixture.rlTeam1.nickName;
        teamB.text = fixture.rlTeam2.nickName;

        // The unknown and not_started statuses get both the date and dashes for scores; statuses
        // such as delayed or canceled show dashes and their description.
        if (FixtureStarted(fixture.statusEnum))
        {
            scoreA.text = fixture.rlTeam1.score.ToString();
            scoreB.text = fixture.rlTeam2.score.ToString();
        }
        else
        {
            scoreA.text = "-";
            scoreB.text = "-";
        }

        if (FixtureShowDate(fixture.statusEnum))
        {
            // fixture.scheduled must parse as a date, or Parse throws. A kick-off on the current
            // day shows only the time, e.g. 19:30; another day shows a day-month-year date, then
            // the time with the hour offset, e.g. 19:30 UTC+1.
            DateTime when = DateTime.Parse(fixture.scheduled);
            DateTime today = DateTime.Today;

            if (when.Year == today.Year && when.Month == today.Month && when.Day == today.Day)
            {
                status.text = string.Format("{0:HH:mm}", when);
            }
            else
            {
                status.text = string.Format("{0:dd-MMM-yy}\n{1:HH:mm UTCz}", when, when);
            }
        }
        else
        {
            status.text = fixture.statusEnum.ToDescription();
        }


        // Hide Solmebex Earnings
        if (!fixture.hasDefaultPlayers && !fixture.hasOpenChallengesPlayers)
        {
            // Rows with neither default nor open-challenge players are 150 high and hide the
            // earnings line; the others grow to 250 to show totalPoints.
            layout.preferredHeight = 150;
            solmebexDetGo.SetActive(false);
        }
        else
        {
            layout.preferredHeight = 250;
            solmebexDetGo.SetActive(true);
            solmebexDetTxt.text = LanguageManager.Format("ficture_earned_points", fixture.totalPoints);
        }

        // Trim long names
        fadeTeamA.gameObject.SetActive(teamA.rectTransform.rect.width <= LayoutUtility.GetPreferredWidth(teamA.rectTransform));
        // The fade shows when a box is no wider than the name's preferred width, meaning the name
        // does not fit; such names are left-aligned, and names that fit are centred.
        teamA.alignment = fadeTeamA.gameObject.activeSelf ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
        fadeTeamB.gameObject.SetActive(teamB.rectTransform.rect.width <= LayoutUtility.GetPreferredWidth(teamB.rectTransform));
        teamB.alignment = fadeTeamB.gameObject.activeSelf ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
    }

    private bool FixtureShowDate(FixtureStatus status)
    {
        switch (status)
        {
            case FixtureStatus.unknown:
            case FixtureStatus.not_started:
                return true;

            default:
                return false;
        }
    }

    private bool FixtureStarted(FixtureStatus status)
    {
        switch (status)
        {
            case FixtureStatus.unknown:
            case FixtureStatus.toBeDecided:
            case FixtureStatus.not_started:
            case FixtureStatus.delayed:
            case FixtureStatus.canceled:
                return false;

            default:
                return true;
        }
    }
}
