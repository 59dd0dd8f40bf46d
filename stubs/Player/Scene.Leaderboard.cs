// Stand-in for the Unity player's Leaderboard scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void Leaderboard() { Common(); Fill(Make<LeaderboardController>("Leaderboard")); }
}
