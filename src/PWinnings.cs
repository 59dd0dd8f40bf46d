/*
 * Winnings data as filled by JsonUtility from the search and claim calls, split into claimed and
 * unclaimed lists, each entry carrying totals, team, stadium and manager figures and claim flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Response from GET pWinnings
/// </summary>
[Serializable]
public class PWinningsList
{
	public List<PWinnings> claimedWinnings;
	public List<PWinnings> unclaimedWinnings;
}

[Serializable]
public class PWinnings
{
	public string id;

	public int totalWinnings;
	public int totalWinningsWithExtra;
	public int team1Value;
	public int team2Value;
	public int totalTeamsValue;
	public int stadiumAttendance;
	public int stadiumTicketPrice;
	public int stadiumWinnings;
	public int managerLevel;
	public int managerPercentage;
	public int moneyGiven;
	public int extraPercentage;

	public float teamsValuePercentage;

	public bool isClaimed;
	public bool isExtraClaimed;
	public IdName pChallenge;
}
