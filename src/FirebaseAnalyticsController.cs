/*
 * Records gameplay and purchase analytics in Firebase through one persistent component, whose
 * static methods reach its state through the lazy instance property. Callers pass FirebaseLogEvent
 * an event name and string attributes. It tags the event with the signed-in club's identity as
 * user id and user property, picks the screen name and parameter set by event name, and sends one
 * event. RegisterPurchase and RegisterPurchaseError build the purchase attributes and hand them to
 * FirebaseLogEvent; for coinBefore and dollarBefore to carry values, AddBeforeVariable must be
 * called with those keys first. Failures are caught and written to the Unity console instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Analytics;

public class FirebaseAnalyticsController : MonoBehaviour
{
    /// <summary>
    /// Holds values recorded before an action, keyed by name; SetPurchaseParameters reads
    /// coinBefore and dollarBefore from here. It lives on the singleton, so every static call
    /// shares one copy for as long as the persistent object exists.
    /// </summary>
    private Dictionary<string, string> beforeVars = new Dictionary<string, string>();
    static FirebaseAnalyticsController _instance;
    /// <summary>
    /// Resolves the singleton lazily: an existing component in the scene is reused, otherwise a new
    /// GameObject is created to carry one, so the static methods work even when no instance was
    /// placed in a scene.
    /// </summary>
    public static FirebaseAnalyticsController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<FirebaseAnalyticsController>();

                if (_instance == null)
                {
                    _instance = new GameObject("FirebaseAnalyticsController").AddComponent<FirebaseAnalyticsController>();
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // The first instance to wake becomes the singleton and survives scene loads; any later
        // copy destroys its whole GameObject, so beforeVars exists in one place only.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Inserts a value or overwrites one already stored, e.g. calling with ("coinBefore", "500")
    /// and then ("coinBefore", "450") leaves "450".
    /// </summary>
    public static void AddBeforeVariable(string key, string value)
    {
        // Null or empty keys and values are ignored, so a stored value can be replaced but never
        // cleared through this method.
        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
            return;

        if (instance.beforeVars.ContainsKey(key))
        {
            instance.beforeVars[key] = value;
        }
        else
        {
            instance.beforeVars.Add(key, value);
        }
    }

    /// <summary>
    /// Returns string.Empty for a key never recorded, so purchase events still get a value; a null
    /// key makes the dictionary lookup throw.
    /// </summary>
    public static string GetBeforeVariable(string key)
    {
        return instance.beforeVars.ContainsKey(key) ? instance.beforeVars[key] : string.Empty;
    }

    /// <summary>
    /// Each event's parameters are read from attributes by fixed keys per event name. Every key a
    /// case reads must be present, except isError for the spin-advert events; a missing key throws
    /// KeyNotFoundException, which the catch turns into a console error, and no event is sent.
    /// </summary>
    public static void FirebaseLogEvent(string eventName, Dictionary<string, string> attributes)
    {
        try
        {
            // Set User Properties
            attributes.Add("identityId", string.Empty);
            // The Add above gives every case an identityId to read and changes the caller's
            // dictionary in place; a dictionary that already holds identityId makes Add throw into
            // the catch. Only when a club is present are the user id and properties set and the
            // empty identityId replaced by the club's id; otherwise events go out with an empty
            // identityId.
            if (GameManager.exists && GameManager.instance.user != null && GameManager.instance.user.club != null)
            {
                FirebaseAnalytics.SetUserId(GameManager.instance.user.club.identityId);

                FirebaseAnalytics.SetUserProperty("identityId", GameManager.instance.user.club.identityId);
                // Concatenating the bool gives the string "True" or "False".
                FirebaseAnalytics.SetUserProperty("isUsingFacebook", "" + GameManager.instance.user.IsUsingFacebook);

                attributes["identityId"] = GameManager.instance.user.club.identityId;
            }

            // Log Event based on event name
            switch (eventName)
            {

                // Each case sets the current screen before logging, so the event is attached to
                // that screen; login uses Firebase's standard login event name and sign-up method
                // parameter.
                case "login":
                    FirebaseAnalytics.SetCurrentScreen("landingPage");
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin,
                        new Parameter(FirebaseAnalytics.ParameterSignUpMethod, attributes["sign_up_method"]),
                        new Parameter("facebookId", attributes["facebookId"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                case "loginError":
                    FirebaseAnalytics.SetCurrentScreen("landingPage");
                    FirebaseAnalytics.LogEvent("loginError",
                        new Parameter(FirebaseAnalytics.ParameterSignUpMethod, attributes["sign_up_method"]),
                        new Parameter("errorCode", attributes["errorCode"]),
                        new Parameter("facebookId", attributes["facebookId"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                case "finishTeamSetup":
                    FirebaseAnalytics.SetCurrentScreen("teamSelect");
                    FirebaseAnalytics.LogEvent("finishTeamSetup",
                        new Parameter("coinsBalance", attributes["coinsBalance"]),
                        new Parameter("dollarsBalance", attributes["dollarsBalance"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                case "TeamSelectError":
                    FirebaseAnalytics.SetCurrentScreen("teamSelect");
                    FirebaseAnalytics.LogEvent("TeamSelectError",
                        new Parameter("coinsBalance", attributes["coinsBalance"]),
                        new Parameter("dollarsBalance", attributes["dollarsBalance"]),
                        new Parameter("errorCode", attributes["errorCode"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                // Paired names share one parameter set and are logged under whichever name was
                // passed in.
                case "startChallenge":
                case "counterChallenge":
                    FirebaseAnalytics.SetCurrentScreen("challenges");
                    FirebaseAnalytics.LogEvent("" + eventName,
                        new Parameter("coinsBalance", attributes["coinsBalance"]),
                        new Parameter("dollarsBalance", attributes["dollarsBalance"]),
                        new Parameter("challengeId", attributes["challengeId"]),
                        new Parameter("challengesRemaining", attributes["challengesRemaining"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                case "startChallengeError":
                case "counterChallengeError":
                    FirebaseAnalytics.SetCurrentScreen("challenges");
                    FirebaseAnalytics.LogEvent("" + eventName,
                        new Parameter("coinsBalance", attributes["coinsBalance"]),
                        new Parameter("dollarsBalance", attributes["dollarsBalance"]),
                        new Parameter("challengesRemaining", attributes["challengesRemaining"]),
                        new Parameter("errorCode", attributes["errorCode"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                case "claimExtraAdvert":
                case "claimWinnings":
                    FirebaseAnalytics.SetCurrentScreen("challengeClaim");
                    FirebaseAnalytics.LogEvent(eventName,
                        new Parameter("challengeId", attributes["challengeId"]),
                        new Parameter("amountClaimed", attributes["amountClaimed"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                case "claimExtraAdvertError":
                case "claimWinningsError":
                    FirebaseAnalytics.SetCurrentScreen("challengeClaim");
                    FirebaseAnalytics.LogEvent(eventName,
                        new Parameter("challengeId", attributes["challengeId"]),
                        new Parameter("amountClaimed", attributes["amountClaimed"]),
                        new Parameter("errorCode", attributes["errorCode"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                case "getSpinAdvert":
                    // isError is optional here, unlike every other key: it defaults to the string
                    // "false" when the caller leaves it out.
                    string isErrorSpin = "false";
                    if (attributes.ContainsKey("isError"))
                        isErrorSpin = attributes["isError"];
                    FirebaseAnalytics.SetCurrentScreen("wheelMiniGame");
                    FirebaseAnalytics.LogEvent("getSpinAdvert",
                        new Parameter("freeSpinsBefore", attributes["freeSpinsBefore"]),
                        new Parameter("freeSpinsAfter", attributes["freeSpinsAfter"]),
                        new Parameter("isError", isErrorSpin),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                case "getSpinAdvertError":
                    // Same optional isError handling as getSpinAdvert, plus a required errorCode.
                    string isErrorSpinError = "false";
                    if (attributes.ContainsKey("isError"))
                        isErrorSpinError = attributes["isError"];
                    FirebaseAnalytics.SetCurrentScreen("wheelMiniGame");
                    FirebaseAnalytics.LogEvent("getSpinAdvertError",
                        new Parameter("freeSpinsBefore", attributes["freeSpinsBefore"]),
                        new Parameter("freeSpinsAfter", attributes["freeSpinsAfter"]),
                        new Parameter("isError", isErrorSpinError),
                        new Parameter("errorCode", attributes["errorCode"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                // Reads the keys built by SetPurchaseParameters; coupon, tax, shipping and store
                // are also in that dictionary but are not sent.
                case "buyIAP":
                    FirebaseAnalytics.SetCurrentScreen("shop");
                    FirebaseAnalytics.LogEvent("buyIAP",
                        new Parameter("productId", attributes["productId"]),
                        new Parameter("coinBefore", attributes["coinBefore"]),
                        new Parameter("coinAfter", attributes["coinAfter"]),
                        new Parameter("dollarBefore", attributes["dollarBefore"]),
                        new Parameter("dollarAfter", attributes["dollarAfter"]),
                        new Parameter("transaction_id", attributes["transaction_id"]),
                        new Parameter("quantity", attributes["quantity"]),
                        new Parameter("currency", attributes["currency"]),
                        new Parameter("value", attributes["value"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                // Needs errorCode on top of the buyIAP keys; RegisterPurchaseError supplies it.
                case "buyIAPError":
                    FirebaseAnalytics.SetCurrentScreen("shop");
                    FirebaseAnalytics.LogEvent("buyIAPError",
                        new Parameter("productId", attributes["productId"]),
                        new Parameter("coinBefore", attributes["coinBefore"]),
                        new Parameter("coinAfter", attributes["coinAfter"]),
                        new Parameter("dollarBefore", attributes["dollarBefore"]),
                        new Parameter("dollarAfter", attributes["dollarAfter"]),
                        new Parameter("transaction_id", attributes["transaction_id"]),
                        new Parameter("quantity", attributes["quantity"]),
                        new Parameter("currency", attributes["currency"]),
                        new Parameter("value", attributes["value"]),
                        new Parameter("errorCode", attributes["errorCode"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                case "wheelSpin":
                    FirebaseAnalytics.SetCurrentScreen("wheelMiniGame");
                    FirebaseAnalytics.LogEvent("wheelSpin",
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                case "wheelSpinError":
                    FirebaseAnalytics.SetCurrentScreen("wheelMiniGame");
                    FirebaseAnalytics.LogEvent("wheelSpinError",
                         new Parameter("errorCode", attributes["errorCode"]),
                          new Parameter("identityId", attributes["identityId"])
                         );
                    break;

                case "buyPlayer":
                case "sellPlayer":
                    FirebaseAnalytics.SetCurrentScreen("teamSelect");
                    FirebaseAnalytics.LogEvent(eventName,
                        new Parameter("isSetupFinished", attributes["isSetupFinished"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                case "buyPlayerError":
                case "sellPlayerError":
                    FirebaseAnalytics.SetCurrentScreen("teamSelect");
                    FirebaseAnalytics.LogEvent(eventName,
                        new Parameter("isSetupFinished", attributes["isSetupFinished"]),
                        new Parameter("errorCode", attributes["errorCode"]),
                        new Parameter("identityId", attributes["identityId"])
                        );
                    break;

                // These events need no key beyond identityId, which FirebaseLogEvent adds itself,
                // so callers can pass an empty dictionary.
                case "readingFixtures":
                case "readingNews":
                    FirebaseAnalytics.SetCurrentScreen("footballInfo");
                    FirebaseAnalytics.LogEvent(eventName,
                        new Parameter("identityId", attributes["identityId"]));
                    break;

                // Unknown names send no event, yet the user properties above are still set and the
                // success line below is still printed.
                default:
                    break;
            }

            Debug.Log("Firebase Analytics Event: " + eventName);
        }
        catch
        {
            Debug.LogError("Firebase Analytics Event: Failed to Send " + eventName);
        }
    }

    /// <summary>
    /// Logs a completed purchase as buyIAP. SetPurchaseParameters and FirebaseLogEvent catch their
    /// own failures, so the success line below prints even when the event was not sent.
    /// </summary>
    public static void RegisterPurchase(string productIdentifier, string price, string currency, string transactionId, string coinsAfter, string dollarsAfter)
    {
        try
        {
            Dictionary<string, string> firebaseEventData = SetPurchaseParameters(productIdentifier, price, currency, transactionId, coinsAfter, dollarsAfter);
            FirebaseLogEvent("buyIAP", firebaseEventData);
            Debug.Log("Firebase Event: buyIAP");
        }
        catch (Exception)
        {

            Debug.LogError("Firebase Analytics IAP: Failed to Send ");
        }

    }

    /// <summary>
    /// Logs a failed purchase as buyIAPError, with the same parameters as a success plus errorCode.
    /// </summary>
    public static void RegisterPurchaseError(string productIdentifier, string price, string currency, string transactionId, string coinsAfter, string dollarsAfter, string errorBody)
    {
        try
        {
            Dictionary<string, string> firebaseEventData = SetPurchaseParameters(productIdentifier, price, currency, transactionId, coinsAfter, dollarsAfter);
            // errorBody is read as ErrorResponse JSON; e.g. a body whose errorCode is 42 yields
            // "42". If parsing throws, the raw body is stored as the code instead, so the event
            // still has an errorCode.
            try
            {
                var ErrorResponse = JsonUtility.FromJson<ErrorResponse>(errorBody);
                firebaseEventData.Add("errorCode", "" + ErrorResponse.errorCode);
            }
            catch
            {
                firebaseEventData.Add("errorCode", errorBody);
            }

            FirebaseLogEvent("buyIAPError", firebaseEventData);
            Debug.Log("Firebase Event: buyIAPError");
        }
        catch (Exception)
        {
            Debug.LogError("Firebase Analytics IAP Error: Failed to Send ");
        }
    }

    /// <summary>
    /// Builds the attribute set for buyIAP and buyIAPError. The before balances come from
    /// beforeVars and are empty unless AddBeforeVariable stored them; the after balances come from
    /// the caller. If a step throws, the dictionary is returned as far as it was filled, and
    /// FirebaseLogEvent then fails on the first missing key.
    /// </summary>
    private static Dictionary<string, string> SetPurchaseParameters(string productIdentifier, string price, string currency, string transactionId, string coinsAfter, string dollarsAfter)
    {
        Dictionary<string, string> firebaseEventData = new Dictionary<string, string>();
        try
        {
            // A null transaction id is sent as an empty string.
            if (transactionId == null)
                transactionId = string.Empty;
            // Passes the same currency code to AppsFlyer before the dictionary is filled.
            AppsFlyer.setCurrencyCode(currency);
            firebaseEventData.Add("productId", productIdentifier);
            firebaseEventData.Add("coinBefore", GetBeforeVariable("coinBefore"));
            firebaseEventData.Add("coinAfter", coinsAfter);

            firebaseEventData.Add("dollarBefore", GetBeforeVariable("dollarBefore"));
            firebaseEventData.Add("dollarAfter", dollarsAfter);

            firebaseEventData.Add("transaction_id", transactionId);
            // Each call records exactly one item, stored as the string "1".
            firebaseEventData.Add("quantity", "" + 1);
            firebaseEventData.Add("currency", currency);
            firebaseEventData.Add("value", price);
            firebaseEventData.Add("coupon", string.Empty);
            firebaseEventData.Add("tax", string.Empty);
            firebaseEventData.Add("shipping", string.Empty);
            firebaseEventData.Add("store", "playStore");
        }
        catch (Exception)
        {
            Debug.LogError("Apps Flyer IAP:Failed Setting Parameters");
        }
        return firebaseEventData;
    }
}
