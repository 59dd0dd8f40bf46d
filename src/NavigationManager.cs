/*
 * Keeps navigation state for scene-based pages: a home item, the current item and a back stack,
 * plus scene loading by enum and a keyed store for passing data between pages. A null current, or
 * one whose set flag is false, means home is showing. ShowLocal pushes the outgoing item or trims
 * the stack back to an existing match. BackLocal pops an item and loads a scene only when that
 * item belongs to another scene. Home, map and landing clear the stack first. Static methods
 * forward to the instance kept in Awake, and isLoading blocks back, home, map and market-unload
 * input until Unity reports a scene loaded.
 */
using RenneVo.Tools;
using ExtensionMethods;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
#region NavigationUtilities

/// <summary>
/// Scene and state pair used as a search key by GetLatestNavigationItem.
/// </summary>
[System.Serializable]
public class NavigationTuple
{
    public SolmebexScenes scene;
    public NavigationState state;

    public NavigationTuple(SolmebexScenes scene, NavigationState state)
    {
        this.scene = scene;
        this.state = state;
    }
}

/// <summary>
/// One navigation entry: page object, scene, state, optional perk value, whether it is pushed onto
/// the stack when left, and whether its scene is being loaded for it. Either constructor sets set
/// to true; an item with set false is treated as no item by IsHome, ShowLocal and
/// CurrentNavStatePerkUpgrade.
/// </summary>
[System.Serializable]
public class NavigationItem
{
    public NavigationPage page;
    public SolmebexScenes scene;
    public NavigationState state;
    public System.Nullable<Perks> perkUpgrade;
    public bool addToQueue;
    public bool set;
    public bool beingLoaded;

    public NavigationItem(NavigationPage page, SolmebexScenes scene, System.Nullable<Perks> perkUpgrade, bool addToQueue)
    {
        this.page = page;
        this.scene = scene;
        this.state = NavigationState.Default;
        this.perkUpgrade = perkUpgrade;
        this.addToQueue = addToQueue;
        set = true;
    }

    /// <summary>
    /// The name goes through SceneNameToSolmebexScene, so an unknown name gives Map.
    /// </summary>
    public NavigationItem(NavigationPage page, string sceneName, NavigationState state, System.Nullable<Perks> perkUpgrade, bool addToQueue)
    {
        this.page = page;
        this.scene = NavigationManager.SceneNameToSolmebexScene(sceneName);
        this.state = state;
        this.perkUpgrade = perkUpgrade;
        this.addToQueue = addToQueue;
        set = true;
    }

    /// <summary>
    /// Only scene and state are compared; two items with different page objects or perks still
    /// match.
    /// </summary>
    public bool IsEqual(NavigationItem other)
    {
        if (this == null && other == null)
        {
            return true;
        }
        else if (this == null || other == null)
        {
            return false;
        }
        return this.scene == other.scene && this.state == other.state;
    }

    /// <summary>
    /// Skipped when page converts to false; removed is the item just left.
    /// </summary>
    public void Show(NavigationItem removed)
    {
        if (page)
            page.ShowOnBack(state, removed);
    }

    public void Hide()
    {
        if (page)
            page.Hide();
    }
}
#endregion

public class NavigationManager : MonoBehaviour
{
    static NavigationManager _instance;
    /// <summary>
    /// Items left behind; ShowLocal appends to the end and BackLocal takes its next item with Pop.
    /// </summary>
    public List<NavigationItem> prevPages = new List<NavigationItem>();

    [SerializeField]
    NavigationItem _homeItem;

    /// <summary>
    /// Fires onCurrentNavChanged only while home is showing, so replacing the home item under
    /// another page stays silent.
    /// </summary>
    public NavigationItem homeItem
    {
        get { return _homeItem; }
        private set
        {
            _homeItem = value;
            if (value != null && IsHome() && onCurrentNavChanged != null)
            {
                onCurrentNavChanged(value);
            }
        }
    }

    public const string Challenge_Data = "callengedata_pchallenge";
    public const string Challenge_PlayerInfo = "callengeplayerInfo_pplayer";

    public const string Results_IsMyTeam = "resultsismyteam_bool";
    public const string Results_PlayerIndex = "resultsplayerindex_int";

    [SerializeField]
    NavigationItem _current;

    /// <summary>
    /// Every assignment, null included, raises onCurrentNavChanged.
    /// </summary>
    public NavigationItem current
    {
        get { return _current; }
        private set { _current = value;
            if (onCurrentNavChanged != null)
            {
                onCurrentNavChanged(value);
            }
        }
    }

