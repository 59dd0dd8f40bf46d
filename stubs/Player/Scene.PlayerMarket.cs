// Stand-in for the Unity player's PlayerMarket scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void PlayerMarket() { Common(); Fill(Make<PlayerMarketController>("PlayerMarket")); }
}
