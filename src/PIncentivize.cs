using System;
using UnityEngine.SceneManagement;

[Serializable]
public class PIncentivize {

    public int invitesThisRound;
    public int freeChallengesThisRound;
    public int invitesToNextFreeChallenge;
    public bool freeChallengesLimitReached;
}
