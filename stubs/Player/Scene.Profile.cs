// Stand-in for the Unity player's Profile scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    static void Profile()
    {
        Common();
        var canvas = Make<Canvas>("Canvas").gameObject;
        var profile = Fill(Make<ProfileController>("Profile", canvas));
        Add<Navigation_StartShow>(profile.gameObject);
        Under(GO(profile, "emailGo"), profile, "email");
        On(Get<TMPro.TMP_InputField>(profile, "email").onEndEdit, profile, "FinishedEditEmail");
    }
}
