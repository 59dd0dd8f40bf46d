/*
 * Challenge-time snapshot of a team player; the constructor copies captaincy, position and the
 * real player id, so player.rlPlayer must be set.
 */
using System;

[Serializable]
public class PChallengePlayer {

    public bool isCaptain;
    public int pPosition;
    public string rlPlayerId;

    public PChallengePlayer (PPlayer player)
    {
        isCaptain = player.isCaptain;
        pPosition = player.pPosition;
        rlPlayerId = player.rlPlayer.id;
    }

}
