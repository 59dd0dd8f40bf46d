// Stand-in for the Unity player's Settings scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void Settings() { Common(); Fill(Make<SettingsController>("Settings")); }
}