    bool isLoading;
    bool isDestroying;

    #region Events

    public static event System.Action<NavigationItem> onCurrentNavChanged;

    #endregion

    #region Input

    bool allowInput
    {
        get { return GameManager.allowInput; }
    }
    #endregion

    #region Monobehaviour Methods
    /// <summary>
    /// A duplicate is marked isDestroying so its OnDestroy skips unsubscribing.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            isDestroying = true;
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// ProfileBar's home button goes through the static ToHome, which calls the kept instance.
    /// </summary>
    private void Start()
    {
        ProfileBar.onBackClicked += BackLocal;
        ProfileBar.onHomeClicked += ToHome;
        SceneManager.sceneLoaded += SceneLoaded;
    }

    #endregion

    #region Static Methods

    /// <summary>
    /// Current is cleared before the assignment so IsHome is true when the homeItem setter checks
    /// it; listeners see null first, then the new home item.
    /// </summary>
    public static void SetHomeItem(NavigationItem homeItem)
    {
        _instance.prevPages.Clear();
        _instance.current = null;
        _instance.homeItem = homeItem;
    }

    public static void Show(NavigationItem newPage)
    {
        _instance.ShowLocal(newPage);
    }

    public static void Back()
    {
        _instance.BackLocal();
    }

    public static void ToHome()
    {
        _instance.ToHomeLocal();
    }

    public static void ToMap()
    {
        _instance.ToMapLocal();
    }

    public static void UnloadPlayerMarket()
    {
        _instance.UnloadPlayerMarketLocal();
    }

    /// <summary>
    /// History is cleared first, so LoadScene compares against homeItem's state when deciding
    /// whether Landing is already loaded.
    /// </summary>
    public static void ToLandingPage()
    {
        _instance.prevPages.Clear();
        _instance.current = null;
        LoadScene(SolmebexScenes.Landing, NavigationState.Default, false);
    }

    public static NavigationItem GetLatestNavigationItem(params NavigationTuple[] items)
    {
        return _instance.GetLatestNavigationItemLocal(items);
    }

    /// <summary>
    /// Returns the newest stack entry matching any given pair, or null. Example: stack
    /// [Map/Default, Challenges/Default, Map/Default] searched for Map/Default returns the third
    /// entry.
    /// </summary>
    public NavigationItem GetLatestNavigationItemLocal(params NavigationTuple[] items)
    {
        return prevPages.FindLast(
                temp => System.Array.Find(items, 
                temp2 => temp2.scene == temp.scene && temp2.state == temp.state) != null
                );
    }

    public static NavigationItem CurrentNavItem()
    {
        if (IsHome())
        {
            return _instance.homeItem;
        }
        return _instance.current;
    }

    public static SolmebexScenes CurrentScene()
    {
        return SceneNameToSolmebexScene(SceneManager.GetActiveScene().name);
    }

    #endregion

    #region Local Methods

    /// <summary>
    /// Ignored when home already shows: the active scene is the home scene and either nothing is
    /// current or current has the home state.
    /// </summary>
    void ToHomeLocal()
    {
        if (!allowInput || isLoading || (homeItem.scene == CurrentScene() && (current == null || homeItem.state == _instance.current.state)))
            return;

        MasterSoundController.instance.PlayClick();
        prevPages.Clear();

        // History is cleared before loading so Back from home has nothing to pop. The home state is
        // passed so a page of another state in the home scene does not count as home being loaded.
        LoadScene(homeItem.scene, homeItem.state);
        // Cleared after LoadScene, so the already-loaded check there still compares against the
        // page being left.
        current = null;
    }

    void ToMapLocal()
    {
        if (!allowInput || isLoading)
            return;

        MasterSoundController.instance.PlayClick();
        prevPages.Clear();
        LoadScene(SolmebexScenes.Map);
        current = null;
    }

    void BackLocal()
    {
        if (!allowInput || isLoading)
            return;

        MasterSoundController.instance.PlayClick();

        // With an empty stack, Back acts like the home button.
        if (prevPages.Count == 0)
        {
            ToHomeLocal();
            return;
        }

        current.Hide();

        var temp = current;
        current = prevPages.Pop();

        // A different scene is loaded with beingLoaded marking the item; in the same scene only
        // the page changes and the profile bar gets its non-home buttons.
        if (current.scene != temp.scene)
        {
            current.beingLoaded = true;
            LoadScene(current.scene);
        }
        else
        {
            ProfileBar.instance.SetProfileBarButtons(false);
        }

        // Show receives the item just left, so the page can react to where Back came from.
        current.Show(temp);

    }

