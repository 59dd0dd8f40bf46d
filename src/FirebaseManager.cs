/*
 * Receives Firebase Cloud Messaging callbacks and, once the game is ready, registers the device's
 * push token with the game server and opens the scene named by a received notification. Start
 * subscribes to the token, message and scene-load events and starts WaitForEvents. The handlers
 * only store the latest token and message. The coroutine waits until GameManager's user is ready
 * and a token has arrived, and also until the Map scene loads if the user was not ready at the
 * start; it then calls SendToken and HandleClickedNotification once each.
 */
using Firebase;
using Firebase.Analytics;
using Firebase.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FirebaseManager : MonoBehaviour
{
    private TokenReceivedEventArgs token;
    private MessageReceivedEventArgs lastMessage;

    /// <summary>
    /// waitForMap is decided once, when WaitForEvents starts; mapLoaded is set by SceneLoaded when
    /// a scene named Map loads.
    /// </summary>
    private bool waitForMap, mapLoaded;

    private static FirebaseManager _instance;

    public static FirebaseManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<FirebaseManager>();

                if (_instance == null)
                {
                    _instance = new GameObject("FirebaseManager").AddComponent<FirebaseManager>();
                }
            }
            return _instance;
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
            // Destroy(this) removes only the duplicate component and leaves its GameObject; only
            // the kept instance is made to survive scene loads.
            Destroy(this);
        }

        if (_instance == this)
            DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        SceneManager.sceneLoaded += SceneLoaded;

        StartCoroutine(WaitForEvents());
    }

    void OnDestroy()
    {
        if (GameManager.exists)
        {
            FirebaseMessaging.TokenReceived -= OnTokenReceived;
            FirebaseMessaging.MessageReceived -= OnMessageReceived;
            SceneManager.sceneLoaded -= SceneLoaded;
        }
    }

    // Handle incoming token
    private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        UnityEngine.Debug.Log("Firebase: Received FCM Registration Token: " + token.Token);
        // The token is kept even when empty, but only a non-empty one is saved to PlayerPrefs
        // under fcm_token.
        this.token = token;

        if (!string.IsNullOrEmpty(token.Token))
        {
            PlayerPrefs.SetString("fcm_token", token.Token);
        }
    }

    // Handle incoming message
    private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        // The formatted text is only written to the log; the event itself is kept for
        // HandleClickedNotification.
        string data = string.Empty;

        if (e.Message.Data != null)
        {
            foreach (KeyValuePair<string, string> iter in e.Message.Data)
            {
                data += String.Format("Key = {0}, Value = {1}\n", iter.Key, iter.Value);
            }
        }
        string notif = string.Empty;
        if (e.Message.Notification != null)
        {
            notif += "Title: " + e.Message.Notification.Title + "\nBody: " + e.Message.Notification.Body;
        }

        UnityEngine.Debug.Log("Firebase: Received a new message from: " + e.Message.From +
                              "\nData: " + data + "\nNotif: " + notif);

        lastMessage = e;
    }

    void SendToken()
    {
        if (token == null)
            return;

        var tokenStr = token.Token;
        var platform = "android";
        // Doubled braces are literal in string.Format, so a token abc gives {"pushDeviceId":
        // "abc", "platform": "android"}.
        var requestBody = string.Format("{{\"pushDeviceId\": \"{0}\", \"platform\": \"{1}\"}}", tokenStr, platform);

        HTTPCall.APIPut("misc/pushnotifications/devices", requestBody, (success, header, body) =>
        {
            if (success)
            {
                UnityEngine.Debug.Log("Registered FCM Token");
            }
            else
            {
                // A failed response body is parsed as ErrorResponse for a detailed log line; a
                // body that fails to parse is logged raw instead.
                try
                {
                    var errRes = JsonUtility.FromJson<ErrorResponse>(body);
                    UnityEngine.Debug.LogErrorFormat("SOLMEBEX FCM Register Error {0}: (Type: \"{1}\" Code: {2} Field: \"{3}\")\nDesc: {4}",
                        errRes.httpStatus, errRes.errorTypeCode, errRes.errorCode, errRes.field, errRes.developerDescription);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    UnityEngine.Debug.LogError("Error Parsing body: " + body);
                }
            }
        });
    }

    void HandleClickedNotification()
    {
        // Only the message stored by the time WaitForEvents finishes is used. A numeric sceneId is
        // cast to NotificationScenes, e.g. "3" becomes (NotificationScenes)3, and a non-numeric
        // one is ignored.
        if (lastMessage != null && lastMessage.Message.Data.ContainsKey("sceneId"))
        {
            int sceneId = 0;
            if (int.TryParse(lastMessage.Message.Data["sceneId"], out sceneId))
            {
                NavigationManager.LoadScene((NotificationScenes)sceneId);
            }
        }
    }

    IEnumerator WaitForEvents()
    {
        waitForMap = false;

        // Wait for needed to objects
        if (GameManager.instance == null || GameManager.instance.user.ready == false)
            waitForMap = true;

        // Checked at each frame end; the loop also needs OnTokenReceived to have stored a token
        // before it ends.
        while (GameManager.instance == null || GameManager.instance.user.ready == false || token == null)
        {
            yield return new WaitForEndOfFrame();
        }

        if (waitForMap)
            while (mapLoaded == false)
                yield return new WaitForEndOfFrame();

        SendToken();
        HandleClickedNotification();
    }

    void SceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        if (scene.name == "Map")
            mapLoaded = true;
    }
}
