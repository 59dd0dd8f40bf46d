/*
 * Drives the screens by named taps on a booted game and checks what they show against the fake
 * server's State. Console output is captured for the whole class, so opened addresses and share
 * texts, which the game prints, can be found with Printed. Expected leaderboard rows are computed
 * from State under State.Sync with the same paging the screen requests, and both sides are
 * compared as "club:points" strings in order. Open waits for the screen's component and for the
 * loading panel to hide before any field is read.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>The leaderboard, profile, football info, settings, about, help and tutorial jobs.</summary>
public class ScreensTests : GameTest
{
    /// <summary>
    /// Collects everything written to the console during one test; the constructor routes
    /// Console.Out here through TextWriter.Synchronized so concurrent writes are serialized.
    /// </summary>
    readonly StringWriter printed = new StringWriter();
    /// <summary>
    /// Holds the original writer so Dispose can restore it; without that, later tests would keep
    /// writing into this instance's buffer.
    /// </summary>
    readonly TextWriter console = Console.Out;

    public ScreensTests() { Console.SetOut(TextWriter.Synchronized(printed)); }

    public override void Dispose()
    {
        // Restores the console first, then lets the base class tear the game down.
        Console.SetOut(console);
        base.Dispose();
    }

    /// <summary>
    /// Matches a substring anywhere in the captured output, not a whole line, waiting with a limit
    /// of 5.
    /// </summary>
    bool Printed(string text) { return Until(() => printed.ToString().Contains(text), 5); }

    static string Text(object holder, string field) { return Field<Text>(holder, field).text; }

    /// <summary>
    /// The type name is the failure message, so a timeout names the screen that never came up with
    /// the loading panel hidden.
    /// </summary>
    static T Open<T>(string tap) where T : Component
    {
        Tap(tap);
        Assert.True(Until(() => Find<T>() != null && !GameManager.instance.loadingPanel.gameObject.activeSelf), typeof(T).Name);
        return Find<T>();
    }

    /// <summary>
    /// Reads the rows in hierarchy order in the same "club:points" shape that Board builds from the
    /// server's standings.
    /// </summary>
    static string[] Rows()
    {
        return Field<RectTransform>(Find<LeaderboardController>(), "content").GetComponentsInChildren<LeaderboardRecord>().Select(r => r.club.text + ":" + r.points.text).ToArray();
    }

    /// <summary>
    /// Always asks from offset 0. After one GetNextPage the screen holds the first two pages
    /// together, so it is compared with a limit of 50 rather than a second offset.
    /// </summary>
    string[] Board(Club me, bool season, bool average, bool facebook, int limit = 25)
    {
        lock (State.Sync)
            return State.Leaderboard(me, season, average, facebook, new JObject { ["paging"] = new JObject { ["offset"] = 0, ["limit"] = limit } })["standings"]
                .Select(r => r["pClubName"] + ":" + r["points"]).ToArray();
    }

    [Fact]
    public void LeaderboardRanksFiltersPagesSharesAndOpensAClub()
    {
        // Adds 20 extra clubs before login so the board runs past one 25-row page and GetNextPage
        // has rows to load.
        lock (State.Sync)
            for (int i = 0; i < 20; i++)
                State.Clubs["pclub-x" + i] = new Club { Id = "pclub-x" + i, Name = "Extra " + i, Manager = "Boss " + i };
        Club me = LoginToMap();
        var board = Open<LeaderboardController>("MainMenu.LoadLeaderboard");

        // The default view is season scope, total points and the global list.
        Assert.True(Until(() => Rows().SequenceEqual(Board(me, true, false, false))));
        var mine = Field<LeaderboardRecord>(board, "myRecord");
        // The player's own record is read from its separate myRecord row; the expected rank 9
        // follows from the seeded clubs' points.
        Assert.Equal("9 Test Rovers " + State.SeasonPoints(me), mine.rank.text + " " + mine.club.text + " " + mine.points.text);
        Tap("LeaderboardDataManager.GetNextPage");
        Assert.True(Until(() => Rows().SequenceEqual(Board(me, true, false, false, 50))));
        Tap("LeaderboardController.ShowAverage");
        Assert.True(Until(() => Rows().SequenceEqual(Board(me, true, true, false))));
        // The scope slider moves from season to round and keeps the average view, hence season
        // false and average true.
        Tap("LeaderboardController.ScopeSliderClicked");
        Assert.True(Until(() => Rows().SequenceEqual(Board(me, false, true, false))));

        // Switching to friends first asks to join Facebook. CloseShare goes ahead, a success
        // dialog follows, and after CloseMain the list holds exactly five friends and the token
        // carries user_friends.
        Tap("LeaderboardController.FacebookGlobalSliderClicked");
        Assert.StartsWith(LanguageManager.Get("ask_join_fb"), Dialog());
        Tap("NotificationPanel.CloseShare");
        Assert.True(Until(() => Dialog() != null && Dialog().StartsWith(LanguageManager.Get("success_fb_join"))));
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => Rows().SequenceEqual(Board(me, false, true, true)) && Rows().Length == 5));
        Assert.Contains("user_friends", Facebook.Unity.AccessToken.CurrentAccessToken.Permissions);

        Tap("LeaderboardController.ShareFacebook");
        // The share text is the localised template with the player's rank filled in.
        Assert.True(Printed(string.Format(LanguageManager.Get("fb_share_leaderboard"), mine.rank.text)));

        // Finds the top row's club by its name so that club's profile can be checked after its
        // record is tapped.
        Club top = State.Clubs.Values.Single(c => c.Name == Rows()[0].Split(':')[0]);
        Tap("LeaderboardRecord#1.RecordClicked");
        // Waiting for wins to read 0 makes sure the profile's statistics have loaded, not just the
        // scene.
        Assert.True(Until(() => SceneName == "Profile" && Text(Find<ProfileController>(), "wins") == "0"));
        var profile = Find<ProfileController>();
        Assert.Equal(new[] { top.Name, top.Manager, "Lv. " + top.ManagerLevel, State.SeasonPoints(top) + "" },
            new[] { "clubName", "nickname", "level", "seasonTotal" }.Select(f => Text(profile, f)));
        // A profile opened from another club's record keeps the email row hidden.
        Assert.False(Field<GameObject>(profile, "emailGo").activeSelf);
    }

    [Fact]
    public void AFacebookErrorOnTheLeaderboardSaysSoAndGoesBackToGlobal()
    {
        // With the Facebook login set to fail, the board reports the friend list failure and puts
        // its slider back to 0, the global list.
        Environment.SetEnvironmentVariable("FB_LOGIN_ERROR", "Facebook is unreachable");
        LoginToMap();
        var board = Open<LeaderboardController>("MainMenu.LoadLeaderboard");

        Tap("LeaderboardController.FacebookGlobalSliderClicked");
        Tap("NotificationPanel.CloseShare");
        Assert.True(Until(() => Dialog() != null && Dialog().StartsWith(LanguageManager.Get("failed_fb_friendlist"))));
        Assert.Equal(0, Field<Slider>(board, "facebookSlider").value);
    }

    [Fact]
    public void ALeaderboardPageThatCannotLoadSaysSo()
    {
        LoginToMap();
        Open<LeaderboardController>("MainMenu.LoadLeaderboard");
        // Stopping the server after the first page makes the next page request fail, and the
        // dialog joins title and message with ": ".
        server.Stop();
        Tap("LeaderboardDataManager.GetNextPage");
        Assert.True(Until(() => Dialog() != null));
        Assert.Equal(LanguageManager.Get("failed_leaderboard_records") + ": " + LanguageManager.Get("notif_fail_lb_records"), Dialog());
    }

    [Fact]
    public void ProfileShowsTheClubChangesTheEmailResetsThePasswordAndJoinsFacebook()
    {
        Club me = LoginToMap();
        var profile = Open<ProfileController>("ProfileBar.ProfileClicked");

        // A new club has 0 wins, draws and losses; the season average only needs to differ from
        // the "-" placeholder.
        Assert.True(Until(() => Text(profile, "wins") == "0"));
        Assert.Equal(new[] { "Test Rovers", "Test Rovers Boss", "Lv. 1", State.SeasonPoints(me) + "", State.RoundPoints(me) + "", "0", "0" },
            new[] { "clubName", "nickname", "level", "seasonTotal", "roundTotal", "draws", "losses" }.Select(f => Text(profile, f)));
        Assert.NotEqual("-", Text(profile, "seasonAvg"));
        // The portrait loads separately, so the check waits until its Image has a sprite.
        Assert.True(Until(() => Field<ImageURL>(profile, "pic").GetComponent<Image>().sprite != null));

        Tap("ProfileController.EditEmail");
        Type("ProfileController.email", "new@club.example");
        // The server's record changes first, and then the field shows the new address once the
        // statistics are back.
        Assert.True(Until(() => { lock (State.Sync) return me.Email == "new@club.example"; }));
        Assert.True(Until(() => Field<TMPro.TMP_InputField>(profile, "email").text == "new@club.example" && Text(profile, "wins") == "0"));

        Tap("ProfileController.ResetPassword");
        // Reset password confirms in a dialog first; closing it opens the reset page carrying the
        // club's id.
        Tap("NotificationPanel.CloseMain");
        Assert.True(Printed("OpenURL: https://www.solmebex.com/resetpassword?identityId=" + me.Id));

        Tap("ProfileController.ConnectFacebook");
        // After joining, the stored Facebook id is the fake login's id and the connect button on
        // the profile hides.
        Assert.True(Until(() => Dialog() != null && Dialog().StartsWith(LanguageManager.Get("success_fb_join"))));
        Tap("NotificationPanel.CloseMain");
        lock (State.Sync) Assert.Equal("100000000000001", me.FacebookId);
        Assert.True(Until(() => !Field<GameObject>(profile, "portraitFacebookBtn").activeSelf && Text(profile, "wins") == "0"));
    }

    [Fact]
    public void AFacebookErrorOnTheProfileSaysSo()
    {
        // Unlike the leaderboard, a failed join on the profile shows the generic default error
        // message under its title.
        Environment.SetEnvironmentVariable("FB_LOGIN_ERROR", "Facebook is unreachable");
        LoginToMap();
        Open<ProfileController>("ProfileBar.ProfileClicked");

        Tap("ProfileController.ConnectFacebook");
        Assert.True(Until(() => Dialog() != null && !GameManager.instance.loadingPanel.gameObject.activeSelf));
        Assert.Equal(LanguageManager.Get("failed_fb_join") + ": " + LanguageManager.Get("default_error_message"), Dialog());
    }

    [Fact]
    public void ProfileRefusesAnInvalidEmail()
    {
        Club me = LoginToMap();
        Open<ProfileController>("ProfileBar.ProfileClicked");

        Tap("ProfileController.EditEmail");
        // This address has no dot after the @, which IsValidEmail refuses, so the dialog explains
        // it and the server keeps the old address.
        Type("ProfileController.email", "coach@club");

        Assert.True(Until(() => Dialog() != null));
        Assert.Equal(LanguageManager.Get("failed_update_email") + ": " + LanguageManager.Get("notif_invalid_email"), Dialog());
        lock (State.Sync) Assert.Equal("coach@club.example", me.Email);
    }

    [Fact]
    public void FootballInfoShowsNewsPagesOpensAStoryAndListsTheWeeksFixtures()
    {
        // Adds 14 older stories to the seed; the first load shows 18 items and the next page
        // reaches 20.
        lock (State.Sync)
            for (int i = 0; i < 14; i++)
                ((JArray)State.Seed["news"]).Add(new JObject { ["author"] = "Desk", ["title"] = "More " + i, ["description"] = "Story " + i, ["hoursAgo"] = 80 + i });
        LoginToMap();
        var info = Open<FootballInfoSceneController>("MainMenu.LoadFootballInfo");
        Func<NewsfeedItem[]> news = () => info.GetComponentsInChildren<NewsfeedItem>();

        Assert.True(Until(() => news().Length == 18));
        Tap("NewsfeedDataManager.GetNextPage");
        Assert.True(Until(() => news().Length == 20));
        // Items are ordered by age, so Story 13, with hoursAgo 93, ends up last at index 19.
        Assert.Equal("Story 13", Text(news()[19], "newsItem"));
        Tap("NewsfeedItemPic#0.Click");
        Assert.True(Printed("OpenURL: " + State.Host + "/news/rln-1"));

        Tap("FootballInfoSceneController.FixturesClicked");
        // The fixtures tab is expected to list matches from yesterday to a week ahead, oldest
        // first, one item per match.
        var week = State.Matches.Where(m => m.When >= DateTime.Today.AddDays(-1) && m.When <= DateTime.Today.AddDays(7)).OrderBy(m => m.When).ToList();
        Assert.True(Until(() => info.GetComponentsInChildren<FixtureItem>().Length == week.Count));
        FixtureItem first = info.GetComponentsInChildren<FixtureItem>()[0], last = info.GetComponentsInChildren<FixtureItem>().Last();
        // The first match has finished and shows its scores with the closed status; the last has
        // not been played and shows "-".
        Assert.Equal(new[] { week[0].Score1 + "", week[0].Score2 + "", FixtureStatus.closed.ToDescription() }, new[] { "scoreA", "scoreB", "status" }.Select(f => Text(first, f)));
        Assert.Equal("-", Text(last, "scoreA"));
        // An unplayed match's status starts with its date as dd-MMM-yy, then its time on the next
        // line.
        Assert.StartsWith(string.Format("{0:dd-MMM-yy}\n{0:HH:mm}", week.Last().When), Text(last, "status"));
    }

    [Fact]
    public void SettingsKeepVolumesAndOrientationAcrossARestart()
    {
        LoginToMap();
        Open<SettingsController>("ProfileBar.SettingsClicked");
        // Music at 0.5 reads -25 on the mixer and muted effects read -80; after the restart the
        // sliders read back 0.5 and 0.
        Tap("SettingsController.SetMusicVol 0.5");
        Tap("SettingsController.MuteSfx");
        Field<Toggle>(Find<SettingsController>(), "landscapeTgl").isOn = true;
        Func<AudioMixerGroup, string, float> mixer = (g, name) => { float v; g.audioMixer.GetFloat(name, out v); return v; };
        Assert.Equal(new[] { -25f, -80f }, new[] { mixer(MasterSoundController.instance.MusicMixer(), "musicVol"), mixer(MasterSoundController.instance.SfxMixer(), "sfxVol") });
        Assert.True(OrientationManager.IsLandscape());

        Quit();
        // The device is turned to landscape right before booting, and that orientation is expected
        // to hold with the saved landscape toggle on.
        Screen.orientation = ScreenOrientation.LandscapeRight;
        Boot();
        Assert.True(Until(() => SceneName == "Map" && !GameManager.instance.loadingPanel.gameObject.activeSelf), "map");
        var settings = Open<SettingsController>("ProfileBar.SettingsClicked");
        Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
        Assert.True(Field<Toggle>(settings, "landscapeTgl").isOn);
        Assert.Equal(new[] { 0.5f, 0f }, new[] { Field<Slider>(settings, "musicSlider").value, Field<Slider>(settings, "sfxSlider").value });
    }

    [Fact]
    public void AboutShowsTheVersionAndOpensEachLink()
    {
        LoginToMap();
        Open<SettingsController>("ProfileBar.SettingsClicked");
        var about = Open<AboutSceneController>("SettingsController.OpenAboutUs");

        // The version text is Application.version after a "Version " prefix.
        Assert.True(Until(() => Text(about, "versionTxt") == "Version " + Application.version));
        foreach (string link in new[] { "OpenTermsAndConditions", "OpenPrivacyPolicy", "OpenCredits", "OpenMBPage", "OpenSolmebexPage", "OpenEmail", "LikeOnFacebook" })
            Tap("AboutSceneController." + link);
        // Each expected address is asserted on its own, with the address as the message, so a
        // failure names the one that was not printed.
        foreach (string url in new[] { "footballclub.example/tc", "footballclub.example/privacy", "footballclub.example/credits", "studio.example", "publisher.example", "mailto:info@publisher.example", "fb://page/", "https://www.facebook.com/" })
            Assert.True(Printed(url), url);
    }

    [Fact]
    public void HelpShowsTheCurrentScreensHelpUntilClosed()
    {
        LoginToMap();
        // Help waits for a current navigation item, which decides the text it shows; on the map
        // that text is help_map.
        Assert.True(Until(() => NavigationManager.CurrentNavItem() != null));

        Tap("ProfileBar.HelpClicked");
        Assert.True(Until(() => Find<HelpCanvasItem>().GetComponentInChildren<LocalisedText>().text == LanguageManager.Get("help_map")));
        // Input stays blocked while help is open and comes back once it is closed.
        Assert.False(GameManager.allowInput);
        Tap("HelpCanvasItem.Close");
        Assert.Null(Find<HelpCanvasItem>());
        Assert.True(GameManager.allowInput);
    }

    [Fact]
    public void TutorialShowsOnANewScreenStepsThroughSkipsASectionAndShowsAgainAfterARestart()
    {
        LoginToMap();
        Tap("ProfileBar.SettingsClicked");

        // The first visit to Settings starts its tutorial. Two Next taps end it, input returns,
        // and ct.pmb is written.
        Assert.True(Until(() => Shows("Step1") && GameObject.Find("Step1").GetComponent<LocalisedText>().text == LanguageManager.Get("tut_settings_1")));
        Assert.False(GameManager.allowInput);
        Tap("TutorialManager.Next");
        Assert.True(Until(() => Shows("Step2") && !Shows("Step1")));
        Tap("TutorialManager.Next");
        Assert.True(Until(() => !Shows("Step2") && GameManager.allowInput));
        Assert.True(File.Exists(Path.Combine(dataDir, "ct.pmb")));

        Tap("SettingsController.OpenAboutUs");
        Assert.True(Until(() => SceneName == "About" && Shows("Step1")));
        // Closing the tutorial asks what to skip, and CloseSecondary skips this screen's tutorial.
        // The check on Step1 after going back confirms Settings stays quiet.
        Tap("TutorialManager.CloseTutorial");
        Tap("NotificationPanel.CloseSecondary");
        Tap("ProfileBar.BackClicked");
        Assert.True(Until(() => SceneName == "Settings" && GameManager.allowInput));
        Assert.False(Until(() => Shows("Step1"), 1));

        // Restarting the tutorial is confirmed and then reported in a second dialog; afterwards
        // About's tutorial shows again.
        Tap("SettingsController.RestartTutorial");
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => Dialog() != null));
        Tap("NotificationPanel.CloseMain");
        Tap("SettingsController.OpenAboutUs");
        Assert.True(Until(() => SceneName == "About" && Shows("Step1")));
    }

    [Fact]
    public void TutorialSkipAllShowsNoMoreTutorials()
    {
        LoginToMap();
        Tap("MainMenu.LoadLeaderboard");
        Assert.True(Until(() => Shows("Step1")));

        // CloseThird in the skip dialog skips every tutorial, so Football Info shows none and the
        // Profile tutorial counts as completed.
        Tap("TutorialManager.CloseTutorial");
        Assert.StartsWith(LanguageManager.Get("skip_tutorial"), Dialog());
        Tap("NotificationPanel.CloseThird");
        Assert.True(Until(() => !Shows("Step1") && GameManager.allowInput));

        Open<FootballInfoSceneController>("MainMenu.LoadFootballInfo");
        Assert.False(Until(() => Shows("Step1"), 1));
        Assert.True(TutorialManager.instance.IsCompleted(SolmebexScenes.Profile, NavigationState.Default, false));
    }

    [Fact]
    public void ATutorialSkippedBeforeItsFirstStepStaysHiddenAndTheOneAfterSetupIsRecordedApart()
    {
        // The club is left with setup unfinished so that login lands on team select, where the
        // first Settings tutorial is seen and skipped.
        Club club = NewManager("coach@club.example", "secret123");
        lock (State.Sync) club.SetupFinished = false;
        BootToLogin();
        LoginWithEmail("coach@club.example", "secret123");
        Assert.True(Until(() => SceneName == "TeamSelect" && !GameManager.instance.loadingPanel.gameObject.activeSelf), "team setup");
        Tap("ProfileBar.SettingsClicked");
        Assert.True(Until(() => Find<TutorialCanvasItem>() != null), "the tutorial before setup");
        Tap("TutorialManager.CloseTutorial");
        Tap("NotificationPanel.CloseSecondary");
        Assert.False(Until(() => Shows("Step1"), 1));

        Tap("ProfileBar.BackClicked");
        Assert.True(Until(() => SceneName == "TeamSelect" && !GameManager.instance.loadingPanel.gameObject.activeSelf && GameManager.allowInput));
        Tap("TeamSelectionController.FinishSetup");
        // After setup the Settings tutorial appears again, so the one skipped before setup is
        // recorded apart from this one.
        Assert.True(Until(() => SceneName == "Map" && !GameManager.instance.loadingPanel.gameObject.activeSelf), "map");
        Tap("ProfileBar.SettingsClicked");
        Assert.True(Until(() => Shows("Step1")), "the tutorial after setup");
        Tap("TutorialManager.CloseTutorial");
        Tap("NotificationPanel.CloseSecondary");
        Assert.True(Until(() => !Shows("Step1") && GameManager.allowInput));
        // Going home and back to Settings shows that the skip after setup was kept too.
        Tap("ProfileBar.HomeClicked");
        Assert.True(Until(() => SceneName == "Map" && GameManager.allowInput));
        Tap("ProfileBar.SettingsClicked");
        Assert.True(Until(() => SceneName == "Settings"));
        Assert.False(Until(() => Shows("Step1"), 1));
    }

    [Fact]
    public void NewsPicturesStillLoadingWhenTheFixturesTabHidesThemLoadWhenTheNewsTabIsBack()
    {
        LoginToMap();
        Tap("MainMenu.LoadFootballInfo");
        // Switches to fixtures right after the news appears and back again; every news picture
        // must still end with a sprite.
        Func<Image[]> pics = () => Find<FootballInfoSceneController>().GetComponentsInChildren<NewsfeedItemPic>().Select(n => Field<ImageURL>(n, "pic").GetComponent<Image>()).ToArray();
        Assert.True(Until(() => Find<FootballInfoSceneController>() != null && pics().Length > 0));
        Tap("FootballInfoSceneController.FixturesClicked");
        Tap("FootballInfoSceneController.NewsFeedClicked");
        Assert.True(Until(() => pics().All(p => p.sprite != null), 5));
    }
}
