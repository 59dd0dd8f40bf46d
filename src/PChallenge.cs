/*
 * Challenge, substitution and challenger data shaped for JsonUtility, covering both server
 * responses and request bodies. PChallenge stores its two sides as thisClub and opponentClub and
 * derives the challenger, the challengee and the result from them. The list wrappers exist because
 * JsonUtility needs an object, not a bare list, at the top level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Challenge

[Serializable]
public class PChallenge
{
	public string id;
	public string pRoundId;
	public string dateCreated;
	public string timeRemainingForCounterChallenge; //format of this is "17:43" and will countdown to 0 in the call

	public int state;

	public int source;
	public int challengedFacebookId;

	public bool isCountered;
	public bool isChallenger;

	public PChallengeClub opponentClub;
	public PChallengeClub thisClub;
	public bool isStarted = true;

	/// <summary>
	/// Compares only the two clubs' totalPoints: 12 against 9 gives 1, 9 against 12 gives -1, and
	/// equal points give 0.
	/// </summary>
	public int WinState(string myClubId)
	{
		int state = 0;
		if(thisClub.totalPoints > opponentClub.totalPoints)
			state = 1;
		else if(thisClub.totalPoints < opponentClub.totalPoints)
			state = -1;

		return state;
	}

	public string WinString(string myClubId)
	{
		int state = WinState(myClubId);

		if(state < 0)
			return "LOSS";
		else if(state > 0)
			return "WIN";
		else
			return "DRAW";
	}

	/// <summary>
	/// Which club is the challenger depends on isChallenger: when it is true, thisClub is the
	/// challenger and opponentClub the challengee, and the reverse when it is false.
	/// </summary>
	public PChallengeClub challenger
	{
		get { return isChallenger ? thisClub : opponentClub; }
	}
	public PChallengeClub challengee
	{
		get { return !isChallenger ? thisClub : opponentClub; }
	}

	/// <summary>
	/// Compares the identity id with whichever club is on the challenger side.
	/// </summary>
	public bool IsChallenger(string identityId)
	{
		return challenger.identityId == identityId;
	}
		
	/// <summary>
	/// Only the two club objects are replaced; id, state, flags and timestamps keep their old
	/// values.
	/// </summary>
	public void UpdateChallenge(PChallenge newChallenge)
	{
		thisClub = newChallenge.thisClub;
		opponentClub = newChallenge.opponentClub;
	}

	public bool OpponentClubSet
	{
		// True only when the opponent's club has a non-null team list with at least one team.
		get { return opponentClub.pClub.pTeams != null && opponentClub.pClub.pTeams.Count > 0; }
	}
}

[Serializable]
public class PChallengeList
{
	public List<PChallenge> pChallenges;

	public PChallengeList(List<PChallenge> pChallenges)
	{
		this.pChallenges = pChallenges;
	}
}

#endregion

#region Sub

[Serializable]
public class PSubList
{
	/// <summary>
	/// The field name becomes the JSON key that the substitutions endpoint receives.
	/// </summary>
	public List<PSub> challengeSubstitutions;

	public PSubList(List<PSub> subs)
	{
		this.challengeSubstitutions = subs;
	}
}

[Serializable]
public class PSub
{
	public string sourcePlayerId;
	public string destinationPlayerId;
	public int destinationPosition;

	public PSub(string sourcePlayerId, string destinationPlayerId, int destinationPosition)
	{
		this.sourcePlayerId = sourcePlayerId;
		this.destinationPlayerId = destinationPlayerId;
		this.destinationPosition = destinationPosition;
	}
}

#endregion

#region Clubs

/// <summary>
/// This is now deprecated and unused as the new function to start a challenge uses a different body to create the challenge with
/// </summary>
[Serializable]
public class PChallengeFormationPlayer
{
	public string rlPlayerId;
	public int pPlayerPosition;

	public PChallengeFormationPlayer(PPlayer player)
	{
		rlPlayerId = player.rlPlayer.id;
		pPlayerPosition = player.pPosition;
	}
}
/// <summary>
/// This is now deprecated and unused as the new function to start a challenge uses a different body to create the challenge with
/// </summary>
[Serializable]
public class PChallengeFormationTeam
{
	public List<PChallengeFormationPlayer> pTeam;

	public PChallengeFormationTeam(PTeam team)
	{
		// Builds one entry per player, in team order, each holding the player's rlPlayer id and
		// position.
		pTeam = new List<PChallengeFormationPlayer>();
		foreach(PPlayer player in team.pPlayers)
		{
			pTeam.Add(new PChallengeFormationPlayer(player));
		}
	}
}

[Serializable]
public class PChallenger
{
	public string pClubId;
	public string pClubName;
	public string pManagerName;
	public string facebookId;
	public string facebookName;

	public int pManagerLevel;
	public int pSeasonPoints;

	public PPic pic;
	public PClub club;

	public bool canBeChallenged = true;
}

[Serializable]
public class PChallengersRnd
{
	public List<PChallenger> randomPClubs;
}

[Serializable]
public class PChallengersFB
{
	public List<PChallenger> facebookFriends;
}

[Serializable]
public class PChallengersSrch
{
	public List<PChallenger> pClubs;
}

#endregion
