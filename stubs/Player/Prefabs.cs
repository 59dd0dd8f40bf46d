// Stand-in for the Unity player's Resources prefabs (see SceneList.cs).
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
        Set(go.GetComponent<LeaguesManager>(), "leagueImages", Sprites("Bundesliga", "LaLiga", "Ligue1", "PremierLeague", "SerieA", "Eredivisie", "LigaPortugal", "EuropaLeague", "ChampionsLeague", "OtherLeague"));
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
        var sound = Make<MasterSoundController>("MasterSoundController");
        Set(sound, "clickSfx", new AudioClipHolder[1]);
        Fill(sound);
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

    static GameObject HelpAndTutorialPrefab()
    {
        var tutorials = Make<TutorialManager>("HelpAndTutorial");
        Add<HelpManager>(tutorials.gameObject);
        return tutorials.gameObject;
    }

    static GameObject TutorialMasterPrefab()
    {
        var master = Make<TutorialMasterController>("TutorialMaster");
        Make<Canvas>("Canvas", master.gameObject);
        return master.gameObject;
    }

    static GameObject IconResourcesPrefab()
    {
        var icons = Make<IconResources>("IconResources");
        Set(icons, "positions", Sprites("Goalkeeper", "Defender", "Midfielder", "Forward", "NoPosition"));
        foreach (string layer in new[] { "hair", "facialHair", "kits", "onlyKits" })
        {
            var textures = new Texture[layer == "hair" ? 6 : 4];
            for (int i = 0; i < textures.Length; i++) textures[i] = new Texture2D(1, 1) { name = layer + i };
            Set(icons, layer, textures);
        }
        return icons.gameObject;
    }

    /// <summary>Blank sprites named for what they picture.</summary>
    static Sprite[] Sprites(params string[] names)
    {
        var sprites = new Sprite[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprites[i].name = names[i];
        }
        return sprites;
    }

    static GameObject UpgradePerksPrefab(string name)
    {
        var perks = Fill(Make<UpgradePerksController>(name));
        GO(perks, "backImg").SetActive(false);
        return perks.gameObject;
    }

}
