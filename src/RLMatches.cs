using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Response from GET rlmatches
/// </summary>
[Serializable]
public class RlMatchesList
{
	public List<RlMatch> rlMatches;
}

[Serializable]
public class RlMatch
{
	public string id;
	public string widgetId;
	public string status;
	public string scheduled;

	public bool isStartTimeTBD;
	public bool hasDefaultPlayers;
	public bool hasOpenChallengesPlayers;

	public int totalPoints;

	public IdName rlLeague;
	public RlMatchTeam rlTeam1;
	public RlMatchTeam rlTeam2;

	/// <summary>
	/// A TBD start time takes precedence over the status string. A status that does not parse falls
	/// back to unknown.
	/// </summary>
	public FixtureStatus statusEnum
	{
		get
		{
			if(isStartTimeTBD)
				return FixtureStatus.toBeDecided;
			FixtureStatus? enumStatus = EnumsHelper.TryParse<FixtureStatus>(status);
			return enumStatus.HasValue ? (FixtureStatus)enumStatus : FixtureStatus.unknown;
		}
	}
}

[Serializable]
public class RlMatchTeam
{
	public string id;
	public string nickName;
	public string qualifier;
	public string result;

	public int score;

   /// <summary>
   /// A result that does not parse, including null, gives unknown.
   /// </summary>
   public FixtureResult resultEnum
	{
		get
		{
			FixtureResult? enumResult = EnumsHelper.TryParse<FixtureResult>(result);
			return enumResult.HasValue ? (FixtureResult)enumResult : FixtureResult.unknown;
		}
	}
}
