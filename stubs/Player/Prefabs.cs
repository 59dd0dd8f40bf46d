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
        var perks = go.GetComponent<PerksManager>();
        foreach (Perks perk in System.Enum.GetValues(typeof(Perks)))
        {
            var levels = new Sprite[6];
            for (int level = 1; level <= 6; level++) levels[level - 1] = Art(perk + "-" + level, 256, 256);
            Set(perks, new[] { "physio", "scouting", "training", "stadium", "merchandise", "medical", "finance" }[(int)perk], levels);
        }
        Set(perks, "airportComingSoon", Art("airport-coming-soon", 256, 256));
        Set(perks, "bankComingSoon", Art("bank-coming-soon", 256, 256));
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
        var bar = Fill(Add<ProfileBar>(Make<Canvas>("ProfileBarCanvas").gameObject));
        GameObject shown = GO(bar, "profileBar");
        Under(shown, bar, "backImageA", "backImageB", "leftPanelTop", "rightPanel", "roundCountdown", "upgradeTab", "mapMenu");
        Under(GO(bar, "leftPanelTop"), bar, "userName", "managerLevel", "profileImage", "homeBtn", "backBtn");
        Under(GO(bar, "rightPanel"), bar, "coinAnim", "dollarAnim", "helpBtn");
        Under(GO(bar, "coinAnim"), bar, "pCoins");
        Under(GO(bar, "dollarAnim"), bar, "pDollars");
        Click(bar, "homeBtn", bar, "HomeClicked");
        Click(bar, "backBtn", bar, "BackClicked");
        Click(bar, "helpBtn", bar, "HelpClicked");

        MainMenu menu = bar.mapMenu;
        // One "clicked" trigger opens the menu, the next closes it.
        Add<Animator>(menu.gameObject).AddClipStates("clicked", 0.25f, "AnimOpen", "AnimClosed");
        string[] loads = { "LoadTeamManagement", "LoadCurrentChallenges", "LoadLastWeekChallenges", "LoadLeaderboard", "LoadFootballInfo", "LoadShop", "LoadMinigame" };
        var items = new MainMenuItem[loads.Length];
        for (int i = 0; i < loads.Length; i++)
        {
            items[i] = Fill(Make<MainMenuItem>(loads[i], menu.gameObject));
            On(Get<UnityEngine.Events.UnityEvent>(items[i], "onClick"), menu, loads[i]);
        }
        Set(menu, "mapMenuItems", items);
        return bar.gameObject;
    }

    static GameObject HelpAndTutorialPrefab()
    {
        var tutorials = Make<TutorialManager>("HelpAndTutorial");
        var help = Add<HelpManager>(tutorials.gameObject);
        var mapHelp = EngineLoop.Asset(() => Make<HelpCanvasItem>("MapHelp"));
        Set(help, "helpScreens", new System.Collections.Generic.List<HelpScreenDict> { new HelpScreenDict(SolmebexScenes.Map, NavigationState.Default, mapHelp) });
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
        var tray = Fill(Make<UpgradePerksController>(name));
        Set(tray, "animationTime", 0.25f);
        GO(tray, "backImg").SetActive(false);
        Under(GO(tray, "tray"), tray, "title", "upgradePanel", "fullyUpgradedPanel", "upgradeBtn");
        Under(GO(tray, "upgradePanel"), tray, "currentLvl", "currentDetail", "currentImage", "upgradeLvl", "upgradeDetail", "upgradeImage", "upgradeCost");
        Under(GO(tray, "fullyUpgradedPanel"), tray, "currentLvlFull", "currentDetailFull", "currentImageFull");
        Click(tray, "upgradeBtn", tray, "Upgrade");
        return tray.gameObject;
    }

}
