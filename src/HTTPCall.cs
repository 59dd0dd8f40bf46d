/*
 * Sends JSON requests to a game backend over HTTPS as Unity coroutines and hands the outcome to a
 * callback. The static API* helpers prefix the path with Version or GenericVersion, attach the
 * X-Api-Key, Authorization and analytics headers, and pass a new HTTPCall to Send. Send picks the
 * GET or POST coroutine from the stored method and starts it on GameManager.instance. Dictionary
 * parameters become a query string for GET and a flat JSON object for POST. Each coroutine waits
 * up to timeout seconds and then calls back with success only on status 200 and, when a checksum
 * header is present, a matching MD5 of the body.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using RenneVo.Tools;

/// <summary>
/// Each instance holds one endpoint (host, path, method, content type) and is not changed by Send,
/// so it can be sent more than once; the static helpers create a fresh one per request.
/// </summary>
public class HTTPCall {
    private const string apiKey = "YOUR_API_KEY";
    public const string regularJsonContent = "application/json";
    public const string auth0ClientId = "YOUR_AUTH0_CLIENT_ID";
    public const string POST = "POST";
    public const string GET = "GET";
    /// <summary>
    /// Seconds; used both as the UnityWebRequest timeout and as the limit on the coroutine's own
    /// wait loop.
    /// </summary>
    public const int timeout = 10;
    /// <summary>
    /// Path prefix for APIGenericGet only; it is mutable, so a change affects every later call.
    /// </summary>
    public static string GenericVersion = "generic";
    /// <summary>
    /// Path prefix for every other API* helper; while it holds "v6", APIGet("shop/items", ...)
    /// targets /v6/shop/items.
    /// </summary>
    public static string Version = "v6";

    private string host;
    private string path;
    private string method;
    private string contentType;

    public HTTPCall(string host, string path, string method, string contentType) {
        this.host = host;
        this.path = path;
        this.method = method;
        this.contentType = contentType;
    }

    /// <summary>
    /// Same as the string APIGet but under GenericVersion, so a path of "x" goes to /generic/x.
    /// </summary>
    public static Coroutine APIGenericGet(string path, string parameters, Action<bool, Dictionary<string, string>, string> callback) {
        Debug.LogFormat("GET Path: {0}  Params: {1}", "/" + GenericVersion + "/" + path, parameters);

        HTTPCall c = new HTTPCall("api.game-backend.example", "/" + GenericVersion + "/" + path, GET, HTTPCall.regularJsonContent);
        Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
        additionalHeaders.Add("X-Api-Key", apiKey);
        // AuthManager.a0id is read at call time, so each request carries the value current when it
        // was built.
        additionalHeaders.Add("Authorization", AuthManager.a0id);
        // The analytics header is rebuilt on every call from the device identifier and model.
        additionalHeaders.Add("analytics", AnalyticsContent());

        return c.Send(parameters, additionalHeaders, callback);
    }

    /// <summary>
    /// parameters is an already built query string without the leading "?" and is sent unchanged;
    /// an empty or blank string sends no query.
    /// </summary>
    public static Coroutine APIGet(string path, string parameters, Action<bool, Dictionary<string, string>, string> callback) {
        Debug.LogFormat("GET Path: {0}  Params: {1}", "/" + Version + "/" + path, parameters);

        HTTPCall c = new HTTPCall("api.game-backend.example", "/" + Version + "/" + path, GET, HTTPCall.regularJsonContent);
        Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
        additionalHeaders.Add("X-Api-Key", apiKey);
        additionalHeaders.Add("Authorization", AuthManager.a0id);
        additionalHeaders.Add("analytics", AnalyticsContent());

        return c.Send(parameters, additionalHeaders, callback);
    }

    /// <summary>
    /// The dictionary is turned into a query by Send(Dictionary...); its summary says which values
    /// survive.
    /// </summary>
    public static Coroutine APIGet(string path, Dictionary<string, object> parameters, Action<bool, Dictionary<string, string>, string> callback) {
        Debug.LogFormat("GET Path: {0}  Params: {1}", "/" + Version + "/" + path, parameters);

        HTTPCall c = new HTTPCall("api.game-backend.example", "/" + Version + "/" + path, GET, HTTPCall.regularJsonContent);
        Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
        additionalHeaders.Add("X-Api-Key", apiKey);
        additionalHeaders.Add("Authorization", AuthManager.a0id);
        additionalHeaders.Add("analytics", AnalyticsContent());

        return c.Send(parameters, additionalHeaders, callback);
    }

    /// <summary>
    /// parameters is the raw JSON body, sent as UTF-8; an empty string sends no body.
    /// </summary>
    public static Coroutine APIPut(string path, string parameters, Action<bool, Dictionary<string, string>, string> callback) {
        Debug.LogFormat("PUT Path: {0}", "/" + Version + "/" + path);

        // Built with the POST method, so Send routes it to the body-carrying coroutine and the
        // request goes out as POST.
        HTTPCall c = new HTTPCall("api.game-backend.example", "/" + Version + "/" + path, POST, HTTPCall.regularJsonContent);
        Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
        additionalHeaders.Add("X-Api-Key", apiKey);
        additionalHeaders.Add("Authorization", AuthManager.a0id);
        additionalHeaders.Add("analytics", AnalyticsContent());

        return c.Send(parameters, additionalHeaders, callback);
    }

    /// <summary>
    /// The dictionary is serialized by DicToJson, which needs it non-null.
    /// </summary>
    public static Coroutine APIPut(string path, Dictionary<string, object> parameters, Action<bool, Dictionary<string, string>, string> callback) {
        Debug.LogFormat("PUT Path: {0}  Params: {1}", "/" + Version + "/" + path, parameters);

        HTTPCall c = new HTTPCall("api.game-backend.example", "/" + Version + "/" + path, POST, HTTPCall.regularJsonContent);
        Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
        additionalHeaders.Add("X-Api-Key", apiKey);
        additionalHeaders.Add("Authorization", AuthManager.a0id);
        additionalHeaders.Add("analytics", AnalyticsContent());

        return c.Send(parameters, additionalHeaders, callback);
    }

    public static Coroutine APIPost(string path, string parameters, Action<bool, Dictionary<string, string>, string> callback) {
        Debug.LogFormat("POST Path: {0}  Params: {1}", "/" + Version + "/" + path, parameters);

        HTTPCall c = new HTTPCall("api.game-backend.example", "/" + Version + "/" + path, POST, HTTPCall.regularJsonContent);
        Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
        additionalHeaders.Add("X-Api-Key", apiKey);
        additionalHeaders.Add("Authorization", AuthManager.a0id);
        additionalHeaders.Add("analytics", AnalyticsContent());

        return c.Send(parameters, additionalHeaders, callback);
    }

    /// <summary>
    /// Same dictionary rule as APIPut: DicToJson needs a non-null dictionary.
    /// </summary>
    public static Coroutine APIPost(string path, Dictionary<string, object> parameters, Action<bool, Dictionary<string, string>, string> callback) {
        Debug.LogFormat("POST Path: {0}  Params: {1}", "/" + Version + "/" + path, parameters);

        HTTPCall c = new HTTPCall("api.game-backend.example", "/" + Version + "/" + path, POST, HTTPCall.regularJsonContent);
        Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
        additionalHeaders.Add("X-Api-Key", apiKey);
        additionalHeaders.Add("Authorization", AuthManager.a0id);
        additionalHeaders.Add("analytics", AnalyticsContent());

        return c.Send(parameters, additionalHeaders, callback);
    }



    public static Coroutine APIDelete(string path, string parameters, Action<bool, Dictionary<string, string>, string> callback) {
        Debug.LogFormat("DELETE Path: {0}  Params: {1}", "/" + Version + "/" + path, parameters);

        // Built with the POST method as well, so this also goes out as a POST carrying the
        // parameters as its body.
        HTTPCall c = new HTTPCall("api.game-backend.example", "/" + Version + "/" + path, POST, HTTPCall.regularJsonContent);
        Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
        additionalHeaders.Add("X-Api-Key", apiKey);
        additionalHeaders.Add("Authorization", AuthManager.a0id);
        additionalHeaders.Add("analytics", AnalyticsContent());

        return c.Send(parameters, additionalHeaders, callback);
    }

    public static Coroutine APIDelete(string path, Dictionary<string, object> parameters, Action<bool, Dictionary<string, string>, string> callback) {
        Debug.LogFormat("DELETE Path: {0}  Params: {1}", "/" + Version + "/" + path, parameters);

        HTTPCall c = new HTTPCall("api.game-backend.example", "/" + Version + "/" + path, POST, HTTPCall.regularJsonContent);
        Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
        additionalHeaders.Add("X-Api-Key", apiKey);
        additionalHeaders.Add("Authorization", AuthManager.a0id);
        additionalHeaders.Add("analytics", AnalyticsContent());

        return c.Send(parameters, additionalHeaders, callback);
    }

    public static Coroutine RawGet(string path, Action<bool, Dictionary<string, string>, string> callback) {
        Debug.LogFormat("RAW GET Path: {0}", path);

        HTTPCall c = new HTTPCall(path, string.Empty, GET, HTTPCall.regularJsonContent);

        return c.Send(string.Empty, null, callback);
    }

    /// <summary>
    /// Only string and int values reach the query string; other types, nulls and empty strings are
    /// dropped. For example, {"q":"a b","n":3} gives "q=a%20b&amp;n=3". A null dictionary gives a
    /// null query, which UnauthenticatedGet sends without a "?".
    /// </summary>
    public Coroutine Send(Dictionary<string,object> parameters, Dictionary<string, string> additionalHeaders, Action<bool, Dictionary<string, string>, string> callback) {
        // A method other than GET or POST starts nothing and returns null, and the callback is
        // never called.
        switch (method) {
            case GET:
                string param = null;
                if (parameters != null) {
                    param = string.Empty;
                    foreach (string s in parameters.Keys) {
                        string value = string.Empty;
                        if (parameters[s] is string) {
                            value = (string)parameters[s];
                        }
                        if (parameters[s] is int) {
                            value = ((int)parameters[s]).ToString();
                        }

                        // Each pair gets a leading "&"; key and value are both encoded with
                        // slashes escaped.
                        if (value != string.Empty) { param += "&" + UriEncode(s, true) + "=" + UriEncode(value, true); }
                    }

                    // Drops the first "&"; when every value was dropped param stays "" and no "?"
                    // is sent.
                    if (param.Length > 0) { param = param.Remove(0, 1); }
                }


                return GameManager.instance.StartCoroutine(UnauthenticatedGet(param, additionalHeaders, callback));
            case POST:
                // DicToJson reads the dictionary's keys, so a POST needs non-null parameters.
                return GameManager.instance.StartCoroutine(UnauthenticatedPostPutDel(DicToJson(parameters), additionalHeaders, callback));
        }

        return null;
    }

    /// <summary>
    /// String parameters pass through unchanged: a query string for GET, a JSON body for POST.
    /// </summary>
    public Coroutine Send(string parameters, Dictionary<string, string> additionalHeaders, Action<bool, Dictionary<string, string>, string> callback) {
        switch (method) {
            case GET:
                return GameManager.instance.StartCoroutine(UnauthenticatedGet(parameters, additionalHeaders, callback));
            case POST:
                return GameManager.instance.StartCoroutine(UnauthenticatedPostPutDel(parameters, additionalHeaders, callback));
        }

        return null;
    }

    /// <summary>
    /// Sends the body with the instance's method and reports through the callback once the request
    /// finishes or the wait limit passes; ToBytes needs a non-null string.
    /// </summary>
    private IEnumerator UnauthenticatedPostPutDel(string parameters, Dictionary<string, string> additionalHeaders, Action<bool, Dictionary<string, string>, string> callback) {
        byte[] payloadRaw = ToBytes(parameters);
        UnityEngine.Networking.UnityWebRequest wr = new UnityEngine.Networking.UnityWebRequest("https://" + host + path, method);
        wr.timeout = timeout;
        // Unscaled time keeps the wait limit working while Time.timeScale is zero or slowed.
        float timeStart = Time.unscaledTime;
        // An empty payload leaves no upload handler, so the request carries no body.
        if (payloadRaw.Length > 0) {
            wr.uploadHandler = new UnityEngine.Networking.UploadHandlerRaw(payloadRaw);
        }
        wr.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
        // Content-Type is set before the additional headers are applied.
        wr.SetRequestHeader("Content-Type", contentType);
        if (additionalHeaders != null) {
            foreach (string s in additionalHeaders.Keys) {
                wr.SetRequestHeader(s, additionalHeaders[s]);
            }
        }
        UnityEngine.AsyncOperation req = wr.Send();
        // Yields one frame at a time until the operation is done or timeout seconds have passed;
        // with timeStart 3.0 the loop ends by about 13.0 at the latest.
        while (!req.isDone && Time.unscaledTime -timeout < timeStart) {
            yield return null;
        }

        // Only logs; the callback below still runs with whatever status the request reached.
        if (Time.unscaledTime -timeout > timeStart && wr.responseCode != 200) {
            Debug.LogError("Call Timed Out\n" + host + path);
        }


        Dictionary<string, string> respHeaders = new Dictionary<string, string>();
        bool successState = false;
        // On any status but 200, the headers dictionary holds a single entry keyed by the code,
        // such as {"404": error text}, and success is false. On 200 it is replaced by the real
        // response headers.
        if (wr.responseCode != 200) { respHeaders.Add(wr.responseCode.ToString(), wr.error); } else { successState = true; respHeaders = wr.GetResponseHeaders(); }

        // The && short-circuits, so CheckSum runs only on status 200; the body is passed in both
        // cases, so callers can parse error responses.
        callback(successState && CheckSum(respHeaders, wr.downloadHandler.text), respHeaders, wr.downloadHandler.text);
    }

    /// <summary>
    /// Same flow as UnauthenticatedPostPutDel but with no body; the query is appended to the URL
    /// instead.
    /// </summary>
    private IEnumerator UnauthenticatedGet(string parameters, Dictionary<string, string> additionalHeaders, Action<bool, Dictionary<string, string>, string> callback) {
        float timeStart = Time.unscaledTime;
        string paramString = string.Empty;
        // A null or blank query adds nothing, so "a=1" gives path?a=1 and "  " gives just the
        // path.
        if (parameters != null && parameters.Trim() != string.Empty) {
            paramString = "?" + parameters;
        }
        UnityEngine.Networking.UnityWebRequest wr = new UnityEngine.Networking.UnityWebRequest("https://" + host + path + paramString, method);
        wr.timeout = timeout;
        wr.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
        wr.SetRequestHeader("Content-Type", contentType);
        if (additionalHeaders != null) {
            foreach (string s in additionalHeaders.Keys) {
                wr.SetRequestHeader(s, additionalHeaders[s]);
            }
        }
        UnityEngine.AsyncOperation req = wr.Send();
        while (!req.isDone && Time.unscaledTime -timeout < timeStart) {
            yield return null;
        }

        if (Time.unscaledTime -timeout > timeStart && wr.responseCode != 200) {
            Debug.LogError("Call Timed Out\n" + host + path + paramString);
        }

        Dictionary<string, string> respHeaders = new Dictionary<string, string>();
        bool successState = false;
        if (wr.responseCode != 200) { respHeaders.Add(wr.responseCode.ToString(), wr.error); } else { successState = true; respHeaders = wr.GetResponseHeaders(); }

        callback(successState && CheckSum(respHeaders, wr.downloadHandler.text), respHeaders, wr.downloadHandler.text);
    }

    /// <summary>
    /// Percent-encodes the UTF-8 bytes of everything except ASCII letters, digits and "_-~.", using
    /// upper-case hex digits. For example, "a b/c" gives "a%20b%2Fc" with encodeSlash and "a%20b/c"
    /// without it, and "é" gives "%C3%A9".
    /// </summary>
    public static string UriEncode(string strInput, bool encodeSlash) {
        char[] charArray = strInput.ToCharArray();
        StringBuilder strBuilder = new StringBuilder();
        for (int i = 0; i < charArray.Length; i++) {
            char ch = charArray[i];
            if (((((ch >= 'A') && (ch <= 'Z')) || ((ch >= 'a') && (ch <= 'z'))) || ((ch >= '0') && (ch <= '9'))) || ((((ch == '_') || (ch == '-')) || (ch == '~')) || (ch == '.'))) {
                strBuilder.Append(ch);
            } else {
                if (ch == '/') {
                    strBuilder.Append((encodeSlash) ? "%2F" : ch.ToString());
                } else {
                    // Other characters go as the bytes of their UTF-8 form; a surrogate pair is one character.
                    int length = char.IsSurrogatePair(strInput, i) ? 2 : 1;
                    foreach (byte b in Encoding.UTF8.GetBytes(strInput.Substring(i, length))) {
                        strBuilder.Append("%" + b.ToString("x2").ToUpper());
                    }
                    // Steps over the low surrogate already encoded, so the loop's i++ lands on the
                    // next character.
                    i += length - 1;
                }
            }
        }
        return strBuilder.ToString();
    }

    /// <summary>
    /// Returns the UTF-8 bytes of the string; a null string throws.
    /// </summary>
    static byte[] ToBytes(string str) {
        return Encoding.UTF8.GetBytes(str.ToCharArray());
    }

    /// <summary>
    /// Builds a flat JSON object. Null values become "", strings are escaped and quoted, bools are
    /// written true or false, and anything else is written unquoted in the invariant culture (1.5,
    /// never 1,5). For example, {"id":"x","n":5} gives {"id":"x","n":5}, and an empty dictionary
    /// gives {}.
    /// </summary>
    public static string DicToJson(Dictionary<string,object> d) {
        string r = "{";
        foreach (string s in d.Keys) {
            if(d[s] == null) {
                r += string.Format("\"{0}\":\"\",", JsonEscape(s));
            } else {
                if (d[s].GetType() == typeof(string)) {
                    r += string.Format("\"{0}\":\"{1}\",", JsonEscape(s), JsonEscape((string)d[s]));
                } else { r += string.Format(System.Globalization.CultureInfo.InvariantCulture, "\"{0}\":{1},", JsonEscape(s), d[s] is bool ? d[s].ToString().ToLower() : d[s]); }
            }
        }
        // Drops the trailing comma: {"a":1} is first built as {"a":1, and becomes {"a":1}. With no
        // keys the trimming is skipped and the result is {}.
        r = (d.Count > 0 ? r.Substring(0, r.Length - 1) : r) + "}";
        return r;
    }

    public static string JsonEscape(string s) {
        if (s == null) return null;
        StringBuilder sb = new StringBuilder(s.Length);
        foreach (char ch in s) {
            if (ch == '"') { sb.Append("\\\""); }
            else if (ch == '\\') { sb.Append("\\\\"); }
            else if (ch < 0x20) { sb.Append("\\u").Append(((int)ch).ToString("x4")); }
            else { sb.Append(ch); }
        }
        return sb.ToString();
    }

    private static string AnalyticsContent() {
        // Builds {"guid":"...","model":"..."} from SystemInfo, with the values inserted as they
        // are.
        return string.Format("{{\"guid\":\"{0}\",\"model\":\"{1}\"}}", SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceModel);
    }



    /// <summary>
    /// Returns true when none of the tried header names is present; otherwise it compares the first
    /// one found with the MD5 of the body.
    /// </summary>
    private static bool CheckSum(Dictionary<string, string> respHeaders, string result) {
        string theirSum = "default";
        // Each name is tried in several casings in turn, and the first match sets theirSum.
        if (!respHeaders.TryGetValue("x-amzn-remapped-content-md5", out theirSum) && !respHeaders.TryGetValue("Content-MD5", out theirSum) && !respHeaders.TryGetValue("x-amzn-remapped-content-md5".ToUpper(), out theirSum) && !respHeaders.TryGetValue("Content-MD5".ToUpper(), out theirSum) && !respHeaders.TryGetValue("Content-MD5".ToLower(), out theirSum)) {
            return true;
        }
        string mySum = Md5Sum(result);

        // Exact, case-sensitive comparison, so the header must carry the same 32 lowercase hex
        // digits that Md5Sum produces.
        bool sumsMatch = theirSum == mySum;

        Debug.LogFormat("CheckSum Parsed[{1}]:\nSent: {0}\nCalc: {2}", theirSum, sumsMatch, mySum);

        return sumsMatch;
    }
    /// <summary>
    /// Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, giving 32
    /// characters; the empty string gives d41d8cd98f00b204e9800998ecf8427e.
    /// </summary>
    private static string Md5Sum(string strToEncrypt) {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++) {
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
}
