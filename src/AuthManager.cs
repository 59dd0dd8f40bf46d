/*
 * Keeps the player's session alive across scenes: a single AuthManager stores the ID token, saves
 * credentials to disk, and runs each auth step as an AuthSequence component on its own child
 * GameObject. ProcessAuth is the entry after a login. It saves the credentials, notifies
 * GameManager, starts SQS and schedules a delayed token refresh. Network reconnects start a
 * user-data refresh unless a token or user refresh is already running. Returning to the app after
 * less than five minutes away refreshes only the tokens, while a longer absence refreshes the user
 * and checks the app version. Sequences are found, replaced and stopped by looking at the
 * component types on the children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AuthManager : MonoBehaviour
{
    /// <summary>
    /// Key handed to Serializer when the saved credentials are read and written.
    /// </summary>
    private const string SaveKey = "SAVE_ENCRYPTION_KEY_PLACEHOLDER";

    /// <summary>
    /// Last known focus state. OnApplicationFocus compares against it to catch the lost-focus and
    /// regained-focus transitions.
    /// </summary>
    private bool hasFocus = false;
    /// <summary>
    /// Five minutes in seconds (5 * 60 = 300). A shorter absence refreshes only the tokens; a
    /// longer one refreshes the whole user.
    /// </summary>
    private float secondsToUserRefresh = 5 * 60;
    /// <summary>
    /// Time focus was last lost in a scene with build index above 0. While it holds
    /// default(DateTime), no refresh happens when focus returns.
    /// </summary>
    private DateTime _systemTime;
    private static AuthManager _instance;
    private static string _a0id = string.Empty;

    private DateTime systemTime
    {
        get
        {
            return _systemTime;
        }
        set
        {
            _systemTime = value;
        }
    }

    /// <summary>
    /// The setter logs each change; ProcessAuth writes the field directly and logs the same message
    /// itself.
    /// </summary>
    public static string a0id
    {
        get { return _a0id; }
        set
        {
            Debug.Log($"{nameof(AuthManager)}: Updated ID Token");
            _a0id = value;
        }
    }

    /// <summary>
    /// Unlike other managers, the getter does not search the scene: it creates a new GameObject.
    /// Awake runs inside AddComponent and assigns _instance.
    /// </summary>
    public static AuthManager instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameObject(nameof(AuthManager)).AddComponent<AuthManager>();

            return _instance;
        }
    }

    /// <summary>
    /// hasFocus starts as true, so the first lost-focus event is handled as a transition.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
            _instance = this;
        else if (_instance != this)
            Destroy(this.gameObject);

        DontDestroyOnLoad(this.gameObject);
        hasFocus = true;
    }

    private void Start()
    {
        NetworkCheck.onStatusChanged += OnNetworkStatusChanged;

        CheckAppVersion();
    }

    private void OnDestroy()
    {
        if (GameManager.exists)
            NetworkCheck.onStatusChanged -= OnNetworkStatusChanged;
    }

    /// <summary>
    /// GetComponent with the AuthSequence base type also matches its subclasses, so every running
    /// sequence child is destroyed.
    /// </summary>
    private void StopAllSequences()
    {
        StopSequences(typeof(AuthSequence));
    }

    /// <summary>
    /// Children are gathered first and destroyed afterwards. The break adds a child only once even
    /// when it matches several of the given types.
    /// </summary>
    private void StopSequences(params Type[] types)
    {
        if (types == null || types.Length == 0)
            return;

        //Concentrate all sequences
        List<GameObject> toDestroy = new List<GameObject>();
        foreach (Transform child in this.transform)
        {
            for (int i = 0; i < types.Length; i++)
            {
                if (child.GetComponent(types[i]))
                {
                    toDestroy.Add(child.gameObject);
                    break;
                }
            }
        }

        //Destroy sequences
        toDestroy.ForEach(child => Destroy(child));
        toDestroy = null;
    }

    /// <summary>
    /// Uses exact type equality, so only AuthSeq_TokensRefresh and AuthSeq_UserRefresh block a
    /// network-change refresh; other sequences do not.
    /// </summary>
    private bool CanPerform_NetworkChange()
    {
        foreach (Transform child in this.transform)
        {
            AuthSequence sequence = child.GetComponent<AuthSequence>();
            if (sequence)
            {
                if (sequence.GetType() == typeof(AuthSeq_TokensRefresh)
                    || sequence.GetType() == typeof(AuthSeq_UserRefresh))
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A reconnect refreshes user data only while the app has focus, GameManager exists and no
    /// token or user refresh is already running.
    /// </summary>
    private void OnNetworkStatusChanged(bool hasConnection)
    {
        //Has Connection
        if (hasConnection && hasFocus && GameManager.exists && CanPerform_NetworkChange())
        {
            AuthSeq_NetworkChange.Instantiate();
        }
    }

    /// <summary>
    /// Example: focus is lost in scene 2 and comes back 120 s later; 120 &lt; 300, so only the
    /// tokens are refreshed. After 600 s the user is refreshed and the app version is checked
    /// again. Scene 0 is skipped both when recording the time and when refreshing. When GameManager
    /// is absent, the method returns before updating hasFocus.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (!GameManager.exists)
            return;

        if (focusStatus && !hasFocus)
        {
            if (SceneManager.GetActiveScene().buildIndex > 0)
            {
                // Destroys every running sequence, including a pending delayed token refresh,
                // before the new refresh starts.
                StopAllSequences();

                if (systemTime != default(DateTime))
                {
                    // With a null callback the token sequence ends itself, and false means no
                    // loading screen is shown.
                    if ((DateTime.Now - systemTime).TotalSeconds < secondsToUserRefresh)
                        AuthSeq_TokensRefresh.Instantiate().Execute(null, false);
                    else
                    {
                        AuthSeq_UserRefresh.Instantiate().Execute();
                        CheckAppVersion();
                    }
                }
            }
        }
        else if (!focusStatus && hasFocus)
        {
            if (SceneManager.GetActiveScene().buildIndex > 0)
                systemTime = DateTime.Now;
        }

        hasFocus = focusStatus;
    }

    /// <summary>
    /// Destroys any running version check first, so only one runs at a time.
    /// </summary>
    public void CheckAppVersion()
    {
        StopSequences(typeof(AuthSeq_AppVersion));

        AuthSeq_AppVersion.Instantiate();
    }

    public void Logout()
    {
        NavigationManager.ToLandingPage();
        GameManager.instance.login.Logout();
    }

    /// <summary>
    /// Uses _instance directly, not the lazy getter, so an AuthManager must already have run Awake
    /// before this is called.
    /// </summary>
    public static void ProcessAuth(PAuth auth)
    {
        _a0id = auth.idToken;
        Debug.Log($"{nameof(AuthManager)}: Updated ID Token");

        SaveUserDetails(auth);

        GameManager.instance.ProcessAuth();

        AmazonSQS.instance.StartSQS(auth, 3);

        //Schedule a token refresh before the credentials expire
        _instance.StartDelayedAuthManager();
    }

    /// <summary>
    /// Replaces any pending delayed refresh, so each login keeps a single refresh timer.
    /// </summary>
    public void StartDelayedAuthManager()
    {
        StopSequences(typeof(AuthSeq_DelayedTokensRefresh));

        AuthSeq_DelayedTokensRefresh.Instantiate();
    }

    /// <summary>
    /// Reads the credentials that SaveUserDetails wrote to the same file under persistentDataPath,
    /// and returns null when the loader returns null.
    /// </summary>
    public static PAuth GetUserDetails()
    {
        Serializer<PAuth> userData = new Serializer<PAuth>(SaveKey);
        PAuth data = userData.LoadSerialized(Application.persistentDataPath + "/logo.pmb", true);

        if (data == null)
            return null;

        return data;
    }

    /// <summary>
    /// Overwrites the saved credentials file each time it is called.
    /// </summary>
    public static void SaveUserDetails(PAuth d)
    {
        Serializer<PAuth> userData = new Serializer<PAuth>(SaveKey);
        userData.SaveSerialized(Application.persistentDataPath + "/logo.pmb", d, true);
    }
}
