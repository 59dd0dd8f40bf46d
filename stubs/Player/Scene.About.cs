// Stand-in for the Unity player's About scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void About() { Common(); Fill(Make<AboutSceneController>("About")); }
}
