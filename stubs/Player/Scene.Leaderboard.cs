// Stand-in for the Unity player's Leaderboard scene (see SceneList.cs).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneList
{
    static void Leaderboard()
    {
        Common();
        var canvas = Make<Canvas>("Canvas").gameObject;
        var board = Fill(Make<LeaderboardController>("Leaderboard", canvas));
        Add<LeaderboardDataManager>(board.gameObject);
        Add<Navigation_StartShow>(board.gameObject);
        Under(GO(board, "myRecordGo"), board, "myRecord");
        On(Get<Slider>(board, "scopeSlider").onValueChanged, board, "ScopeValueChanged");
        On(Get<Slider>(board, "facebookSlider").onValueChanged, board, "FacebookGlobalValueChanged");
        RowPrefabs(board, "leaderboardRecordGO");
    }
}
