/*
 * Keeps one persistent GameManager that owns the login and user objects, exposes its sibling
 * manager components and the notification and loading panels through static members, and drives
 * start-up. Start waits for the Facebook SDK to initialise. StartLandingPage then logs in and
 * loads the local user, or ProcessAuth refreshes the user from the server, and
 * ProcessUserProgressData routes to terms, team selection, the map or an offline path. Methods
 * that change scene first store values such as the market slot, challenge tab, profile club id or
 * upgraded perk in fields. SceneLoaded reads those values back to initialise the new scene's
 * controller, and a static flag gates input.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using System.Collections;
using RenneVo.Tools;

[RequireComponent(typeof(PerksManager), typeof(AppVersionManager), typeof(NavigationManager))]
[RequireComponent(typeof(SolmebexEventsManager), typeof(LeaguesManager), typeof(OrientationManager))]
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for the singleton; the first copy's Awake sets it and Delete clears it.
    /// </summary>
    private static GameManager _instance;
    public static GameManager instance
    {
        get
        {
            // Lazily builds the manager from the Resources prefab named GameManager; the copy's
            // Awake already assigns _instance during Instantiate, so the assignment below stores
            // the same component.
            if (_instance == null)
            {
                Debug.LogFormat("Device Info:\n{{\"guid\":\"{0}\",\"model\":\"{1}\"}}", SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceModel);
                _instance = (Instantiate(Resources.Load("GameManager")) as GameObject).GetComponent<GameManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Tears the singleton down. The sceneLoaded handler must be removed here: _instance is nulled
    /// at once while Destroy takes effect later, so OnDestroy then sees exists as false and skips
    /// its own unsubscription.
    /// </summary>
    public static void Delete()
    {
        if (exists)
        {
            SceneManager.sceneLoaded -= _instance.SceneLoaded;
            AmazonSQS.instance.StopSQS();
            Destroy(_instance.gameObject);
            _instance = null;
        }
    }

    /// <summary>
    /// Each of these accessors goes through instance, so reading one can create the manager, and
    /// each does a fresh GetComponent lookup on its GameObject.
    /// </summary>
    public static PerksManager perksManager
    {
        get { return instance.GetComponent<PerksManager>(); }
    }

    public static NavigationManager navigation
    {
        get { return instance.GetComponent<NavigationManager>(); }
    }

    public static SolmebexEventsManager eventsManager
    {
        get { return instance.GetComponent<SolmebexEventsManager>(); }
    }

    public static LeaguesManager leaguesManager
    {
        get { return instance.GetComponent<LeaguesManager>(); }
    }

    public static RoundManager roundManager
    {
        get { return instance.GetComponent<RoundManager>(); }
    }

    public static AppVersionManager versionManager
    {
        get { return instance.GetComponent<AppVersionManager>(); }
    }

    public static bool exists
    {
        get { return _instance != null; }
    }

    /// <summary>
    /// Serialized copy of the static allowInput flag, refreshed by Update every frame; writing this
    /// field does not change the static flag.
    /// </summary>
    public bool m_allowInput = false;

    public static bool allowInput { get; private set; }

    //--- other ---//

    private SceneController currentCtrl;

    public LoginManager login;
    public User user;
    
    /// <summary>
    /// Which challenge tab to open; LoadChallenges or SetShowCurrentChallenges set it and the
    /// Challenges case of SceneLoaded passes it on.
    /// </summary>
    private bool showCurrentChallenges = true;
    
    /// <summary>
    /// Market slot stored by LoadPlayerMarketScene and handed to the PlayerMarket controller in
    /// SceneLoaded.
    /// </summary>
    private int positionID;
    private TeamPosition position;

    //--- updating profile ---//
    private bool landingPageInited = false;
    /// <summary>
    /// Perk recorded by PerkUpgraded; the Map case of SceneLoaded passes it once and then clears it
    /// to null.
    /// </summary>
    private PPerk upgradedPerk;

    /// <summary>
    /// Club whose profile LoadUserProfile requested, read by the Profile case of SceneLoaded.
    /// </summary>
    private string currentClubId;

    //--- helper sceens ---//
    public NotificationPanel notificationPnl;
    public LoadingPanel loadingPanel;

    /// <summary>
    /// Enforces a single instance: a later copy destroys itself and returns before subscribing to
    /// sceneLoaded or creating its own login and user, so only the surviving object handles scene
    /// loads.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
			{
				_instance = this;
			}
			else if (_instance != this)
			{
				Destroy(gameObject);
				return;
			}

        // Survives scene changes so login, user and the values stored for SceneLoaded persist
        // between scenes.
        DontDestroyOnLoad(gameObject);
        loadingPanel.Awake_LoadingScreen();

        SceneManager.sceneLoaded += SceneLoaded;

        //--- user log in and data loading ---//
        login = new LoginManager();
        user = new User();

        landingPageInited = false;
    }

    void Update()
    {
        m_allowInput = allowInput;
    }

    public static void AllowInput(bool allowInput)
    {
        GameManager.allowInput = allowInput;
    }

    public static void ShowErrorResponse(string title, ErrorResponse error, System.Action<object> callback = null, object parameters = null, string errorCode = "")
    {
        instance.notificationPnl.ShowError(title, error, callback, parameters, errorCode);
    }

    public static void ShowErrorMessage(string title, System.Action<object> callback = null, object parameters = null, string errorCode = "")
    {
        instance.notificationPnl.ShowError(title, LanguageManager.Get("default_error_message"), callback, parameters, errorCode);
    }

    public static void ShowError(string title, string body, System.Action<object> callback = null, object parameters = null, string errorCode = "")
    {
        instance.notificationPnl.ShowError(title, body, callback, parameters, errorCode);
    }

    public static void ShowErrorException(string title, System.Exception e, string body, string message = "defaultErrorMessage", System.Action<object> callback = null, object parameters = null, string errorCode = "")
    {
        // The literal default works as a marker: only when the caller leaves it is it replaced by
        // the localised default error text; any other string is shown as given.
        if (message == "defaultErrorMessage") message = LanguageManager.Get("default_error_message");
        instance.notificationPnl.ShowError(title, message, e, body, callback, parameters, errorCode);
    }

    public static void ShowMessage(string title, string message, string mainTxt, string secondaryTxt = "", string thirdText = "", System.Action<object> mainCallback = null,
        System.Action<object> secondaryCallback = null, System.Action<object> thirdCallback = null, object mainParameters = null,
        object secondaryParameters = null, object thirdParameters = null)
    {
        // Passes an empty share label and a null share callback, so the share option stays unset
        // and only the plain buttons are configured.
        instance.notificationPnl.ShowMessage(title, message, mainTxt, secondaryTxt, thirdText, string.Empty, mainCallback, secondaryCallback, thirdCallback, null, mainParameters, secondaryParameters, thirdParameters);
    }

    public static void ShowShare(string title, string message, string mainTxt, string shareTxt = "share", System.Action<object> mainCallback = null, 
        System.Action shareCallback = null, object mainParameters = null)
    {
        // Same marker pattern: the literal default is swapped for its localised text, while any
        // other label is used unchanged.
        if (shareTxt == "share")
        {
            shareTxt = LanguageManager.Get("share");
        }
        instance.notificationPnl.ShowMessage(title, message, mainTxt, string.Empty, string.Empty, shareTxt, mainCallback, null, null, shareCallback, mainParameters, null, null);
    }

    public static void ShowPerkUpgrade(Perks perkType)
    {
        // Input is blocked before the upgrade panel opens.
        allowInput = false;
        instance.notificationPnl.ShowPerkUpgrade(perkType);
    }

    public static void ShowLoadingNewScene()
    {
        instance.loadingPanel.ShowLoadingNewScene();
    }

    public static void ShowLoading()
    {
        instance.loadingPanel.ShowLoading();
    }

    public static void ShowLoading(Color backCol)
    {
        instance.loadingPanel.ShowLoading("thinking", backCol);
    }

    public static void ShowLoadingWithoutSafety()
    {
        instance.loadingPanel.ShowLoading(safety: false);
    }

    public static void ShowLoadingMore()
    {
        instance.loadingPanel.ShowLoading(LanguageManager.Get("thinking_more"));
    }

    public static void CloseLoading()
    {
        instance.loadingPanel.CloseLoading();
    }

    #region landing page functions

    /// <summary>
    /// Runs as a coroutine: initialises the Facebook SDK if needed, polls at each end of frame
    /// until it reports initialised, records an app activation, and only then starts the landing
    /// flow.
    /// </summary>
    IEnumerator Start()
    {
        if (!FB.IsInitialized)
        {
            FB.Init();
        }

        while (!FB.IsInitialized)
        {
            yield return new WaitForEndOfFrame();
        }

        FB.ActivateApp();

        StartLandingPage();
    }

    public void StartLandingPage()
    {
        // Marks the landing flow as started so later loads of the LandingPage scene rerun this
        // method from SceneLoaded.
        landingPageInited = true;

        LandingPageController landing = FindObjectOfType<LandingPageController>();
        // The landing scene's controller is required; without it an error is shown whose confirm
        // callback loads the landing scene instead of continuing.
        if (landing == null)
        {
            ShowErrorMessage(LanguageManager.Get("wrong_scene"), (obj) =>
            {
                NavigationManager.LoadScene(SolmebexScenes.Landing, NavigationState.Default);
            });
            return;
        }

        // Shows a loading overlay with a clear background while the login state is checked.
        ShowLoading(Color.clear);
        login.LoginLocalUser();
        login.CheckLoginState((errorCode, body) =>
        {
            // The two literal bodies mean there is no usable login, so the login panel is shown;
            // otherwise the locally stored user is loaded, and if that fails the login panel is
            // shown too.
            if (body == "not logged" || body == "failed_FB")
            {
                landing.ShowLoginPanel();
            }
            else if (user.LoadLocalUser())
            {
                // Perks, leagues and rounds are initialised before progress is processed, since
                // the routing that follows waits on perksManager.loaded.
                GetComponent<PerksManager>().Initialise();
                GetComponent<LeaguesManager>().Initialise();
                GetComponent<RoundManager>().Initialise();

                ProcessUserProgressData();
            }
            else
            {
                landing.ShowLoginPanel();
            }
            // Input is re-enabled on every branch once the login check returns.
            allowInput = true;
        });
    }

    /// <summary>
    /// Alternative entry that refreshes the user from the server instead of loading it locally. It
    /// initialises the same three managers first and continues to ProcessUserProgressData only on
    /// success. A failed refresh falls back to the login panel when a landing controller is
    /// present, and a refresh that reports false without failing does nothing further.
    /// </summary>
    public void ProcessAuth()
    {
        GetComponent<PerksManager>().Initialise();
        GetComponent<LeaguesManager>().Initialise();
        GetComponent<RoundManager>().Initialise();

        user.RefreshData((success) =>
        {
            if (success)
            {
                ProcessUserProgressData();
            }
        },
        true, true,
        (body) =>
        {
            //--- in case can't connect to server ---//
            Debug.Log("GET USER PROGRESS REFRESH FAIL:\n" + body);
            LandingPageController landing = FindObjectOfType<LandingPageController>();
            if (landing)
            {
                landing.ShowLoginPanel();
            }
        });
    }

    private void ProcessUserProgressData()
    {
        //--- process user progress data ---//
        PAuth details = AuthManager.GetUserDetails();
        // Fills blanks in the club record: an empty email is taken from the auth details, and an
        // empty Facebook id from the current access token only when the SDK is initialised and
        // logged in.
        if (details != null && user != null && user.club != null)
        {
            if (user.club.email == null || user.club.email == string.Empty)
            {
                user.club.email = details.email;
            }
            if (user.club.facebookId == null || user.club.facebookId == string.Empty)
            {
                if (FB.IsInitialized)
                {
                    if (FB.IsLoggedIn)
                    {
                        user.club.facebookId = AccessToken.CurrentAccessToken.UserId;
                    }
                }
            }
        }
        // An invalid user just closes the loading overlay and stays on the current screen.
        if (!user.IsValid)
        {
            CloseLoading();
        }
        else
        {
            // The callback has three outcomes: connected, not connected but with a healthy server,
            // and neither.
            NetworkCheck.HasConnection(delegate (bool hasConnection, bool isServerHealthy) 
            {
                if (hasConnection)
                {
                    // A missing club name or unaccepted terms sends the user to the terms panel,
                    // which needs the landing controller in the scene.
                    if (string.IsNullOrEmpty(user.club.name) 
                        || !LandingPagePanels.GetTermsStatus())
                    {
                        LandingPageController landing = FindObjectOfType<LandingPageController>();
                        if (landing == null)
                        {
                            ShowErrorMessage(LanguageManager.Get("wrong_scene"), (obj) =>
                            {
                                NavigationManager.LoadScene(SolmebexScenes.Landing, NavigationState.Default);
                            });
                            return;
                        }
                        CloseLoading();
                        landing.ShowTermsAndConditionsPanel();
                    }
                    else
                    {
                        // From here the user is marked ready. A finished club setup leads to the
                        // map and an unfinished one to team selection, each deferred through
                        // WaitStartFinish until the logo animation and perk loading are done.
                        user.ready = true;
                        if (user.club.isSetupFinished)
                        {
                            if (HaveStartMethodsFinished())
                            {
                                NavigationManager.SetHomeItem(null);
                                LoadFirstMap();
                            }
                            else
                            {
                                StartCoroutine(WaitStartFinish(() => 
                                {
                                    NavigationManager.SetHomeItem(null);
                                    LoadFirstMap();
                                }));
                            }
                        }
                        else
                        {
                            // The overlay is closed before team selection loads, whereas the map
                            // path closes it inside LoadFirstMap.
                            CloseLoading();
                            if (HaveStartMethodsFinished())
                            {
                                NavigationManager.LoadScene(SolmebexScenes.TeamSelection, NavigationState.Default);
                            }
                            else
                            {
                                StartCoroutine(WaitStartFinish(() => 
                                {
                                    NavigationManager.LoadScene(SolmebexScenes.TeamSelection, NavigationState.Default);
                                }));
                            }
                        }
                    }
                }
                else if (isServerHealthy)
                {
                    // Offline path: a club with finished setup may continue offline to the map,
                    // which also raises Game_Started, and cancelling shows the login panel.
                    // Without a finished setup the no-internet message is shown together with the
                    // login panel.
                    if (user.club != null && user.club.isSetupFinished)
                    {
                        NetworkCheck.OfflineWarning(LanguageManager.Get("working_offline"), LanguageManager.Get("notif_working_offline"), LanguageManager.Get("cancel"), (obj) => 
                        {
                            NavigationManager.LoadScene(SolmebexScenes.Map, NavigationState.Default);
                            eventsManager.CallEvent(SolmebexEvent.Game_Started);
                        }, (obj) => 
                        {
                            LandingPageController landing = FindObjectOfType<LandingPageController>();
                            if (landing)
                            {
                                landing.ShowLoginPanel();
                            }
                        });
                    }
                    else
                    {
                        ShowMessage(LanguageManager.Get(""), LanguageManager.Get("no_internet"), LanguageManager.Get("continue"));
                        LandingPageController landing = FindObjectOfType<LandingPageController>();
                        if (landing)
                        {
                            landing.ShowLoginPanel();
                        }
                    }
                }
                else
                {
                    //--- can't connect to server ---//
                    CloseLoading();
                }
            });
        }
    }

    /// <summary>
    /// True when no landing controller exists or its logo animation has finished, and perks have
    /// loaded; WaitStartFinish polls the same condition.
    /// </summary>
    bool HaveStartMethodsFinished()
    {
        LandingPageController landing = FindObjectOfType<LandingPageController>();
        return (landing == null || landing.logoAnimationFinished)
            && perksManager.loaded;
    }

    void ReloadScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    #endregion

    #region challenges

    /// <summary>
    /// Stores the slot before the scene change, because SceneLoaded initialises the PlayerMarket
    /// controller from these fields.
    /// </summary>
    public void LoadPlayerMarketScene(int positionID, TeamPosition position)
    {
        this.positionID = positionID;
        this.position = position;
        NavigationManager.LoadScene(SolmebexScenes.PlayerMarket, NavigationState.Default);
    }

    /// <summary>
    /// Closes the overlay, loads the map and raises Game_Started; the map controller itself is set
    /// up in SceneLoaded.
    /// </summary>
    void LoadFirstMap()
    {
        CloseLoading();
        NavigationManager.LoadScene(SolmebexScenes.Map, NavigationState.Default);
        eventsManager.CallEvent(SolmebexEvent.Game_Started);
    }

    public void LoadChallenges(bool showCurrentChallenges)
    {
        SetShowCurrentChallenges(showCurrentChallenges);
        // The tab choice is stored for SceneLoaded and also picks the navigation state passed with
        // the scene load.
        NavigationManager.LoadScene(SolmebexScenes.Challenges, showCurrentChallenges ? NavigationState.Challenges_Current : NavigationState.Challenges_Previous);
    }

    public void SetShowCurrentChallenges(bool currentNotPrevious)
    {
        showCurrentChallenges = currentNotPrevious;
    }

    public void LoadUserProfile(string clubId)
    {
        currentClubId = clubId;
        NavigationManager.LoadScene(SolmebexScenes.Profile, NavigationState.Default, true);
    }

    /// <summary>
    /// Opens the player's own profile by passing their club's identity id.
    /// </summary>
    public void LoadUserProfile()
    {
        LoadUserProfile(user.club.identityId);
    }

    /// <summary>
    /// A locked slot opens the training complex upgrade when setup is finished, and otherwise shows
    /// a cannot-unlock message. An unlocked slot opens the market when at least one transfer
    /// remains, and at zero offers the scouting team upgrade instead.
    /// </summary>
    public void StartPurchasingPlayer(int positionId, TeamPosition position, bool locked)
    {
        if (locked)
        {
            if (user.club.isSetupFinished)
            {
                UpgradePerksController.instance.Show(Perks.trainingComplex);
            }
            else
            {
                ShowMessage(LanguageManager.Get("fail_unlock_player"), LanguageManager.Get("notif_fail_unlock_player"), LanguageManager.Get("continue"));
            }
            return;
        }
        if (user.club.remainingTransfers > 0)
        {
            LoadPlayerMarketScene(positionId, position);
        }
        else
        {
            ShowPerkUpgrade(Perks.scoutingTeam);
        }
    }

    public void PerkUpgraded(PPerk perk)
    {
        // The perk is kept for the next map load, where SceneLoaded passes it to the map
        // controller and clears it.
        upgradedPerk = perk;
        NavigationManager.ToMap();
    }

    #endregion

    #region soceral scene methods

    /// <summary>
    /// Runs after every scene load. It notifies the loading panel and creates the profile bar once
    /// for any scene other than build index 0. It then finds the scene's SceneController and
    /// initialises it by scene name with the values stored earlier. Each cast expects the
    /// controller type that matches that scene, and scene names not listed are left uninitialised.
    /// </summary>
    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        loadingPanel.SceneLoaded();
        if (scene.buildIndex != 0 && !ProfileBar.exists)
        {
            ProfileBar.Create();
        }

        currentCtrl = FindObjectOfType<SceneController>();
        if (!currentCtrl) Debug.LogError(scene.name + " does not have an active SceneController Object");

        switch (scene.name)
        {
            case "Map":
                ((MapController)currentCtrl).Initialise(OrientationManager.IsLandscape(), upgradedPerk);
                // Cleared so the same upgrade is not passed again on a later map load.
                upgradedPerk = null;
                break;
            case "PlayerMarket":
                ((PlayerMarketController)currentCtrl).Initialise(positionID, position, user.club.isSetupFinished);
                break;
            case "TeamSelect":
                ((TeamSelectionController)currentCtrl).Initialise(user.club);
                break;
            case "Challenges":
                ((ChallengesController)currentCtrl).Initialise(showCurrentChallenges);
                break;
            case "Leaderboard":
                ((LeaderboardController)currentCtrl).Initialise(user.club.identityId);
                break;
            case "Profile":
                ((ProfileController)currentCtrl).Initialise(currentClubId);
                break;
            case "WheelMiniGame":
                ((WheelMiniGameController)currentCtrl).Initialise(user.club, OrientationManager.IsLandscape());
                break;
            case "Shop":
                ((ShopSceneController)currentCtrl).Initialise();
                break;
            case "Settings":
                ((SettingsController)currentCtrl).Initialise();
                break;
            // The landing scene is re-driven only after StartLandingPage has run once; before
            // that, Start performs the first run itself.
            case "LandingPage":
                if (landingPageInited)
                {
                    StartLandingPage();
                }
                break;
            case "FootballInfo":
                ((FootballInfoSceneController)currentCtrl).Initialise();
                break;
        }
    }

    /// <summary>
    /// Looks up the landing controller once and then waits frame by frame; a destroyed controller
    /// compares as false, so the wait then depends only on perk loading.
    /// </summary>
    public IEnumerator WaitStartFinish(System.Action onFinished)
    {
        LandingPageController landing = FindObjectOfType<LandingPageController>();
        while ((landing && !landing.logoAnimationFinished) || !perksManager.loaded)
        {
            yield return null;
        }

        onFinished();
    }

    #endregion

    /// <summary>
    /// These open fixed web pages through SolmebexUtilities.OpenURL.
    /// </summary>
    public static void OpenTermsAndConditions()
    {
        SolmebexUtilities.OpenURL("https://www.footballclub.example/tc");
    }

    public static void OpenPrivacyPolicy()
    {
        SolmebexUtilities.OpenURL("https://www.footballclub.example/privacy");
    }
    
    public static void OpenCredits()
    {
        SolmebexUtilities.OpenURL("https://www.footballclub.example/credits");
    }

    /// <summary>
    /// Unsubscribes only while a singleton is registered; a duplicate destroyed in Awake removes a
    /// handler it never added, which leaves the event unchanged.
    /// </summary>
    void OnDestroy()
    {
        if (exists)
        {
            SceneManager.sceneLoaded -= SceneLoaded;
        }
    }
}
