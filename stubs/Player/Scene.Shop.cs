// Stand-in for the Unity player's Shop scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void Shop() { Common(); Fill(Make<ShopSceneController>("Shop")); }
}
