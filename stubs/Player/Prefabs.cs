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
        NotificationListing(canvas.gameObject);
        return canvas.gameObject;
    }

    /// <summary>The SQS notifications list, its toggle button and its row prefab (tagged, as ClearAllNotifications finds rows).</summary>
    static void NotificationListing(GameObject parent)
    {
        var item = Fill(Make<NotificationItem>("NotificationItem"));
        item.tag = "Notification";
        On(Add<Button>(item.gameObject).onClick, item, "OnClick");
        var list = Make<NotificationListingManager>("NotificationListing", parent);
        Set(list, "notificationItemGO", item.gameObject);
        Add<Animator>(Fill(list).gameObject);
        On(Add<Button>(GO(list, "button")).onClick, list, "Toggle");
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
        return Make<IconResources>("IconResources").gameObject;
    }

    static GameObject UpgradePerksPrefab(string name)
    {
        return Make<UpgradePerksController>(name).gameObject;
    }

}
