// Stand-in for the Unity player's Settings scene (see SceneList.cs).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneList
{
    static void Settings()
    {
        Common();
        var canvas = Make<Canvas>("Canvas").gameObject;
        var settings = Fill(Make<SettingsController>("Settings", canvas));
        Add<Navigation_StartShow>(settings.gameObject);
        On(Get<Slider>(settings, "musicSlider").onValueChanged, settings, "SetMusicVol");
        On(Get<Slider>(settings, "sfxSlider").onValueChanged, settings, "SetSfxVol");
        var group = Add<ToggleGroup>(GO(settings, "orientationSlider"));
        foreach (string field in new[] { "portraitTgl", "landscapeTgl" })
        {
            Under(group.gameObject, settings, field);
            Get<Toggle>(settings, field).group = group;
            On(Get<Toggle>(settings, field).onValueChanged, settings, "ToggleClicked");
        }
    }
}
