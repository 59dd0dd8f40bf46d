// Stand-in for the Unity player's Challenges scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void Challenges() { Common(); Fill(Make<ChallengesController>("Challenges")); }
}
