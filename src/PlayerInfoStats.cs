/*
 * Writes fourteen match statistics of a player into their Text fields, one ToString call per
 * field. When there are no statistics, or matchesPlayed is negative, every field shows a dash
 * instead, so numbers from a previously shown player never remain on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using RenneVo.Tools;

public class PlayerInfoStats : MonoBehaviour {
    [SerializeField]
    public Text matchesPlayed;
    [SerializeField]
    public Text cardsGiven;
    [SerializeField]
    public Text offsides;
    [SerializeField]
    public Text shotsOnGoal;
    [SerializeField]
    public Text shotsOffGoal;
    [SerializeField]
    public Text shotsBlocked;
    [SerializeField]
    public Text assists;
    [SerializeField]
    public Text goalsByHead;
    [SerializeField]
    public Text substitutedIn;
    [SerializeField]
    public Text substitutedOut;
    [SerializeField]
    public Text goalAttempts;
    [SerializeField]
    public Text cornerKicks;
    [SerializeField]
    public Text ownGoals;
    [SerializeField]
    public Text goalsScored;

    /// <summary>
    /// A negative matchesPlayed counts as "no data". PlayerInformation.SetStatistics uses the same
    /// test to decide whether to fetch statistics from the server, so the two checks must stay in
    /// step.
    /// </summary>
    public void SetStats(RlStatistics stats) {
        // Zero matches counts as valid data, so a player with matchesPlayed 0 shows "0" rather
        // than a dash.
        if (stats == null || stats.matchesPlayed < 0) {
            matchesPlayed.text = "-";
            cardsGiven.text = "-";
            offsides.text = "-";
            shotsOnGoal.text = "-";
            shotsOffGoal.text = "-";
            shotsBlocked.text = "-";
            assists.text = "-";
            goalsByHead.text = "-";
            substitutedIn.text = "-";
            substitutedOut.text = "-";
            goalAttempts.text = "-";
            cornerKicks.text = "-";
            ownGoals.text = "-";
            goalsScored.text = "-";

            return;
        }

        // Each value is printed as-is with ToString, with no formatting or range check.
        matchesPlayed.text = stats.matchesPlayed.ToString();
        cardsGiven.text = stats.cardsGiven.ToString();
        offsides.text = stats.offsides.ToString();
        shotsOnGoal.text = stats.shotsOnGoal.ToString();
        shotsOffGoal.text = stats.shotsOffGoal.ToString();
        shotsBlocked.text = stats.shotsBlocked.ToString();
        assists.text = stats.assists.ToString();
        goalsByHead.text = stats.goalsByHead.ToString();
        substitutedIn.text = stats.substitutedIn.ToString();
        substitutedOut.text = stats.substitutedOut.ToString();
        goalAttempts.text = stats.goalAttempts.ToString();
        cornerKicks.text = stats.cornerKicks.ToString();
        ownGoals.text = stats.ownGoals.ToString();
        goalsScored.text = stats.goalsScored.ToString();
    }
}
