// Stand-in for the Unity player's Resources prefabs (see SceneList.cs).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Wellazo.Tutorial;
using RenneVo.Tools;

public static partial class SceneList
{
    static GameObject GameManagerPrefab()
    {
        var go = Obj("GameManager");
        var gm = Fill(Add<GameManager>(go));
        Add<RoundManager>(go);
        Add<NetworkCheck>(go);
        Add<AuthManager>(go);
        Set(go.GetComponent<LeaguesManager>(), "leagueImages", new Sprite[10]);
        NotificationPanel panel = gm.notificationPnl;
        Fill(panel);
        foreach (string button in new[] { "main", "secondary", "third", "share" })
        {
            Click(panel, button + "Btn", panel, "Close" + char.ToUpper(button[0]) + button.Substring(1));
            Label(Get<Button>(panel, button + "Btn"));
        }
        panel.gameObject.SetActive(false);
        gm.loadingPanel.gameObject.SetActive(false);
        return go;
    }

    static GameObject MasterSoundPrefab()
    {
        var sound = Fill(Make<MasterSoundController>("MasterSoundController"));
        Set(sound, "clickSfx", new AudioClipHolder[1]);
        var music = new AudioMixerGroup { name = "Music", audioMixer = new AudioMixer { name = "MusicMixer" } };
        var sfx = new AudioMixerGroup { name = "Sfx", audioMixer = new AudioMixer { name = "SfxMixer" } };
        Get<AudioSource>(sound, "musicAudioSourceA").outputAudioMixerGroup = music;
        Get<AudioSource>(sound, "musicAudioSourceB").outputAudioMixerGroup = music;
        Get<AudioSource>(sound, "sfxSourceConstant").outputAudioMixerGroup = sfx;
        Get<AudioSource>(sound, "sfxSourcePrefab").outputAudioMixerGroup = sfx;
        return sound.gameObject;
    }

    static GameObject LanguageManagerPrefab()
    {
        return Make<LanguageManager>("LanguageManager").gameObject;
    }

    static GameObject ProfileBarPrefab()
    {
        var canvas = Make<Canvas>("ProfileBarCanvas");
        Make<ProfileBar>("ProfileBar", canvas.gameObject);
        return canvas.gameObject;
    }

    /// <summary>A help screen for each screen the help job visits, and a two-step tutorial for the screens after the Map.</summary>
    static GameObject HelpAndTutorialPrefab()
    {
        var tutorials = Fill(Make<TutorialManager>("HelpAndTutorial"));
        var help = Fill(Add<HelpManager>(tutorials.gameObject));
        var prefabs = Obj("Prefabs", tutorials.gameObject, false);
        foreach (SolmebexScenes scene in new[] { SolmebexScenes.Map, SolmebexScenes.Leaderboard, SolmebexScenes.Profile, SolmebexScenes.FootballInfo, SolmebexScenes.Settings, SolmebexScenes.About })
        {
            string name = scene.ToString().ToLowerInvariant();
            var screen = Make<HelpCanvasItem>("Help" + scene, prefabs);
            Words(Obj("Text", screen.gameObject), "help_" + name);
            Get<List<HelpScreenDict>>(help, "helpScreens").Add(new HelpScreenDict(scene, NavigationState.Default, screen));
            if (scene == SolmebexScenes.Map) continue;
            var tutorial = Make<TutorialCanvasItem>("Tutorial" + scene, prefabs);
            for (int step = 1; step <= 2; step++)
            {
                var box = Make<TutorialTextBox>("Step" + step, tutorial.gameObject, false);
                Words(box.gameObject, "tut_" + name + "_" + step);
                tutorial.textBoxSequence.Add(box);
            }
            Get<List<TutorialScreenDict>>(tutorials, "tutorials").Add(new TutorialScreenDict(scene, NavigationState.Default, false, tutorial));
        }
        return tutorials.gameObject;
    }

    /// <summary>A text the localisation fills from its key.</summary>
    static void Words(GameObject go, string key)
    {
        Set(Add<LocalisedText>(go), "key", key);
    }

    static GameObject TutorialMasterPrefab()
    {
        var master = Make<TutorialMasterController>("TutorialMaster");
        Make<Canvas>("Canvas", master.gameObject);
        return master.gameObject;
    }

    static GameObject IconResourcesPrefab()
    {
        return Make<IconResources>("IconResources").gameObject;
    }

    static GameObject UpgradePerksPrefab(string name)
    {
        return Make<UpgradePerksController>(name).gameObject;
    }

}
