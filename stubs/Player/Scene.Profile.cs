// Stand-in for the Unity player's Profile scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void Profile() { Common(); Fill(Make<ProfileController>("Profile")); }
}
