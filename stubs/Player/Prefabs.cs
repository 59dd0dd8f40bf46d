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
        // In Unity an audio mixer and its groups cannot be made with new, and a group's audioMixer
        // can only be read; here both are created and set in code.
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
        NotificationListing(bar.gameObject);
        return bar.gameObject;
    }

    /// <summary>The SQS notifications list, its toggle button and its row prefab (tagged, as ClearAllNotifications finds rows).</summary>
    static void NotificationListing(GameObject parent)
    {
        var item = Fill(Make<NotificationItem>("NotificationItem"));
        item.tag = "Notification";
        On(Add<Button>(item.gameObject).onClick, item, "OnClick");
        var list = Make<NotificationListingManager>("NotificationListing", parent);
        Set(list, "notificationItemGO", item.gameObject);
        // The list starts closed; its clips show and hide the rows: "trigger" opens the list when closed and
        // closes it when open, "hide" closes it.
        var clips = Add<Animator>(Fill(list).gameObject);
        GO(list, "content").SetActive(false);
        clips.AddClipActive("trigger", 0.25f, "content", true, true);
        clips.AddClipActive("hide", 0.25f, "content", false);
        On(Add<Button>(GO(list, "button")).onClick, list, "Toggle");
    }

    /// <summary>A help screen for each screen the help job visits, and a two-step tutorial for the screens after the Map (for
    /// Settings also before the club's setup is finished).</summary>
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
            if (scene == SolmebexScenes.Settings)
                Get<List<TutorialScreenDict>>(tutorials, "tutorials").Add(new TutorialScreenDict(scene, NavigationState.Default, true, tutorial));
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
