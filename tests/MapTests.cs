using System;
using System.Linq;
using ExtensionMethods;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The Map, its perks, the main menu and the profile bar, from a club whose setup is finished.</summary>
public class MapTests : GameTest
{
    /// <summary>
    /// All three conditions are needed: the scene can already be Map while input is still blocked,
    /// or while navigation still points at another page.
    /// </summary>
    static bool OnMap() { return SceneName == "Map" && GameManager.allowInput && NavigationManager.CurrentNavItem()?.page == Find<Navigation_Map>(); }
    /// <summary>
    /// Indexes the controller's private buildings array by the enum's integer value, so the array
    /// must follow the order of the Building values.
    /// </summary>
    static MapBuilding At(Building type) { return Field<MapBuilding[]>(Find<MapController>(), "buildings")[(int)type]; }
    /// <summary>
    /// Tries the field as a TextMeshPro text first and otherwise reads it as a legacy UI Text; any
    /// other component type fails the cast.
    /// </summary>
    static string Text(object holder, string field) { return Field<Component>(holder, field) is TMP_Text tmp ? tmp.text : Field<Text>(holder, field).text; }

    Club ToMap(Action<Club> setup = null)
    {
        // LoginToMap runs setup under State.Sync before booting, so the seeded values are what the
        // game loads at login.
        Club club = LoginToMap(setup: setup);
        // LoginToMap waits only for the scene and the loading panel; OnMap also waits for input
        // and navigation.
        Assert.True(Until(OnMap), "map ready");
        return club;
    }

    /// <summary>Taps and waits for the scene, with its data loaded.</summary>
    static void Load(string tap, string scene)
    {
        Tap(tap);
        // The scene name can switch before its data arrives, so the wait also requires the loading
        // panel to be hidden; the failure message names the tap and the scene.
        Assert.True(Until(() => SceneName == scene && !GameManager.instance.loadingPanel.gameObject.activeSelf), tap + " -> " + scene);
    }

    /// <summary>A page shown over the current one, as the screens' own pages are.</summary>
    static void ShowPage(NavigationState state)
    {
        var page = new GameObject("page").AddComponent<NavigationPage>();
        // The state is set before Showing, so the page enters navigation with that state; the
        // back-button test relies on this page sitting over TeamSelect.
        page.state = state;
        page.Showing();
    }

    static MapPerksUI Focus(Building type)
    {
        // Handler names carry the building's enum index. A focus is complete when the perk panel
        // exists and the camera has zoomed to size 3.
        Tap("MapBuilding#" + (int)type + ".BuildingClicked");
        Assert.True(Until(() => Find<MapPerksUI>() != null && Camera.main.orthographicSize == 3f), "focused " + type);
        return Find<MapPerksUI>();
    }

    [Fact]
    public void MapPlacesTheBuildingsAtTheClubsPerkLevelsAndFitsTheCamera()
    {
        // Perk index 0 is Physio and 6 is Finance, so the expected levels read 3 at the first
        // position, 5 at the seventh and 1 elsewhere.
        ToMap(c => { c.PerkLevels[0] = 3; c.PerkLevels[6] = 5; });

        Assert.Equal(new[] { 3, 1, 1, 1, 1, 1, 5, 1, 1 }, Enum.GetValues(typeof(Building)).Cast<Building>().Select(b => At(b).level));
        Assert.Equal("Finance-5", At(Building.Finance).spriteRenderer.sprite.name);
        // Physio's marker height is checked at level 1, the level this test leaves it at.
        Assert.Equal(1.6f, At(Building.Physio).mapMarker.transform.localPosition.y, 3);
        Camera cam = Camera.main;
        Assert.Equal(cam.GetComponent<PinchZoom>().minZoom, cam.orthographicSize);
        // With an aspect of 0.5625, a size of 9 gives a view 10.125 wide and 18 high, which passes
        // both bounds.
        Assert.True(cam.orthographicSize * cam.aspect * 2 >= 10 && cam.orthographicSize * 2 >= 14, "the portrait bounds fit");
    }

