/*
 * Drives a pop-out map menu through an Animator. Every navigation button plays a click sound,
 * loads its target only while GameManager allows input, then fires the "clicked" trigger to toggle
 * the menu. On each scene load it sets animator layer 1 and the "in_map" flag. The menu starts
 * open on the first three visits to a scene whose name contains "Map", a count kept in
 * PlayerPrefs. Pointer down opens the menu, pointer up activates the MainMenuItem under the
 * pointer, and animation events write the state back into isOpen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Checked in array order on pointer up; the first item with pointerOver set gets the click.
    /// </summary>
    [SerializeField] MainMenuItem[] mapMenuItems;
    public bool isOpen;

    /// <summary>
    /// Looked up again on every access. It is null until the ProfileBar singleton exists, so every
    /// animator call below is skipped before then. A destroyed gameObject or a thrown exception
    /// also yields null.
    /// </summary>
    Animator myAnimation
    {
        get
        {
            try
            {
                if(ProfileBar.exists && (bool)gameObject)
                    return GetComponent<Animator>();
            }
            catch
            {
                return null;
            }

            return null;
        }
    }

    // Use this for initialization
    void Start()
    {
        SceneManager.sceneLoaded += SceneLoaded;

        // sceneLoaded is not raised for the scene already active when this component starts, so
        // the handler is run by hand once.
        SceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneLoaded;
    }

    public void Toggle()
    {
        if (myAnimation)
            myAnimation.SetTrigger("clicked");
    }

    void SceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        bool inMainMenu = scene.name.Contains("Map");

        if (myAnimation)
        {
            // Layer 1 gets full weight only in map scenes and zero weight elsewhere.
            myAnimation.SetLayerWeight(1, inMainMenu ? 1 : 0);

            if (inMainMenu)
            {
                // Counts map visits across sessions. Stored values 0, 1 and 2 open the menu and
                // become 1, 2 and 3. From 3 on the menu stays closed and the count stops changing.
                int mapOpen = PlayerPrefs.GetInt("mapOpen", 0);
                if (mapOpen < 3)
                {
                    myAnimation.SetBool("in_map", true);

                    mapOpen += 1;
                    PlayerPrefs.SetInt("mapOpen", mapOpen);
                }
                else
                    myAnimation.SetBool("in_map", false);
            }
            else if(gameObject.activeInHierarchy)
                myAnimation.SetBool("in_map", false);
        }
    }

    public void LoadTeamManagement()
    {
        MasterSoundController.instance.PlayClick();

        if (GameManager.allowInput)
            NavigationManager.LoadScene(SolmebexScenes.TeamSelection, NavigationState.Default);

        // Runs even when input is blocked and no scene loads, so the press still animates the
        // menu.
        Toggle();
    }

    public void LoadLastWeekChallenges()
    {
        MasterSoundController.instance.PlayClick();

        if (GameManager.allowInput)
            GameManager.instance.LoadChallenges(false);

        Toggle();
    }

    public void LoadCurrentChallenges()
    {
        MasterSoundController.instance.PlayClick();

        if (GameManager.allowInput)
            GameManager.instance.LoadChallenges(true);

        Toggle();
    }

    public void LoadShop()
    {
        MasterSoundController.instance.PlayClick();

        if (GameManager.allowInput)
            NavigationManager.LoadScene(SolmebexScenes.Shop, NavigationState.Default);

        Toggle();
    }

    public void LoadLeaderboard()
    {
        MasterSoundController.instance.PlayClick();

        if (GameManager.allowInput)
            NavigationManager.LoadScene(SolmebexScenes.Leaderboard, NavigationState.Default);

        Toggle();
    }

    public void LoadFootballInfo()
    {
        MasterSoundController.instance.PlayClick();

        if (GameManager.allowInput)
            NavigationManager.LoadScene(SolmebexScenes.FootballInfo, NavigationState.Default);

        Toggle();
    }

    public void LoadMinigame()
    {
        MasterSoundController.instance.PlayClick();

        if (GameManager.allowInput)
            NavigationManager.LoadScene(SolmebexScenes.MiniGame, NavigationState.Default);

        Toggle();
    }

    public void MenuPointerDown(UnityEngine.EventSystems.BaseEventData eventData)
    {
        if (!GameManager.allowInput)
            return;

        MasterSoundController.instance.PlayClick();

        // Set to open at once, ahead of the AnimOpen animation event.
        isOpen = true;
        Toggle();
    }

    public void PointerUp(UnityEngine.EventSystems.BaseEventData eventData)
    {
        foreach (var item in mapMenuItems)
        {
            if (item.pointerOver)
            {
                // Only one item fires, even if several report the pointer over them.
                item.Clicked();
                break;
            }
        }
    }

    /// <summary>
    /// Called from animation events when the close and open animations play.
    /// </summary>
    public void AnimClosed()
    {
        isOpen = false;
    }

    public void AnimOpen()
    {
        isOpen = true;
    }
}
