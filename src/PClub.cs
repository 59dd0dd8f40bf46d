/*
 * Club account record as exchanged with the server, with PClubList wrapping lists of clubs.
 * CopyOver merges a newer, possibly partial copy into this instance, and GetDefaultTeam guarantees
 * a first team sized by maximumTeamSize, creating it when missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using RenneVo.Tools;
using UnityEngine;

[Serializable]
public class PClubList {

	public List<PClub> pClubs;

}

[Serializable]
public class PClub {

	public string identityId;
	public string name;
	public string pManagerName;
	public string email;
	public string pLocationId; // This needs to be in line with the API timezone
	public string facebookId;

	public int pSeasonPoints;
	public int pRoundPoints;
	public int pManagerLevel;
	public int maximumTeamSize;
	public int discountRate;
	public int remainingChallenges;
	public int remainingSubstitutions;
	public int pFinancialBalance;
    public int pCoinsBalance;
    public int remainingWheelSpins;
    /// <summary>
    /// Starts at 5 in new instances; CopyOver always overwrites it from the other club.
    /// </summary>
    public int remainingFreeSpins = 5;
    public int remainingTransfers;

	public int pChallengeCost;

	public bool isActive;
	public bool isSetupFinished;
	public bool isTeamValid;
	public bool canSetupBeFinished;
	public bool removeAds;
	public bool acceptedTerms;

	public PPerkId pPerk1;
    
	public PPerkId pPerk2;

	public PPerkId pPerk3;

	public PPerkId pPerk4;

    public PPerkId pPerk5;

	public PPerkId pPerk6;

	public PPerkId pPerk7;

	public List<PTeam> pTeams;

	public PPic pic;

    public PIncentivize incentivizedInvites;

    public PPerformance performance;

	/// <summary>
	/// A club counts as valid only once it has a non-empty identityId.
	/// </summary>
	public bool IsValid {
		get {
			return !(string.IsNullOrEmpty (identityId));
		}
	}

    /// <summary>
    /// Merge rules: strings are copied only when the other value is non-empty and object references
    /// only when non-null, but every number and flag listed is copied unconditionally, so a zero or
    /// false in other overwrites the current value.
    /// </summary>
    public void CopyOver(PClub other) {
        if (!string.IsNullOrEmpty(other.identityId))
        {
            identityId = other.identityId;
        }
        if (!string.IsNullOrEmpty(other.name))
        {
            name = other.name;
        }
        if (!string.IsNullOrEmpty(other.pManagerName))
        {
            pManagerName = other.pManagerName;
        }
        if (!string.IsNullOrEmpty(other.email)) {
            email = other.email;
        }
        if (!string.IsNullOrEmpty(other.pLocationId))
        {
            pLocationId = other.pLocationId;
        }
        if (!string.IsNullOrEmpty(other.facebookId))
        {
            facebookId = other.facebookId;
        }
        pSeasonPoints = other.pSeasonPoints;
        pRoundPoints = other.pRoundPoints;
        pManagerLevel = other.pManagerLevel;
        maximumTeamSize = other.maximumTeamSize;
        discountRate = other.discountRate;
        remainingChallenges = other.remainingChallenges;
        remainingSubstitutions = other.remainingSubstitutions;
        pFinancialBalance = other.pFinancialBalance;
        pCoinsBalance = other.pCoinsBalance;
        remainingWheelSpins = other.remainingWheelSpins;
        remainingFreeSpins = other.remainingFreeSpins;
        remainingTransfers = other.remainingTransfers;
        pChallengeCost = other.pChallengeCost;
        isActive = other.isActive;
        isSetupFinished = other.isSetupFinished;
        isTeamValid = other.isTeamValid;
        canSetupBeFinished = other.canSetupBeFinished;
        removeAds = other.removeAds;
        // Perk slots are replaced by reference, not cloned, so both clubs then share the same
        // PPerkId objects.
        if (other.pPerk1 != null)
        {
            pPerk1 = other.pPerk1;
        }
        if (other.pPerk2 != null)
        {
            pPerk2 = other.pPerk2;
        }
        if (other.pPerk3 != null)
        {
            pPerk3 = other.pPerk3;
        }
        if (other.pPerk4 != null)
        {
            pPerk4 = other.pPerk4;
        }
        if (other.pPerk5 != null)
        {
            pPerk5 = other.pPerk5;
        }
        if (other.pPerk6 != null)
        {
            pPerk6 = other.pPerk6;
        }
        if (other.pPerk7 != null)
        {
            pPerk7 = other.pPerk7;
        }
        if (other.pTeams != null)
        {
            int i = 0;
            if (pTeams == null)
            {
                // With no local list, the other list is adopted by reference.
                pTeams = other.pTeams;
            }
            else {
                // Teams present on both sides merge through PTeam.CopyOver; extra teams in other
                // are appended, and local teams beyond other's count remain. E.g. 2 local and 3
                // incoming: two merged, one added; 3 local and 1 incoming: one merged, two
                // untouched.
                for (; i < other.pTeams.Count; i++)
                {
                    if (i < pTeams.Count)
                    {
                        pTeams[i].CopyOver(other.pTeams[i]);
                    }
                    else {
                        pTeams.Add(other.pTeams[i]);
                    }
                }
            }
        }
        // pic, incentivizedInvites and performance are likewise taken by reference when present.
        if (other.pic != null)
        {
            pic = other.pic;
        }
        if (other.incentivizedInvites != null)
        {
            incentivizedInvites = other.incentivizedInvites;
        }
        if (other.performance != null)
        {
            performance = other.performance;
        }
    }

    /// <summary>
    /// Always returns the first team. With no teams, one is built by PTeam.Instantiate; if the
    /// first team has no players, an all-null array of maximumTeamSize is allocated, e.g. 11 empty
    /// slots for a size of 11.
    /// </summary>
    public PTeam GetDefaultTeam ()
    {
        if (pTeams == null || pTeams.Count == 0)
        {
            Debug.Log("Creating Default Team");
            pTeams = new List<PTeam>();
            pTeams.Add(PTeam.Instantiate(maximumTeamSize));
        }
        else if (pTeams[0].pPlayers == null || pTeams[0].pPlayers.Length == 0)
        {
            pTeams[0].pPlayers = new PPlayer[maximumTeamSize];
        }
        return pTeams[0];
    }

    public void SetDefaultTeam(PTeam team)
    {
        // Merges into the first team, creating it first if needed, so empty fields in team leave
        // the existing values in place.
        GetDefaultTeam().CopyOver(team);
    }
}