    [Fact]
    public void FocusingABuildingZoomsFadesTheOthersAndShowsItsPerkThenTheSameOneZoomsOut()
    {
        ToMap();
        float fitted = Camera.main.orthographicSize;

        // Supplies a touch only while the marker receives OnMouseDown, then clears it so no finger
        // stays down for later frames.
        Input.touches = new[] { new Touch { position = new Vector2(540, 960) } };
        At(Building.Scouting).mapMarker.gameObject.SendMessage("OnMouseDown", null, SendMessageOptions.RequireReceiver);
        Input.touches = new Touch[0];
        // Focus fades every other building to alpha 0.25 and keeps the chosen one at 1.
        Assert.True(Until(() => Find<MapPerksUI>() != null && Camera.main.orthographicSize == 3f && At(Building.Physio).spriteRenderer.color.a == 0.25f));
        MapPerksUI panel = Find<MapPerksUI>();
        Assert.Equal(1f, At(Building.Scouting).spriteRenderer.color.a);
        // At level 1 Scouting shows its current and next level and an upgrade cost of 30.
        Assert.Equal(new[] { "1", "Up to 2 transfers per round", "2", "Up to 3 transfers per round", "30" },
            new[] { "currentLvl", "currentDetail", "upgradeLvl", "upgradeDetail", "upgradeCost" }.Select(f => Text(panel, f)));

        // Tapping another building while one is focused moves the focus. The Airport, index 8,
        // shows a coming-soon title instead of an upgrade.
        Tap("MapBuilding#8.BuildingClicked");
        Assert.True(Until(() => Text(panel, "comingSoonTitle") == "Airport coming soon"));
        Assert.False(Field<GameObject>(panel, "upgradeContainer").activeSelf);

        // Tapping the focused building again returns the camera to its fitted size, restores the
        // alpha and clears currentBuilding.
        Tap("MapBuilding#8.BuildingClicked");
        Assert.True(Until(() => Camera.main.orthographicSize == fitted && At(Building.Physio).spriteRenderer.color.a == 1f));
        Assert.Null(Field<MapBuilding>(Find<MapController>(), "currentBuilding"));
    }

    [Fact]
    public void UpgradingFromTheMapPanelPaysCoinsPlaysTheUpgradeAndCongratulates()
    {
        Club club = ToMap();
        Focus(Building.Training);

        // Opens a confirmation dialog; closing it with CloseMain accepts the upgrade, as the later
        // checks show.
        Tap("MapPerksUI.Upgrade");
        Assert.Equal("Upgrade Training Complex: Upgrade Training Complex to level 2 for 30 coins?", Dialog());
        Tap("NotificationPanel.CloseMain");
        Transform coins = Field<SizeAnimation>(ProfileBar.instance, "coinAnim").transform;
        Assert.True(Until(() => coins.localScale.x > 1f), "the coins pulse");
        Assert.True(Until(() => Find<BuildingUpgradeAnimation>() != null), "upgrade animation");
        Assert.True(Until(() => Dialog() != null), "congrats");

        Assert.Equal("Congratulations!: Your Training Complex has been upgraded!\nA squad of 13 players and more formations", Dialog());
        Assert.True(GameManager.instance.notificationPnl.shareBtn.gameObject.activeSelf);
        Assert.Equal("Training-2", At(Building.Training).spriteRenderer.sprite.name);
        // The default club has 100 coins, so a 30-coin upgrade leaves 70, both on screen and in
        // the backend.
        Assert.Equal("70", Text(ProfileBar.instance, "pCoins"));
        Assert.Equal(13, GameManager.instance.user.club.maximumTeamSize);
        lock (State.Sync) Assert.Equal((70, 2), (club.Coins, club.PerkLevels[2]));
        Tap("NotificationPanel.CloseMain");
        // After the congratulations close, the panel offers the next level, 3.
        Assert.True(Until(() => Find<MapPerksUI>() != null && Text(Find<MapPerksUI>(), "upgradeLvl") == "3"));
    }

