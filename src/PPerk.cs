/*
 * Perk catalogue entry with its stats, ownership and sharing picture, plus the id-only reference
 * PClub keeps in its seven slots and the list wrapper for responses.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PPerk {

	public string id;
	public string name;
	public string type;
	public string description;
	public int level;
	public int price;
	public int maxSubsPerRound;
	public int maxTransfersPerRound;
	public int maxTeamSize;
	public int discountRate;
	public int stadiumCapacity;
	public int stadiumTicketPrice;
	public int revenuePerRound;
	public int maxChallengesPerRound;
	public bool isActive;
	public bool isOwned;

	public PPerkShareUrl pic;

    public Perks perkType;

    /// <summary>
    /// Excluded from serialization, so it lives only on the client and is false after every
    /// deserialize.
    /// </summary>
    [NonSerialized]
    public bool justUpgraded;
		
}

[Serializable]
public class PPerkId {
	
	public string id;

}


[Serializable]
public class PPerkShareUrl {

	public string sharingURL;

}

[Serializable]
public class PPerkList {

	public List<PPerk> pPerks;

}
