/*
 * Real-league team and player data filled by JsonUtility, plus CopyOver, which merges one
 * RlPlayer's populated fields into another. RlTeamNoPlayer extends IdName with kit type, nickname
 * and colour strings for the team shown on a player. RlStatistics holds per-player counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//////////////////////
/// GET rlteams

[Serializable]
public class RlTeam
{
	public string id;
	public string name;
	public string nickname;
	public bool isActive;

	public RlPlayer[] rlPlayers;
}

[Serializable]
public class RlTeamNoPlayer : IdName
{
	public int kitType;
	public string nickname;

	public string primaryColour;
	public string secondaryColour;
	public string collorColour;
	public string badgeColour;
	public string sleeveBorderOuterColour;
	public string sleeveBorderInnerColour;
}

//////////////////////
/// GET rlplayers

#region players

[Serializable]
public class RlPlayer
{
	public string id;
	public string name;
	public string rlPosition;
	public string shortNickname;
	public string longNickname;
	public string firstName;
	public string lastName;
	public string DOB;
	public string nationality;
	public bool isActive;
	public bool isPurchased;

	public int price;
	public int coinsPrice;
	public int shirtNumber;
	public int hairType;
	public int facialHairType;

	public string hairColour;
	public string skinColour;

	public RlTeamNoPlayer rlTeam;
	public IdName rlLeague;
	public RlStatistics statistics;

	/// <summary>
	/// Merges rather than replaces: strings are taken only when non-empty, numbers only when
	/// non-zero and objects only when non-null, so blanks in other leave this player's values in
	/// place. For example, other.price 0 keeps this.price at 500, while other.price 300 replaces
	/// it.
	/// </summary>
	public void CopyOver(RlPlayer other)
	{
		//This will basically "Clone" another RlPlayer (we're using this for placeholder players)
		if (!string.IsNullOrEmpty(other.id))
			this.id = other.id;
		if (!string.IsNullOrEmpty(other.name))
			this.name = other.name;
		if (!string.IsNullOrEmpty(other.rlPosition))
			this.rlPosition = other.rlPosition;
		if (!string.IsNullOrEmpty(other.shortNickname))
			this.shortNickname = other.shortNickname;
		if (!string.IsNullOrEmpty(other.longNickname))
			this.longNickname = other.longNickname;
		if (!string.IsNullOrEmpty(other.firstName))
			this.firstName = other.firstName;
		if (!string.IsNullOrEmpty(other.lastName))
			this.lastName = other.lastName;
		if (!string.IsNullOrEmpty(other.DOB))
			this.DOB = other.DOB;
		if (!string.IsNullOrEmpty(other.nationality))
			this.nationality = other.nationality;
		if (!string.IsNullOrEmpty(other.hairColour))
			this.hairColour = other.hairColour;
		if (!string.IsNullOrEmpty(other.skinColour))
			this.skinColour = other.skinColour;

		// Unlike every other field, the two flags are always copied, so a false in other
		// overwrites a true here.
		this.isActive = other.isActive;
		this.isPurchased = other.isPurchased;
		if (other.price != 0)
			this.price = other.price;
		if (other.coinsPrice != 0)
			this.coinsPrice = other.coinsPrice;
		if (other.shirtNumber != 0)
			this.shirtNumber = other.shirtNumber;
		if (other.hairType != 0)
			this.hairType = other.hairType;
		if (other.facialHairType != 0)
			this.facialHairType = other.facialHairType;

		// Team, league and statistics are assigned by reference, so both players then share the
		// same objects and a change through one shows in the other.
		if (other.rlTeam != null)
			this.rlTeam = other.rlTeam;
		if (other.rlLeague != null)
			this.rlLeague = other.rlLeague;
		if (other.statistics != null)
			this.statistics = other.statistics;
	}
}

[Serializable]
public class RlPlayersList
{
	public List<RlPlayer> rlPlayers;
}


[Serializable]
public class RlStatistics
{
	public int cardsGiven;
	public int offsides;
	public int shotsOnGoal;
	public int shotsOffGoal;
	public int shotsBlocked;
	public int assists;
	public int goalsByHead;
	public int substitutedIn;
	public int substitutedOut;

	public int goalAttempts;
	public int cornerKicks;
	public int ownGoals;

	public int goalsScored;

	/// <summary>
	/// How many matches the player has played overall, -1 for none, 0 for not yet played this round 1+ for matched played
	/// </summary>
	public int matchesPlayed = -1;
}

#endregion
