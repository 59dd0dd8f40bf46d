// Stand-in for the Unity player's FootballInfo scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void FootballInfo() { Common(); Fill(Make<FootballInfoSceneController>("FootballInfo")); }
}
