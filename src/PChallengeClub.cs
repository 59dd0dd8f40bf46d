/*
 * Club entry in a challenge, pairing the club record with its identity and point total.
 */
using System;

[Serializable]
public class PChallengeClub {

    public string identityId;
    public int totalPoints;
    public PClub pClub;
}
