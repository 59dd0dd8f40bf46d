/*
 * Team record with its player slots and formation list, and the player record with its per-event
 * challenge points. currentFormation resolves the active formation from the list or from the
 * stored id, and CopyOver merges a partial copy into this team.
 */
using System;
using System.Collections.Generic;
using RenneVo.Tools;
using UnityEngine;

[Serializable]
public class PTeam {

	public string id;
	public string pCaptainId;
	public PPlayer[] pPlayers;
    public List<PFormation> pFormations;
    public string pFormationId;

	/// <summary>
	/// New team with maxTeamSize null slots, pFormationId set to the id of F433, F433 marked
	/// current and F442 available.
	/// </summary>
	public static PTeam Instantiate (int maxTeamSize) {
		PTeam team = new PTeam ();
		team.pPlayers = new PPlayer[maxTeamSize];
		team.currentFormation = Formations.F433;
		team.pFormations = new List<PFormation>()
		{
			PFormation.Instantiate(Formations.F433, FormationState.current),
			PFormation.Instantiate(Formations.F442, FormationState.available)
		};

		return team;
	}

	public Formations currentFormation {
		get {
			// The Formation id exists, but the list of formations is empty
			if (pFormations == null || pFormations.Count == 0)
            {
				if (!string.IsNullOrEmpty (pFormationId)) {
					return PFormation.IdToFormation (pFormationId);
				}
			}

			// Otherwise the first entry whose state string is exactly "current", the name
			// FormationState.current produces, decides through its text label.
			PFormation found = pFormations != null ? pFormations.Find (val => val.state == "current") : null;

			if (found != null) {
				return found.formation;
			}

			Debug.LogError ("Unable to find current formation, ID:" + pFormationId);
			// With no current entry the result is F451 when pFormationId is empty and F433
			// otherwise; e.g. an empty list with no id ends here with F451.
			return string.IsNullOrEmpty (pFormationId) ? Formations.F451 : Formations.F433;
		}

		set {
			// Only pFormationId changes; the state strings in pFormations stay as they are, and
			// the getter reads the id only when pFormations is null or empty.
			pFormationId = PFormation.FormationToId(value);
		}
	}

	public void CopyOver (PTeam other) {
		if (!string.IsNullOrEmpty (other.id)) {
			id = other.id;
		}
		if (!string.IsNullOrEmpty (other.pCaptainId)) {
			pCaptainId = other.pCaptainId;
		}
		if (other.pPlayers != null) {
			pPlayers = other.pPlayers;
		}
		if (!string.IsNullOrEmpty (other.pFormationId)) {
			pFormationId = other.pFormationId;
		}
		if (other.pFormations != null) {
			pFormations = other.pFormations;
		}
    }
}

[Serializable]
public class PPlayer {
	
	public string id;
	public int pPosition;
	public int avgPointsPerRound;
	public bool isCaptain;
    public bool isSold;
	public RlPlayer rlPlayer;
    public List<PChallengePoints> challengePoints;

    /// <summary>
    /// Sums points over challengePoints, 0 when null or empty; e.g. entries of 50 and -10 give 40.
    /// </summary>
    public int totalPoints {
        get {
            if (challengePoints != null && challengePoints.Count > 0)
            {
                int total = 0;
                foreach (var val in challengePoints)
                {
                    total += val.points;
                }
                return total;
            }
            return 0;           
        }
    }

}
