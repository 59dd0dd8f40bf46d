/*
 * Shows one player's team, position icon and challenge points split into detail panels. SetPoints
 * passes the team-card categories to the cards breakdown and the full points list to every detail
 * panel, all with the same click handler. Clicking a panel closes every other detail panel. It
 * also closes the cards panel unless that is the one clicked.
 */
using RenneVo.Tools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesResultsPlayerPoints : MonoBehaviour
{
    public Text team;
    public Image position;

    public ChallengePlayerPointsDetails[] pointsDetails;

    public ChallengesBreakdownCards cardsBd;

    public void SetPoints(PPlayer player)
    {
        List<PChallengePoints> points = player.challengePoints;
        team.text = player.rlPlayer.rlTeam.nickname;
        position.sprite = IconResources.GetPositionSprite(player.rlPlayer.rlPosition);

        // Only the three team-card categories go to the cards breakdown.
        List<PChallengePoints> cardPoints = points.FindAll(temp => temp.category == PCategory.TeamCardPoints || temp.category == PCategory.TeamCardHatTrickPoints || temp.category == PCategory.TeamCardReturnPoints);
        cardsBd.Set(cardPoints, player.rlPlayer.rlPosition, OnClickedRecord);

        foreach (ChallengePlayerPointsDetails pd in pointsDetails)
        {
            pd.Initialise(points, player.rlPlayer.rlPosition, OnClickedRecord);
        }
    }

    private void OnClickedRecord(ChallengePlayerPointsDetails clicked)
    {
        for (int i = 0; i < pointsDetails.Length; i++)
        {
            ChallengePlayerPointsDetails temp = pointsDetails[i];
            if (temp != clicked)
            {
                temp.Close();
                continue;
            }
            Debug.Log("Open: " + temp.gameObject.name);
        }

        if (cardsBd.pointDetails != clicked)
        {
            cardsBd.pointDetails.Close();
        }
    }
}
