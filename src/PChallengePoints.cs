using System;

[Serializable]
public class PChallengePoints {

	public string id;					// pChallengePointsId
	public string description;			// Golams Scored, Goals Conceded, End of Season
	public int category;				// MatchEvent = 1, RoundEvent = 2, SeasonEvent = 3
	public int points;					// 50 Append +

	public ChallengePointsCategory GetCategory ()
	{
		// Plain cast, so an unknown category number gives an unnamed enum value rather than
		// failing.
		return (ChallengePointsCategory)category;
	}
}
