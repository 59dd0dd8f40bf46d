/*
 * Covers account entry and session upkeep. This includes registering, naming the club and manager,
 * email and Facebook login, routing by setup state, logout, token refresh after time away, version
 * and health checks, and starting offline. Tests drive the landing page by named taps and typed
 * fields, set the fake backend with Backend commands, and assert on State.Accounts, the saved .pmb
 * files and the dialogs. AwayFor sets the length of an absence by rewinding AuthManager's stored
 * system time between losing and regaining focus, so no real waiting is needed.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SignInTests : GameTest
{
    /// <summary>
    /// The first Register tap opens the form and the second submits the three typed fields.
    /// </summary>
    static void Register(string email, string password, string confirm)
    {
        Tap("LandingPageController.RegisterClicked");
        Type("LandingPageController.emailIn", email);
        Type("LandingPageController.pwIn", password);
        Type("LandingPageController.checkPwIn", confirm);
        Tap("LandingPageController.RegisterClicked");
    }

    [Fact]
    public void RegisteringWithEmailOpensTheTerms()
    {
        BootToLogin();
        Register("new@club.example", "secret123", "secret123");

        Assert.True(Until(() => Shows("termsAndCond")));
        Assert.Contains(State.Accounts, a => a.Email == "new@club.example");
        // logo.pmb is written once registration succeeds, and the logout and failed refresh tests
        // expect it to be gone.
        Assert.True(File.Exists(Path.Combine(dataDir, "logo.pmb")));
    }

    [Fact]
    public void RegisteringWithPasswordsThatDifferSaysIncorrectPass()
    {
        BootToLogin();
        Register("new@club.example", "secret123", "secret124");

        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith("Incorrect password", Dialog());
        // Passwords that differ are refused with a dialog and no account is created on the server.
        Assert.DoesNotContain(State.Accounts, a => a.Email == "new@club.example");
    }

    [Fact]
    public void RegisteringATakenEmailColoursTheEmailField()
    {
        NewManager("taken@club.example", "secret123");
        BootToLogin();
        Register("taken@club.example", "secret123", "secret123");

        var errors = Find<LandingFieldsErrors>();
        // A taken email colours only the email field red, and the password field stays white.
        Assert.True(Until(() => Field<Image>(errors, "emailBg").color == Color.red));
        Assert.Equal(Color.white, Field<Image>(errors, "passBg").color);
    }

    [Fact]
    public void NamingTheClubAndManagerCreatesTheClubAndOpensTeamSelect()
    {
        BootToLogin();
        Register("new@club.example", "secret123", "secret123");
        Assert.True(Until(() => Shows("termsAndCond")));

        Tap("LandingPagePanels.ShowClubName");
        Type("LandingPageController.clubnameIn", "Harbour Town");
        Assert.True(Field<Button>(Find<LandingPageController>(), "clubNextBtn").interactable);
        Tap("LandingPageController.ShowNickNamePanel");
        Assert.True(Until(() => Shows("nickName")));
        Type("LandingPageController.nicknameIn", "Gaffer Jones");
        // The nickname Next button is clicked directly through OnPointerClick rather than by a
        // named tap.
        Field<Button>(Find<LandingPageController>(), "nickNextBtn").OnPointerClick(null);

        Assert.True(Until(() => SceneName == "TeamSelect"));
        Club club = State.ClubByEmail("new@club.example");
        Assert.Equal("Harbour Town", club.Name);
        Assert.Equal("Gaffer Jones", club.Manager);
        // Creating the club also leaves terms.pmb saved on the device.
        Assert.True(File.Exists(Path.Combine(dataDir, "terms.pmb")));
    }

    [Fact]
    public void ATakenClubNameShowsTheServerErrorAndStaysOnThePanel()
    {
        NewManager("other@club.example", "secret123", "Harbour Town");
        BootToLogin();
        Register("new@club.example", "secret123", "secret123");
        Assert.True(Until(() => Shows("termsAndCond")));
        Tap("LandingPagePanels.ShowClubName");
        Type("LandingPageController.clubnameIn", "Harbour Town");
        Tap("LandingPageController.ShowNickNamePanel");

        Assert.True(Until(() => Dialog() != null));
        // The server refuses a duplicate club name, and the club name panel stays open without
        // moving on to the nickname.
        Assert.StartsWith("Invalid club name", Dialog());
        Assert.True(Shows("clubName"));
        Assert.False(Shows("nickName"));
    }

    /// <summary>
    /// A finished setup opens the map, an unfinished club with a name opens team select, and a club
    /// with no name yet shows the terms panel.
    /// </summary>
    [Theory]
    [InlineData(true, "Test Rovers", "Map")]
    [InlineData(false, "Test Rovers", "TeamSelect")]
    [InlineData(false, "", "termsAndCond")]
    public void LoggingInWithEmailRoutesByTheClubsSetup(bool finished, string clubName, string expected)
    {
        NewManager("coach@club.example", "secret123", clubName, finished);
        BootToLogin();
        LoginWithEmail("coach@club.example", "secret123");

        // The expected value is either a scene name or a panel name, so both checks are tried.
        Assert.True(Until(() => SceneName == expected || Shows(expected)));
    }

    [Fact]
    public void BackFromTheEmailPanelAtOnceShowsTheLoginPanel()
    {
        BootToLogin();
        CanvasGroup login = GameObject.Find("primaryLogin").GetComponent<CanvasGroup>();
        Assert.True(Until(() => login.alpha == 1));
        Tap("LandingPagePanels.ShowManualLogin");
        // Going back 0.05 seconds into the panel change must still leave the login panel fully
        // shown at alpha 1 once it settles.
        Run("wait 0.05");
        Tap("LandingPagePanels.ShowPrimaryLogin");

        Run("wait 1");
        Assert.True(Shows("primaryLogin") && !Shows("manualLogin"));
        Assert.Equal(1, login.alpha);
    }

    [Fact]
    public void AWrongPasswordShowsTheServersError()
    {
        NewManager("coach@club.example", "secret123");
        BootToLogin();
        LoginWithEmail("coach@club.example", "wrong-pass");

        Assert.True(Until(() => Dialog() != null));
        // The dialog carries the server's error code text as it comes back, and the user stays on
        // the landing page.
        Assert.Contains("invalid_user_passwoard", Dialog());
        Assert.Equal("LandingPage", SceneName);
    }

    [Fact]
    public void AFirstFacebookLoginMakesAnAccountAndAsksForTheTerms()
    {
        // FB_USER_ID sets the id of the Facebook user, and exactly one account must be created for
        // it.
        Environment.SetEnvironmentVariable("FB_USER_ID", "4242");
        BootToLogin();
        Tap("LandingPageController.FBLoginClicked");

        Assert.True(Until(() => Shows("termsAndCond")));
        Assert.Single(State.Accounts, a => a.FacebookId == "4242");
    }

    [Fact]
    public void ASavedLoginSignsInAgainAfterARestart()
    {
        LoginToMap();
        Quit();

        Boot();
        Assert.True(Until(() => SceneName == "Map"));
    }

    [Fact]
    public void LoggingOutFromTheProfileDeletesTheSavedFilesAndShowsTheLogin()
    {
        LoginToMap();
        // The profile is loaded straight through GameManager rather than by a tap.
        GameManager.instance.LoadUserProfile();
        Assert.True(Until(() => SceneName == "Profile"));
        Tap("ProfileController.LogOut");
        Tap("NotificationPanel.CloseMain");

        Assert.True(Until(() => SceneName == "LandingPage" && Shows("primaryLogin")));
        Assert.False(File.Exists(Path.Combine(dataDir, "logo.pmb")));
        Assert.False(File.Exists(Path.Combine(dataDir, "u.pmb")));
    }

    [Fact]
    public void ForgotPasswordOpensItsPage()
    {
        BootToLogin();
        var printed = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(printed);
        // The console is swapped only around the tap and restored in finally, so a failing tap
        // cannot leave output redirected.
        try { Tap("LandingPageController.ForgotPassword"); } finally { Console.SetOut(console); }

        Assert.Contains("OpenURL: https://www.game-portal.example/forgotpassword", printed.ToString());
    }

    static void AwayFor(double seconds)
    {
        Run("focus false");
        AuthManager auth = Find<AuthManager>();
        // Moving _systemTime back by the given seconds sets the length of the absence; it sits
        // between the two focus changes so the return measures it.
        SceneList.FieldOf(auth, "_systemTime").SetValue(auth, DateTime.Now.AddSeconds(-seconds));
        Run("focus true");
    }

    [Fact]
    public void ComingBackSoonRefreshesTheTokens()
    {
        // With queue credentials lasting 840 seconds, 60 seconds away counts as short; the return
        // brings a new a0id and stays on the map.
        Backend("sqs-lifetime 840");
        LoginToMap();
        string token = AuthManager.a0id;

        AwayFor(60);

        Assert.True(Until(() => AuthManager.a0id != token));
        Assert.Equal("Map", SceneName);
    }

    [Fact]
    public void ComingBackLaterRefreshesTheUserAndChecksTheVersion()
    {
        Club club = LoginToMap();
        lock (State.Sync) club.Coins = 777;
        // 400 seconds away reloads the user, which picks up the 777 coins set on the server, and
        // the version check raises the update dialog.
        Backend("version upgradeAvailable");

        AwayFor(400);

        Assert.True(Until(() => GameManager.instance.user.club.pCoinsBalance == 777));
        Assert.True(Until(() => Dialog() != null && Dialog().StartsWith("Update available")));
    }

    [Fact]
    public void ARefreshThatFailsTwiceSaysSoAndLogsOut()
    {
        Backend("sqs-lifetime 840");
        LoginToMap();
        // Changing the password on the server makes the refresh fail; the failure is shown, the
        // user is logged out and the saved login file is removed.
        Backend("password coach@club.example changed1");

        AwayFor(60);

        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith(RenneVo.Tools.LanguageManager.Get("fail_token_refresh"), Dialog());
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => SceneName == "LandingPage" && Shows("primaryLogin")));
        Assert.False(File.Exists(Path.Combine(dataDir, "logo.pmb")));
    }

    /// <summary>
    /// After logging in again, Back from a player's page must keep the team scene and return it to
    /// its default state.
    /// </summary>
    [Fact]
    public void LoggedInAgainAfterARefreshLoggedOutBackLeavesAPlayersPageForTheTeam()
    {
        Backend("sqs-lifetime 840");
        LoginToMap();
        Backend("password coach@club.example changed1");
        AwayFor(60);
        Assert.True(Until(() => Dialog() != null));
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => SceneName == "LandingPage" && Shows("primaryLogin")));

        LoginWithEmail("coach@club.example", "changed1");
        Assert.True(Until(() => SceneName == "Map" && !GameManager.instance.loadingPanel.gameObject.activeSelf && GameManager.allowInput), "map");
        Tap("MainMenu.LoadTeamManagement");
        Assert.True(Until(() => SceneName == "TeamSelect" && !GameManager.instance.loadingPanel.gameObject.activeSelf && Find<PlayerPlaceholder>() != null));
        Tap("PlayerPlaceholder#1.OnClick");
        Assert.True(Until(() => NavigationManager.CurrentNavItem().state == NavigationState.Player_Info && GameManager.allowInput));
        Tap("ProfileBar.BackClicked");
        Assert.False(Until(() => SceneName != "TeamSelect", 2));
        Assert.Equal(NavigationState.Default, NavigationManager.CurrentNavItem().state);
    }

    [Fact]
    public void TheTokensAreRefreshedBeforeTheQueueCredentialsExpire()
    {
        // With a 600 second lifetime the tokens refresh on their own within a limit of 10 while
        // the app stays in focus.
        Backend("sqs-lifetime 600");
        LoginToMap();
        string token = AuthManager.a0id;

        Assert.True(Until(() => AuthManager.a0id != token, 10));
    }

    [Fact]
    public void ADeprecatedVersionIsBlockedUntilUpdated()
    {
        Backend("version deprecated");
        Boot();

        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith("Update required", Dialog());
        Tap("NotificationPanel.CloseMain");
        // Closing the update-required dialog brings it straight back, so the app stays blocked.
        Assert.True(Until(() => Dialog() != null));
    }

    [Fact]
    public void AServerInMaintenanceIsReportedOnTheLandingPage()
    {
        BootToLogin();
        // Maintenance is set after boot, so it is found at login; the dialog reports it and the
        // user stays on the landing page.
        Backend("health v6 maintenance");
        LoginWithEmail("coach@club.example", "secret123");

        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith("Maintenance", Dialog());
        Assert.Equal("LandingPage", SceneName);
    }

    [Fact]
    public void WithTheBackendStoppedTheSavedUserCanContinueOffline()
    {
        LoginToMap();
        Quit();
        // With the server stopped, the saved user boots into the offline notice and reaches the
        // map after closing it.
        server.Stop();

        Boot();
        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith(RenneVo.Tools.LanguageManager.Get("working_offline"), Dialog());
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => SceneName == "Map"));
    }
}
