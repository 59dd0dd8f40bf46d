using System;
using UnityEngine.SceneManagement;

[Serializable]
public class PPerformance {

    public int pRoundPoints;
    public int pSeasonPoints;
    public int challengesDrawnThisSeason;
    public int challengesLostThisSeason;
    /// <summary>
    /// Holds -1 until a stats reply overwrites it, so a value of -1 marks an object that did not
    /// come from the stats scene.
    /// </summary>
    public int challengesWonThisSeason = -1; //Has to be -1 as need to determine if object is from stats scene or not (which will have challengesWonThisSeason)
    public int pRoundHighScore;
    public int pSeasonHighScore;
    public int pRoundAverageScore;
    public int pSeasonAverageScore;
}
