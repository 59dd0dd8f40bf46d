// Stand-in for the Unity player's TeamSelect scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void TeamSelect()
    {
        Common();
        var team = Fill(Make<TeamSelectionController>("TeamSelect"));
        Add<Navigation_TeamSelect>(team.gameObject);
    }
}