    /// <summary>
    /// No input or loading guard applies here. Example: stack [A, B, C], current D, showing B finds
    /// index 1 and removes B and C, leaving [A], so going to an earlier page behaves like repeated
    /// Back; a new item instead pushes D when its addToQueue is set.
    /// </summary>
    void ShowLocal(NavigationItem newPage)
    {
        if (newPage.IsEqual(current))
        {
            return;
        }

        // Nothing is pushed while home is showing, so history starts after home.
        if (current != null && current.set)
        {
            int index = prevPages.FindIndex(navItem => navItem.IsEqual(newPage));
            if (index < 0)
            {
                if (current.addToQueue)
                    prevPages.Add(current);
            }
            else
            {
                prevPages.RemoveRange(index, prevPages.Count - index);
            }
        }

        current = newPage;
        ProfileBar.instance.SetProfileBarButtons(IsHome());
    }

    /// <summary>
    /// Acts only while current is in PlayerMarket: trailing PlayerMarket entries are dropped, then
    /// Back runs. Example: [Map, PlayerMarket, PlayerMarket] stops at index 0 and removes 2,
    /// leaving [Map]; if every entry is PlayerMarket, index ends at -1, the stack empties and Back
    /// goes home.
    /// </summary>
    void UnloadPlayerMarketLocal()
    {
        if (!allowInput || isLoading || current.scene != SolmebexScenes.PlayerMarket)
            return;
        int index;
        for (index = prevPages.Count - 1; index >= 0; index--)
        {
            if (prevPages[index].scene != SolmebexScenes.PlayerMarket)
            {
                break;
            }
        }
        if (index != prevPages.Count - 1)
        {
            prevPages.RemoveRange(index + 1, prevPages.Count - 1 - index);
        }
        BackLocal();
    }

    public static bool IsHome()
    {
        return _instance.current == null || !_instance.current.set;
    }

    public static bool IsLanding()
    {
        // Relies on the landing scene being at build index 0.
        return SceneManager.GetActiveScene().buildIndex == 0;
    }

