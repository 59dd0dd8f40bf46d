// Stand-in for the AppsFlyer SDK: each call is printed and kept.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    /// <summary>Rich events tracked so far, as "name key=value ..." lines (tests read them).</summary>
    public static readonly List<string> Tracked = new List<string>();

    public static void init(string devKey) { Debug.Log("AppsFlyer: init"); }
    public static void setAppID(string appId) { Debug.Log("AppsFlyer: app " + appId); }
    public static void setCustomerUserID(string id) { Debug.Log("AppsFlyer: customer " + id); }
    public static void setCurrencyCode(string currencyCode) { Debug.Log("AppsFlyer: currency " + currencyCode); }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string line = eventName + string.Concat(eventValues.Select(p => " " + p.Key + "=" + p.Value));
        Tracked.Add(line);
        Debug.Log("AppsFlyer: " + line);
    }
}

/// <summary>The SDK's callback receiver; the stand-in sends it nothing.</summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour { }
