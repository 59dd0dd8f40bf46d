/*
 * A header bar that persists across scenes, showing the club name, manager level, picture and two
 * balances, plus home, back, help, settings, shop and upgrade buttons. Only one instance is kept:
 * instance spawns it lazily from the "ProfileBarCanvas" resource once GameManager exists, and
 * Awake marks it DontDestroyOnLoad. It refreshes from GameManager's user at Awake, whenever
 * User.UserRefreshed fires, and on every scene load. On each scene load it also decides which
 * panels and buttons appear. Home and back only raise static events and leave the navigation to
 * their subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using RenneVo;
using RenneVo.Tools;

public class ProfileBar : MonoBehaviour 
{

	/// <summary>
	/// Set by Awake or by Create; exists reads it without spawning anything.
	/// </summary>
	static ProfileBar _instance;
	
	[SerializeField] private TMP_Text userName;
	[SerializeField] private TMP_Text managerLevel;
	[SerializeField] private TMP_Text pDollars;
	[SerializeField] private TMP_Text pCoins;
	
	[SerializeField] private UnityEngine.UI.Button homeBtn;
    [SerializeField] private UnityEngine.UI.Button backBtn;
    [SerializeField] private UnityEngine.UI.Button helpBtn;
	
	[SerializeField] private GameObject backImageA;
    [SerializeField] private GameObject backImageB;

    [SerializeField] private GameObject profileBar;

    [SerializeField] private RectTransform leftPanelTop;
    [SerializeField] private RectTransform rightPanel;

    [SerializeField] private SizeAnimation coinAnim;
    [SerializeField] private SizeAnimation dollarAnim;

    [SerializeField] private ImageURL profileImage;

    [SerializeField] private CurrentRoundCountdown roundCountdown;

    public UpgradeTab upgradeTab;
	public MainMenu mapMenu;

    public static event Action onHomeClicked;
    public static event Action onBackClicked;
    public static event Action<float> onBarHeightChanged;

    private int dollars = 0;
    private int coins = 0;

    public static ProfileBar instance
    {
        get
        {
            // Reading instance can instantiate the prefab; it returns null while GameManager does
            // not exist.
            Create();
            return _instance;
        }
    }

    public static void Create()
    {
        if (_instance != null || !GameManager.exists)
            return;

        GameObject profileBar = Instantiate(Resources.Load("ProfileBarCanvas") as GameObject);
        // Searched in children because the component sits below the canvas root of the prefab.
        _instance = profileBar.GetComponentInChildren<ProfileBar>();
    }

    public static bool exists
    {
        get
        {
            return _instance != null;
        }
    }

    User user
    {
        get
        {
            return GameManager.instance.user;
        }
    }

    RectTransform myTr
    {
        get
        {
            return (RectTransform)transform;
        }
    }

    void Awake() 
	{
        // A second bar destroys its own object, so only the first one survives scene changes.
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

		// The first sync passes false, so the balances are set without the size bounce animation.
		SyncWithUser(user.club, false);
		// Both subscriptions are removed again in OnDestroy.
		User.UserRefreshed += SyncWithUser;
		SceneManager.sceneLoaded += SceneLoaded;

		// The upgrade tab starts with its animator off until BounceUpgradeBtn turns it on.
		upgradeTab.EnableAnimation(false);
	}

    void Start()
    {
		SceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
    }

    void SyncWithUser()
    {
        // Guards the parameterless overload, used by the refresh event, Show and scene loads,
        // against a missing user or club.
        if(user != null && user.club != null)
            SyncWithUser(user.club);
    }

    public void SyncWithUser(PClub club)
    {
        SyncWithUser(club, true);
    }

    public void SyncWithUser(PClub club, bool updated)
    {
        try
        {
            // Any exception while reading the club, such as a null club, falls through to a blank
            // display with level 0 and zero balances.
            Display(club.name, club.pManagerLevel, club.pic, club.pFinancialBalance, club.pCoinsBalance, updated);

            SetProfileBarButtons(NavigationManager.IsHome());
        }
        catch
        {
            Display(string.Empty, 0, null, 0, 0, updated);
        }
    }

    void Display(string clubname, int manLevel, PPic pic, int d, int c, bool updated)
    {
        // A balance animates only when its value changed and the update came from a refresh. Going
        // from 100 to 150 dollars with updated true bounces the dollar label; receiving 100 again
        // does nothing.
        if(dollars != d)
        {
            dollars = d;

            if(updated)
                dollarAnim.Animate();
        }

        if (coins != c)
        {
            coins = c;

            if (updated)
                coinAnim.Animate();
        }

        userName.text = clubname.ToUpper();
        managerLevel.text = LanguageManager.Format("level_short", manLevel);
        profileImage.Initialise(pic, true);
        pDollars.text = SolmebexUtilities.MoneyToString(dollars);
        pCoins.text = SolmebexUtilities.MoneyToString(coins);
    }

    public void HomeClicked()
    {
        // Nothing happens when the event has no subscribers.
        if(GameManager.allowInput && onHomeClicked != null)
            onHomeClicked();
    }

    public void BackClicked()
    {
        if (GameManager.allowInput && onBackClicked != null)
            onBackClicked();
    }

    public void SettingsClicked()
    {
        if (GameManager.allowInput)
            NavigationManager.LoadScene(SolmebexScenes.Settings, NavigationState.Default);
    }

    public void HelpClicked()
    {
        if (GameManager.allowInput)
            HelpManager.instance.Show();
    }

    public void ProfileClicked()
    {
        if (GameManager.allowInput)
            GameManager.instance.LoadUserProfile();
    }

    public void DollarsClicked()
    {
        if (GameManager.allowInput)
            NavigationManager.LoadScene(SolmebexScenes.Shop, NavigationState.Default);
    }

    public void CoinsClicked()
    {
        if (GameManager.allowInput)
            NavigationManager.LoadScene(SolmebexScenes.Shop, NavigationState.Default);
    }

    public void UpgradeClicked()
    {
		if (!GameManager.allowInput)
            return;

        // Null when the current navigation state names no perk upgrade, and then the button does
        // nothing.
        var perk = NavigationManager.CurrentNavStatePerkUpgrade();
        if (perk != null)
            UpgradePerksController.instance.Show(perk.Value);
    }

    public static void Show(bool state)
    {
        if (state)
        {
            // Refreshes the displayed values before the bar becomes visible.
            instance.SyncWithUser();
        }

        instance.profileBar.SetActive(state);
    }

    void SceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        // The scene at build index 0 hides the bar; every other scene syncs and shows it.
        if (scene.buildIndex == 0)
            profileBar.SetActive(false);
        else
        {
            SyncWithUser();

            profileBar.SetActive(true);
        }

		// The back images are hidden only in the scene named "WheelMiniGame".
		bool active = scene.name != "WheelMiniGame";
		backImageA.gameObject.SetActive(active);
		backImageB.gameObject.SetActive(active);

        SetProfileBarButtons(NavigationManager.IsHome());
    }

    public void SetProfileBarButtons(bool onHomeScreen)
    {
		// activeUser needs a finished club setup, while ready needs only the user's ready flag.
		// This lets the right panel appear before setup ends.
		bool activeUser = user != null && user.club != null && user.club.isSetupFinished;
		bool ready = user != null && user.ready;

		// The map menu shows for set-up users everywhere except the landing page.
		instance.mapMenu.gameObject.SetActive(activeUser && !NavigationManager.IsLanding());
        // The left panel also requires both the club name and the manager name to be non-empty.
        instance.leftPanelTop.gameObject.SetActive(ready && !string.IsNullOrEmpty(user.club.name) && !string.IsNullOrEmpty(user.club.pManagerName));
		instance.roundCountdown.gameObject.SetActive(activeUser);
        instance.rightPanel.gameObject.SetActive(ready);

        var perksNullable = NavigationManager.CurrentNavStatePerkUpgrade();
        // The upgrade tab shows only off the home screen, for set-up users, when the current state
        // names a perk and the perks manager returns an upgrade for it.
        instance.upgradeTab.SetActive(activeUser && perksNullable != null && GameManager.perksManager.GetUpgrade(perksNullable.Value) != null && !onHomeScreen);

		// Home and back are disabled on the home screen.
		instance.backBtn.interactable = !onHomeScreen;
        instance.homeBtn.interactable = !onHomeScreen;
		
		instance.helpBtn.gameObject.SetActive(HelpManager.instance.HasHelpCanvas());
    }

    public void PlayClick()
    {
        MasterSoundController.instance.PlayClick();
    }

    void OnDestroy()
	{
		User.UserRefreshed -= SyncWithUser;
		SceneManager.sceneLoaded -= SceneLoaded;
    }

	public void BounceUpgradeBtn(bool bounce)
	{
		upgradeTab.EnableAnimation(bounce);
	}
}