    /// <summary>
    /// Escape, which Unity also reports for the Android back button, runs the same guarded Back.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackLocal();
        }
    }

    #endregion

    #region LoadingScene

    /// <summary>
    /// Unless forceReload is set, returns without loading when the active scene equals scene and
    /// the current navigation item has the same state. Otherwise it shows the scene-loading overlay
    /// and sets isLoading, which SceneLoaded clears.
    /// </summary>
    public static void LoadScene(SolmebexScenes scene, NavigationState state = NavigationState.Default, bool forceReload = false)
    {
        
        if(!forceReload && CurrentScene() == scene && CurrentNavItem().state == state)
        {
            Debug.LogError(scene + "in state " + state + " is already loaded");
            return;
        }


        GameManager.ShowLoadingNewScene();
        _instance.isLoading = true;

        switch (scene)
        {
            case SolmebexScenes.Landing: SceneManager.LoadScene("LandingPage"); break;
            case SolmebexScenes.Map: SceneManager.LoadScene("Map"); break;
            case SolmebexScenes.TeamSelection: SceneManager.LoadScene("TeamSelect"); break;
            case SolmebexScenes.PlayerMarket: SceneManager.LoadScene("PlayerMarket"); break;
            case SolmebexScenes.Challenges: SceneManager.LoadScene("Challenges"); break;
            case SolmebexScenes.Leaderboard: SceneManager.LoadScene("Leaderboard"); break;
            case SolmebexScenes.MiniGame: SceneManager.LoadScene("WheelMiniGame"); break;
            case SolmebexScenes.Profile: SceneManager.LoadScene("Profile"); break;
            case SolmebexScenes.Settings: SceneManager.LoadScene("Settings"); break;
            case SolmebexScenes.About: SceneManager.LoadScene("About"); break;
            case SolmebexScenes.Shop: SceneManager.LoadScene("Shop"); break;
            case SolmebexScenes.FootballInfo: SceneManager.LoadScene("FootballInfo"); break;
        }
    }

    /// <summary>
    /// Map goes through ToMap so its input guard and history clearing apply; LandingPage does
    /// nothing.
    /// </summary>
    public static void LoadScene(NotificationScenes sceneEnum)
    {
        switch (sceneEnum)
        {
            case NotificationScenes.TeamSelect:
                LoadScene(SolmebexScenes.TeamSelection);
                break;
            case NotificationScenes.Map:
                ToMap();
                break;
            case NotificationScenes.WheelMiniGame:
                LoadScene(SolmebexScenes.MiniGame);
                break;
            case NotificationScenes.Challenges_CurrentChallenges:
            case NotificationScenes.Challenges_FindChallenge:
                GameManager.instance.LoadChallenges(true);
                break;
            case NotificationScenes.Challenges_PreviousChallenges:
            case NotificationScenes.Challenges_ResultsList:
            case NotificationScenes.Challenges_ResultsBreakdown:
            case NotificationScenes.Challenges_PlayerInformation:
                GameManager.instance.LoadChallenges(false);
                break;
            case NotificationScenes.Leaderboard:
                LoadScene(SolmebexScenes.Leaderboard);
                break;
            case NotificationScenes.Profile:
                GameManager.instance.LoadUserProfile();
                break;
            case NotificationScenes.Shop:
                LoadScene(SolmebexScenes.Shop);
                break;
            case NotificationScenes.LandingPage:
                break;
        }
    }

    /// <summary>
    /// Runs on every scene load and re-enables back, home, map and market unload.
    /// </summary>
    void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        isLoading = false;
    }
    #endregion

    #region Utilities
    /// <summary>
    /// Reverses the names used in LoadScene; any unknown name returns Map.
    /// </summary>
    public static SolmebexScenes SceneNameToSolmebexScene(string sceneName)
    {
        switch (sceneName)
        {
            case "LandingPage": return SolmebexScenes.Landing;
            case "Map": return SolmebexScenes.Map;
            case "TeamSelect": return SolmebexScenes.TeamSelection;
            case "PlayerMarket": return SolmebexScenes.PlayerMarket;
            case "Challenges": return SolmebexScenes.Challenges;
            case "Leaderboard": return SolmebexScenes.Leaderboard;
            case "WheelMiniGame": return SolmebexScenes.MiniGame;
            case "Profile": return SolmebexScenes.Profile;
            case "Settings": return SolmebexScenes.Settings;
            case "About": return SolmebexScenes.About;
            case "Shop": return SolmebexScenes.Shop;
            case "FootballInfo": return SolmebexScenes.FootballInfo;
        }
        return SolmebexScenes.Map;
    }

    /// <summary>
    /// Same choice as CurrentNavItem, but current must also be set; returns null when neither item
    /// is usable.
    /// </summary>
    public static Perks? CurrentNavStatePerkUpgrade()
    {
        if (IsHome() && _instance.homeItem != null)
        {
            return _instance.homeItem.perkUpgrade;
        }
        else if (_instance.current != null && _instance.current.set)
        {
            return _instance.current.perkUpgrade;
        }
        return null;
    }
    #endregion

    #region Navigation Data Sharing

    public static void UpdateNavigation(NavigationItem navItem)
    {
        _instance.UpdateNavigationLocal(navItem);
    }

    /// <summary>
    /// Swaps in the new page object on the first stack entry and on current when they match navItem
    /// by scene and state.
    /// </summary>
    void UpdateNavigationLocal(NavigationItem navItem)
    {
        NavigationItem temp = prevPages.Find(item => item.IsEqual(navItem));
        if (temp != null)
            temp.page = navItem.page;

        // Compared from navItem, so a null current (home showing) matches nothing.
        if (navItem.IsEqual(current))
            current.page = navItem.page;
    }

    /// <summary>
    /// Entries are never removed here; SetData overwrites an existing key.
    /// </summary>
    Dictionary<string, object[]> data = new Dictionary<string, object[]>();

    public static void SetData(string key, params object[] data)
    {
        if (_instance.data.ContainsKey(key))
        {
            _instance.data[key] = data;
        }
        else
        {
            _instance.data.Add(key, data);
        }
    }

    /// <summary>
    /// An absent key throws KeyNotFoundException, so check HasData first.
    /// </summary>
    public static object[] GetData(string key)
    {
        return _instance.data[key];
    }

    public static bool HasData(string key)
    {
        return _instance.data.ContainsKey(key);
    }

    #endregion

    private void OnDestroy()
    {
        // Also while GameManager is being deleted (logout), else the static events keep calling
        // this destroyed manager.
        if (!isDestroying)
        {
            ProfileBar.onBackClicked -= BackLocal;
            ProfileBar.onHomeClicked -= ToHome;
            SceneManager.sceneLoaded -= SceneLoaded;
        }
    }

}
