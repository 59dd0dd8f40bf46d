// Stand-in for the Unity player's About scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void About()
    {
        Common();
        var canvas = Make<Canvas>("Canvas").gameObject;
        Add<Navigation_StartShow>(Fill(Make<AboutSceneController>("About", canvas)).gameObject);
    }
}
