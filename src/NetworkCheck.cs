/*
 * Tracks whether the device is online and whether the user chose to work offline, and raises
 * onStatusChanged when the connection flag flips. HasConnection() checks only platform
 * reachability. The callback overload asks the server health endpoint and also requires its main
 * module to report ok. The offline warning dialog turns offline mode on when its main button is
 * used.
 */
using RenneVo.Tools;
using System.Collections.Generic;
using UnityEngine;

public class NetworkCheck : MonoBehaviour
{
    /// <summary>
    /// A public static field, so callers can replace it as well as add to it; it fires only when
    /// the value changes.
    /// </summary>
    public static System.Action<bool> onStatusChanged;

    static NetworkCheck _instance;
    bool workOffline;

    bool _hasConnection = true;
    bool hasConnection
    {
        get { return _hasConnection; }
        set
        {
            var oldValue = _hasConnection;
            _hasConnection = value;
            // Getting a connection back ends offline mode by itself; staying connected keeps it.
            if (value && !oldValue)
                workOffline = false;
            if(oldValue != value && onStatusChanged != null)
            {
                onStatusChanged(value);
            }
        }
    }


    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(this);
        }
        // Written to the field directly, so no change event fires at startup.
        _hasConnection = true;
    }

    private void Start()
    {
        HasConnection();
    }

    public static void WorkOffline(bool workOffline)
    {
        _instance.workOffline = workOffline;
    }

    public static bool IsWorkingOffline()
    {
        return _instance.workOffline;
    }

    public static bool HasConnection()
    {
        _instance.hasConnection = Application.internetReachability != NetworkReachability.NotReachable;
        return _instance.hasConnection;
    }

    public static void HasConnection(System.Action<bool, bool> onReturn)
    {
        HTTPCall.APIGenericGet("misc/health", string.Empty, (bool success, Dictionary<string, string> headers, string body) =>
        {
            // The flag follows the HTTP result alone; the server status below only changes what
            // onReturn receives, so a reachable server reporting another state gives onReturn
            // false while hasConnection stays true.
            _instance.hasConnection = success;
            ServerHealth sh = null;
            ServerModuleHealth smh = null;
            // A body that fails to parse is ignored: success keeps the HTTP result and sh may stay
            // null, which is still passed to IsServerHealthy.
            try
            {
                sh = JsonUtility.FromJson<ServerHealth>(body);
                smh = sh.mainStatus;
                if (smh != null && success)
                {
                    success = smh.currentStatusEnum == ServerState.ok;
                }
            }
            catch
            {
            }

            bool serverIsHealthy = GameManager.versionManager.IsServerHealthy(sh);

            if (!success)
            {
                Debug.LogWarning("No Internet Connection" + "\n" + body);
            }

            if (onReturn != null)
            {
                onReturn(success, serverIsHealthy);
            }

        });
    }

    /// <summary>
    /// The main button shows the continue_offline text and sets offline mode before mainCallback
    /// runs; the secondary button uses secondaryText and its callback unchanged.
    /// </summary>
    public static void OfflineWarning(string title, string message, string secondaryText, System.Action<object> mainCallback = null, System.Action<object> secondaryCallback = null)
    {
        Debug.LogWarning("Offline Warning" + "\n" + System.Environment.StackTrace);

        GameManager.ShowMessage(title, message
            , LanguageManager.Get("continue_offline")
            , secondaryText, string.Empty
            , (object obj) =>
            {
                WorkOffline(true);
                if (mainCallback != null)
                {
                    mainCallback(obj);
                }
            }
            , secondaryCallback, null, null, null, null);
    }

}