    [Fact]
    public void TooFewCoinsOffersTheShop()
    {
        // Ten coins is below the 30-coin cost, so the upgrade is refused.
        Club club = ToMap(c => c.Coins = 10);
        Focus(Building.Physio);

        Tap("MapPerksUI.Upgrade");
        Assert.StartsWith("Not enough coins: You don't have enough coins", Dialog());
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => SceneName == "Shop"));
        // Nothing is charged or upgraded: Physio, perk 0, stays at level 1.
        lock (State.Sync) Assert.Equal((10, 1), (club.Coins, club.PerkLevels[0]));
    }

    [Fact]
    public void AFullyUpgradedPerkShowsItsTopLevelAndSaysPerkMaxed()
    {
        // Level 6 is the top level, so the panel hides its footer and shows only the top-level
        // detail.
        ToMap(c => c.PerkLevels[0] = 6);
        MapPerksUI panel = Focus(Building.Physio);

        Assert.Equal("PHYSIO TEAM", Text(panel, "title"));
        Assert.Equal("Up to 8 substitutions per round", Text(panel, "fullyUpgradedDetail"));
        Assert.False(Field<GameObject>(panel, "footer").activeSelf);
        // Calling UpgradePerk directly still answers with the fully-upgraded dialog instead of
        // upgrading.
        GameManager.perksManager.UpgradePerk(Perks.physioTeam);
        Assert.Equal("Fully upgraded: Your Physio Team is already at the highest level.", Dialog());
    }

    [Fact]
    public void UpgradingFromTheTrayOfAnotherScreenPlaysTheUpgradeOnTheMap()
    {
        Club club = ToMap();
        Load("MainMenu.LoadTeamManagement", "TeamSelect");
        Assert.True(ProfileBar.instance.upgradeTab.gameObject.activeSelf, "the lineup offers the physio team");
        Tap("ProfileBar.UpgradeClicked");
        // The same ProfileBar tap opens the upgrade overlay, shown by backImg, and a second tap
        // closes it.
        Assert.True(Until(() => Shows("backImg")));
        Assert.Equal("UPGRADE PHYSIO TEAM", Text(UpgradePerksController.instance, "title"));
        Tap("ProfileBar.UpgradeClicked");
        Assert.True(Until(() => !Shows("backImg")));

        // With no transfers left, the Scouting upgrade first explains why, and the overlay opens
        // only after that dialog closes.
        GameManager.ShowPerkUpgrade(Perks.scoutingTeam);
        Assert.StartsWith("No transfers left: ", Dialog());
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => Shows("backImg")));
        Assert.Equal("2", Text(UpgradePerksController.instance, "upgradeLvl"));
        Tap("UpgradePerksController.Upgrade");
        Assert.Equal("Upgrade Scouting Team: Upgrade Scouting Team to level 2 for 30 coins?", Dialog());
        Tap("NotificationPanel.CloseMain");

        // Confirming outside the Map returns to the Map to play the building animation.
        Assert.True(Until(() => SceneName == "Map" && Find<BuildingUpgradeAnimation>() != null), "the map plays the upgrade");
        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith("Congratulations!: Your Scouting Team has been upgraded!", Dialog());
        Assert.Equal(2, At(Building.Scouting).level);
        // Scouting level 2 allows up to 3 transfers per round, which the backend club now holds.
        lock (State.Sync) Assert.Equal((70, 2, 3), (club.Coins, club.PerkLevels[1], club.Transfers));
    }

    [Fact]
    public void BuildingShortcutsAndTheMinigameLoadTheirScenes()
    {
        ToMap();
        // Each entry names a building, the index of its navigation item in the focused panel, and
        // the scene that item loads.
        foreach (var (building, index, scene) in new[] { (Building.Training, 0, "TeamSelect"), (Building.Stadium, 0, "Challenges"),
            (Building.Airport, 0, "FootballInfo"), (Building.Airport, 1, "Leaderboard"), (Building.Merchandise, 0, "Shop") })
        {
            Tap("MapBuilding#" + (int)building + ".BuildingClicked");
            Load("MapCanvas.PerkNavItemClicked " + index, scene);
            Load("ProfileBar.HomeClicked", "Map");
            // Each round trip must end on a usable Map before the next tap; the message reports
            // input, loading and dialog state if it does not.
            Assert.True(Until(OnMap), scene + " allowInput=" + GameManager.allowInput + " loading=" + GameManager.instance.loadingPanel.gameObject.activeSelf + " dialog=" + Dialog());
        }
        Load("MapController.LoadMinigame", "WheelMiniGame");
    }

    [Fact]
    public void MainMenuLoadsTheSceneEachItemNamesAlsoByPressDragRelease()
    {
        ToMap();
        var menu = Find<MainMenu>();

        // Presses on the menu, drags to its first item and releases there, which opens TeamSelect
        // and closes the menu.
        Run("drag MainMenu MainMenuItem#0");
        Assert.True(Until(() => SceneName == "TeamSelect" && !menu.isOpen), "released over the team");

        foreach (var (load, scene) in new[] { ("LoadCurrentChallenges", "Challenges"), ("LoadLeaderboard", "Leaderboard"),
            ("LoadLastWeekChallenges", "Challenges"), ("LoadFootballInfo", "FootballInfo"), ("LoadMinigame", "WheelMiniGame"), ("LoadShop", "Shop") })
            Load("MainMenu." + load, scene);
    }

    [Fact]
    public void ProfileBarShowsTheClubAndItsButtonsAndTheBackKeyNavigate()
    {
        ToMap(c => c.Money = 12345678);
        ProfileBar bar = ProfileBar.instance;
        // The default club name is shown upper-cased, and the money is shown with thousands
        // separators.
        Assert.Equal(new[] { "TEST ROVERS", "Lv. 1", "100", "12,345,678" }, new[] { "userName", "managerLevel", "pCoins", "pDollars" }.Select(f => Text(bar, f)));
        Assert.True(Until(() => Field<ImageURL>(bar, "profileImage").GetComponent<Image>().sprite != null), "picture");

        Tap("ProfileBar.HelpClicked");
        Assert.True(Shows("HelpMap(Clone)"));
        Run("back");
        Assert.True(Until(() => !Shows("HelpMap(Clone)") && GameManager.allowInput));
        Load("ProfileBar.SettingsClicked", "Settings");
        // Settings opens with its tutorial and a dialog showing; both are closed before back is
        // pressed.
        Tap("TutorialManager.CloseTutorial");
        Tap("NotificationPanel.CloseThird");
        Run("back");
        Assert.True(Until(OnMap), "back from settings");
        Load("ProfileBar.ProfileClicked", "Profile");
        Load("ProfileBar.HomeClicked", "Map");
        Assert.True(Until(OnMap));
        Load("ProfileBar.CoinsClicked", "Shop");
        Load("ProfileBar.HomeClicked", "Map");
        Assert.True(Until(OnMap));
        Load("ProfileBar.DollarsClicked", "Shop");

        // History: the shop, the team page, then a page over it; back goes to the team page, the shop, then home.
        Load("MainMenu.LoadTeamManagement", "TeamSelect");
        ShowPage(NavigationState.Player_Info);
        Tap("ProfileBar.BackClicked");
        // With a page shown over TeamSelect, BackClicked removes only that page and leaves
        // TeamSelect in its default state.
        Assert.Equal((SolmebexScenes.TeamSelection, NavigationState.Default), (NavigationManager.CurrentNavItem().scene, NavigationManager.CurrentNavItem().state));
        Run("back");
        // The absence of the help button confirms the profile bar has switched to the Shop's
        // layout.
        Assert.True(Until(() => SceneName == "Shop" && !GameManager.instance.loadingPanel.gameObject.activeSelf && !Shows("helpBtn")), "back to the shop, which has no help");
        Run("back");
        Assert.True(Until(OnMap));
    }

    [Fact]
    public void RoundCountdownShowsTheTimeLeftThenRoundEnded()
    {
        ToMap();
        TMP_Text value = Field<CurrentRoundCountdown>(ProfileBar.instance, "roundCountdown").value;
        TimeSpan left;
        lock (State.Sync) left = State.Current.End - DateTime.Now;
        // The countdown begins with whole days, computed here from the backend round's end.
        Assert.True(Until(() => value.text.StartsWith(left.Days + "d ")), value.text);

        // The trip to TeamSelect and back happens after this backend command, so the countdown is
        // read after the Map loads again.
        Backend("round-ends 3");
        Load("MainMenu.LoadTeamManagement", "TeamSelect");
        Load("ProfileBar.HomeClicked", "Map");
        Assert.True(Until(() => value.text.StartsWith("0d 00h 00m 0")), value.text);
        // A wait of 4 seconds is enough for the final seconds to run out and the text to change to
        // Round ended.
        Assert.True(Until(() => value.text == "Round ended", 4), value.text);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DraggingAndZoomingMoveTheMapWithinItsBounds(bool touchScreen)
    {
        // Selects whether the game reads touches or the mouse, and so which input path is tested.
        Input.touchSupported = touchScreen;
        ToMap();
        Camera cam = Camera.main;
        PinchZoom zoom = cam.GetComponent<PinchZoom>();
        // The view stays in bounds while its centre's offset plus half its width stays within 10
        // units of the map, with 0.001 allowed for rounding.
        Func<bool> inside = () => Math.Abs(cam.transform.position.x - zoom.map.position.x) + cam.orthographicSize * cam.aspect <= 10.001f;

        Run("drag InputHandler 640,960");
        Assert.True(zoom.map.position.x > 0 && inside(), "the map follows the finger");
        // The drag is far past the edge, so only the clamping keeps the view inside.
        Run("drag InputHandler 20000,960");
        Assert.True(inside(), "the map stays in bounds");

        if (touchScreen)
            Run("pinch 400");
        else
        {
            Input.mousePosition = new Vector3(540, 960);
            // The mouse path zooms in with the scroll wheel at the screen centre, matching the
            // touch path's pinch.
            Input.mouseScrollDelta = new Vector2(0, 1);
        }
        Assert.True(Until(() => cam.orthographicSize == zoom.maxZoom, 3), "zoomed in to the closest");
        Assert.True(inside());
    }

    [Fact]
    public void DraggingPastThePaddedEdgeSlowsTheMapDownShortOfTheHardEdge()
    {
        ToMap();
        Camera cam = Camera.main;
        PinchZoom zoom = cam.GetComponent<PinchZoom>();
        // With half the view 4 units wide, the hard edge is an offset of 6.
        float hardEdge = 10 - cam.orthographicSize * cam.aspect, furthest = 0;
        // Records the largest offset on every move or zoom. The handler is cleared at the next
        // test's Quit.
        PinchZoom.onZoomedOrMoved += () => furthest = Math.Max(furthest, zoom.map.position.x - cam.transform.position.x);
        Vector3 from = cam.WorldToScreenPoint(Find<InputHandler>().transform.position);

        // Converts a drag 3 units past the hard edge into screen pixels, starting from the input
        // handler's position.
        Run("drag InputHandler " + (from.x + (hardEdge + 3) / cam.UnitsPerPixel()) + "," + from.y);
        // The map passes the padded edge but, slowed, gets no further than half the padding beyond
        // it.
        Assert.InRange(furthest, hardEdge - zoom.bouncePadding.x, hardEdge - zoom.bouncePadding.x / 2);
        // After release, the map springs back to the padded edge within one second.
        Assert.True(Until(() => Math.Abs(zoom.map.position.x - cam.transform.position.x - (hardEdge - zoom.bouncePadding.x)) < 0.001f, 1), "springs back");
    }
}
