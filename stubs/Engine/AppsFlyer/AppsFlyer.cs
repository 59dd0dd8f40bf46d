// Stand-in for the AppsFlyer SDK: each call is printed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static void init(string devKey) { Debug.Log("AppsFlyer: init"); }
    public static void setAppID(string appId) { Debug.Log("AppsFlyer: app " + appId); }
    public static void setCustomerUserID(string id) { Debug.Log("AppsFlyer: customer " + id); }
    public static void setCurrencyCode(string currencyCode) { Debug.Log("AppsFlyer: currency " + currencyCode); }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("AppsFlyer: " + eventName + string.Concat(eventValues.Select(p => " " + p.Key + "=" + p.Value)));
    }
}

/// <summary>The SDK's callback receiver; the stand-in sends it nothing.</summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour { }
