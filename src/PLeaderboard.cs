/*
 * Leaderboard response data for JsonUtility: the club's own standing kept apart from the full
 * standings, each record with points, rank, names and picture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Leaderboard

/// <summary>
/// Response from GET player/leaderboard
/// </summary>
[Serializable]
public class PLeaderboard
{
	public string type;
	public string scope;
	public PLeaderboardRecord thisPClubStanding;

	public List<PLeaderboardRecord> standings;
}

[Serializable]
public class PLeaderboardRecord
{
	public int points;
	public int rank;
	public string pClubName;
	public string pManagerName;
	public string pClubId;

	public PPic pic;
}

#endregion
