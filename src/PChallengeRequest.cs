/*
 * Challenge invitation body; the constructor targets a club id and sets source to 1, leaving the
 * email fields and challengedFacebookId at their defaults.
 */
using System;

[Serializable]
public class PChallengeRequest {
	public int source;
	public int challengedFacebookId;
	public string challengedPClubId;

	public string emailAddress;
	public string emailName;
	public string emailBody;

    public PChallengeRequest(string clubId)
    {
        challengedPClubId = clubId;
        source = 1;
    }
}
