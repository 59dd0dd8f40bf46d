using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh data folder, its own backend stand-in and a fresh engine with the scene
/// list registered; it boots the Player and drives it as the device stand-in does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly Server server = new Server(0);
    protected State State { get { return server.State; } }

    protected GameTest()
    {
        Directory.CreateDirectory(dataDir);
        server.Start();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Environment.SetEnvironmentVariable("GAME_BACKEND", server.BaseUrl);
        Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_SQS", server.BaseUrl);
        Environment.SetEnvironmentVariable("FB_USER_ID", null);
        Environment.SetEnvironmentVariable("FB_INVITE_FRIENDS", null);
        Environment.SetEnvironmentVariable("FB_LOGIN_ERROR", null);
        Quit();
        Facebook.Unity.FB.LogOut();
        GoogleMobileAds.Api.StandInAd.FailLoads = false;
        UnityEngine.Purchasing.StoreStandIn.Paid = false;
        SceneList.Register();
    }

    /// <summary>
    /// Quits as the device does. The next Boot starts afresh, as a new process would: the static events
    /// of the game and of the SDK stand-ins lose the handlers that the quit game's objects left on them.
    /// </summary>
    protected static void Quit()
    {
        EngineLoop.Reset();
        foreach (FieldInfo f in new[] { typeof(GameManager).Assembly, typeof(EngineLoop).Assembly }.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        {
            if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
        }
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        server.Dispose();
        Directory.Delete(dataDir, true);
    }

    /// <summary>Runs a device command; what the device reports (no such handler, an exception) fails the test.</summary>
    protected static void Run(string command)
    {
        var output = new StringWriter();
        Assert.True(Device.Run(command, output));
        Assert.True(output.ToString() == "", output.ToString());
    }
    /// <summary>A command on the backend stand-in's standard input.</summary>
    protected void Backend(string command) { GameServer.Program.Command(State, command); }
    protected static void Tap(string handler) { Run("tap " + handler); }
    protected static void Type(string field, string text) { Run("type " + field + " " + text); }
    protected static bool Until(Func<bool> condition, float seconds = 15) { return Device.Until(condition, seconds); }
    protected static string SceneName { get { return SceneManager.GetActiveScene().name; } }
    protected static bool Shows(string objectName) { return GameObject.Find(objectName) != null; }
    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    protected static T Field<T>(object target, string name)
    {
        return (T)SceneList.FieldOf(target, name).GetValue(target);
    }

    /// <summary>The dialog's title and message while it shows, else null.</summary>
    protected static string Dialog()
    {
        NotificationPanel panel = GameManager.exists ? GameManager.instance.notificationPnl : null;
        return panel != null && panel.gameObject.activeInHierarchy ? panel.tmp_title.text + ": " + panel.tmp_message.text : null;
    }

    protected static void Boot()
    {
        Device.Boot();
    }

    protected static void BootToLogin()
    {
        Boot();
        Assert.True(Until(() => Shows("primaryLogin")), "login panel");
    }

    /// <summary>An account made on the backend, with a named club and, when asked, a finished team.</summary>
    protected Club NewManager(string email, string password, string clubName = "Test Rovers", bool finished = true)
    {
        lock (State.Sync)
        {
            JObject auth = State.Register(new JObject { ["email"] = email, ["password"] = AESEncryption.EncryptText(password) });
            Club club = State.FindClub((string)auth["identityId"]);
            club.Name = clubName;
            club.Manager = clubName + " Boss";
            if (finished) State.FillTeam(club, State.Clubs.Count);
            return club;
        }
    }

    /// <summary>Logs in through the landing page, on a device where the terms were accepted before.</summary>
    protected static void LoginWithEmail(string email, string password)
    {
        LandingPagePanels.SaveTermsStatus(true);
        Type("LandingPageController.emailIn", email);
        Type("LandingPageController.pwIn", password);
        Tap("LandingPageController.LoginClicked");
    }

    /// <summary>Boots and logs in a new manager whose setup is finished (and its backend state set up as asked), ending on the Map.</summary>
    protected Club LoginToMap(string email = "coach@club.example", Action<Club> setup = null)
    {
        Club club = NewManager(email, "secret123");
        if (setup != null)
            lock (State.Sync) setup(club);
        BootToLogin();
        LoginWithEmail(email, "secret123");
        Assert.True(Until(() => SceneName == "Map" && !GameManager.instance.loadingPanel.gameObject.activeSelf), "map");
        return club;
    }
}
