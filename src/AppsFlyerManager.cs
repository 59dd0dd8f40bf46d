/*
 * Wraps the AppsFlyer SDK for the game: a single manager object starts the SDK on Start, and
 * static methods turn game data into attribute dictionaries and send them as rich events. "Before"
 * values such as coin and dollar balances are stored ahead of a purchase with AddBeforeVariable
 * and later read by SetPurchaseParameters for the purchase events. Where GameManager has a user
 * with a club, every send method also sets the AppsFlyer customer user ID and adds it as an
 * attribute. Each send method catches its own exceptions and only logs them, so a failed event
 * never reaches the caller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AppsFlyerManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, set either by Awake on the first instance or by the lazy instance
    /// getter.
    /// </summary>
    private static AppsFlyerManager _instance;
    /// <summary>
    /// Values stored through AddBeforeVariable; SetPurchaseParameters reads the "coinBefore" and
    /// "dollarBefore" entries from here.
    /// </summary>
    private Dictionary<string, string> beforeVars = new Dictionary<string, string>();

    //KEYS
    private const string devKey = "YOUR_APPSFLYER_DEV_KEY";

    /// <summary>
    /// Lookup order is the cached field, then any AppsFlyerManager already in the scene, then a new
    /// GameObject. AddComponent runs Awake at once, so the new object is also kept across scene
    /// loads. AppsFlyerTrackerCallbacks is added only in the case where the object is created here.
    /// </summary>
    public static AppsFlyerManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AppsFlyerManager>();
                if (_instance == null)
                {
                    _instance = new GameObject("AppsFlyerManager").AddComponent<AppsFlyerManager>();
                    _instance.gameObject.AddComponent<AppsFlyerTrackerCallbacks>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// The first instance survives scene loads; any later one destroys its whole GameObject so only
    /// one manager stays.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
            Destroy(gameObject);
    }

    private void Start()
    {
        //Init
        AppsFlyer.init(devKey);
        AppsFlyer.setAppID("YOUR_APP_ID");
    }

    //Adds new before value to dictionary
    public static void AddBeforeVariable(string key, string value)
    {
        // Null or empty keys and values are ignored, so an empty string can never be stored; a
        // lookup then behaves as if nothing was stored.
        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
            return;

        // A repeated key overwrites the older value, so the last call wins.
        if (instance.beforeVars.ContainsKey(key))
            instance.beforeVars[key] = value;
        else
            instance.beforeVars.Add(key, value);
    }

    //Returns BeforeValue
    public static string GetBeforeVariable(string key)
    {
        // A missing key gives string.Empty instead of throwing, so purchase attributes get an
        // empty coinBefore or dollarBefore when nothing was stored.
        if (!instance.beforeVars.ContainsKey(key))
            return string.Empty;

        return instance.beforeVars[key];
    }

    /// <summary>
    /// Adds to the caller's own dictionary. If it already holds "af_customer_user_id", Add throws
    /// ArgumentException; the catch logs it and the event is not sent.
    /// </summary>
    public static void RegisterData(string eventName, Dictionary<string, string> attributes)
    {
        try
        {
            if (GameManager.exists && GameManager.instance.user != null && GameManager.instance.user.club != null)
            {
                AppsFlyer.setCustomerUserID(GameManager.instance.user.club.identityId);
                attributes.Add("af_customer_user_id", GameManager.instance.user.club.identityId);
            }
            AppsFlyer.trackRichEvent(eventName, attributes);
            Debug.Log("AppsFlyer Event: " + eventName);
        }
        catch
        {
            // Any exception, including a null attributes dictionary, ends here and the event is
            // dropped.
            Debug.LogError("Apps Flyer: Failed to Send " + eventName);
        }
    }

    /// <summary>
    /// Reads the error code from a JSON body into the attributes before sending. If the parse or
    /// the errorCode read throws, the whole event is skipped. RegisterPurchaseError instead falls
    /// back to the raw body in that case.
    /// </summary>
    public static void RegisterError(string eventName, string errorBody, Dictionary<string, string> attributes)
    {
        try
        {
            //Try Get Error Code and Store
            ErrorResponse error = JsonUtility.FromJson<ErrorResponse>(errorBody);
            attributes.Add("errorCode", error.errorCode.ToString());

            if (GameManager.exists && GameManager.instance.user != null && GameManager.instance.user.club != null)
            {
                AppsFlyer.setCustomerUserID(GameManager.instance.user.club.identityId);
                attributes.Add("af_customer_user_id", GameManager.instance.user.club.identityId);
            }
            AppsFlyer.trackRichEvent(eventName, attributes);
            Debug.Log("AppsFlyer Event Error: " + eventName);
        }
        catch (Exception)
        {
            Debug.LogError("Apps Flyer Error: Failed to Send " + eventName);
        }
    }

    /// <summary>
    /// Sends a "buyIAP" event whose attributes come from SetPurchaseParameters.
    /// </summary>
    public static void RegisterPurchase(string productIdentifier, string price, string currency, string transactionId, string coinsAfter, string dollarsAfter)
    {
        try
        {
            Dictionary<string, string> attributes = SetPurchaseParameters(productIdentifier, price, currency, transactionId, coinsAfter, dollarsAfter);
            AppsFlyer.trackRichEvent("buyIAP", attributes);
            Debug.Log("AppsFlyer Event: buyIAP");
        }
        catch (Exception)
        {
            Debug.LogError("Apps Flyer IAP: Failed to Send ");
        }
    }

    /// <summary>
    /// Sends "buyIAPError" with the same purchase attributes plus an errorCode.
    /// </summary>
    public static void RegisterPurchaseError(string productIdentifier, string price, string currency, string transactionId, string coinsAfter, string dollarsAfter, string errorBody)
    {
        try
        {
            Dictionary<string, string> attributes = SetPurchaseParameters(productIdentifier, price, currency, transactionId, coinsAfter, dollarsAfter);

            // The inner try keeps a body that cannot be parsed from cancelling the event: the raw
            // body text is sent as errorCode instead.
            try
            {
                //Try Get Error Code and Store
                ErrorResponse error = JsonUtility.FromJson<ErrorResponse>(errorBody);
                attributes.Add("errorCode", error.errorCode.ToString());
            }
            catch
            {
                attributes.Add("errorCode", errorBody);
            }

            AppsFlyer.trackRichEvent("buyIAPError", attributes);
            Debug.Log("AppsFlyer Event: buyIAPError");
        }
        catch (Exception)
        {
            Debug.LogError("Apps Flyer IAP Error: Failed to Send ");
        }
    }

    /// <summary>
    /// Builds a new dictionary for each purchase event and also sets the SDK currency code as a
    /// side effect. The inner NullReferenceException catch around the user ID lets the remaining
    /// attributes still be filled if that lookup fails. Any other exception stops filling part-way,
    /// and the partly filled dictionary is still returned and sent.
    /// </summary>
    private static Dictionary<string, string> SetPurchaseParameters(string productIdentifier, string price, string currency, string transactionId, string coinsAfter, string dollarsAfter)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        try
        {
            if (GameManager.exists && GameManager.instance.user != null && GameManager.instance.user.club != null)
            {
                try
                {
                    AppsFlyer.setCustomerUserID(GameManager.instance.user.club.identityId);
                    attributes.Add("af_customer_user_id", GameManager.instance.user.club.identityId);
                }
                catch (NullReferenceException)
                {
                }
            }

            // The currency is set on the SDK before the callers send the event.
            AppsFlyer.setCurrencyCode(currency);

            attributes.Add("productId", productIdentifier);
            attributes.Add("coinBefore", GetBeforeVariable("coinBefore"));
            attributes.Add("coinAfter", coinsAfter);
            attributes.Add("dollarBefore", GetBeforeVariable("dollarBefore"));
            attributes.Add("dollarAfter", dollarsAfter);
            attributes.Add("transactionId", transactionId);
            // Quantity is always "1": each call describes a single product.
            attributes.Add("af_quantity", "1");
            attributes.Add("af_currency", currency);
            attributes.Add("af_price", price);
            attributes.Add("store", "playStore");
        }
        catch (Exception)
        {
            Debug.LogError("Apps Flyer IAP:Failed Setting Parameters");
        }

        return attributes;
    }
}
