// Stand-in for the Unity player's Map scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void Map()
    {
        Common();
        var map = Fill(Make<MapController>("Map"));
        Add<Navigation_Map>(map.gameObject);
    }
}
