// Stand-in for the Unity player's WheelMiniGame scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void WheelMiniGame() { Common(); Fill(Make<WheelMiniGameController>("WheelMiniGame")); }
}
