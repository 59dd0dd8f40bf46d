/*
 * Requests one page of a leaderboard and hands the parsed PLeaderboard to the caller, or reports
 * failure through onFail or an error dialog. The query string in the path selects the type and
 * Facebook scope, and the JSON body carries paging and the Facebook credentials.
 */
using System;
using System.Text;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.Networking;

public class LeaderboardHTTPCalls {

    public static void GetLeaderboard(LeaderboardType type, LeaderboardScope scope, LeaderboardFacebookGlobal fbGlobal, string fbToken, string fbId, int offset, int limit, Action<PLeaderboard> onSuccess, Action onFail = null) {
        bool global = fbGlobal == LeaderboardFacebookGlobal.Facebook;
        // A null fbToken or fbId escapes to null, which string.Format writes as empty, giving
        // "facebookToken":"".
        string param = string.Format("{{\"paging\":{{\"offset\": {0},\"limit\": {1} }}, \"facebookToken\":\"{2}\", \"facebookId\":\"{3}\" }}", offset, limit, JsonEscape(fbToken), JsonEscape(fbId));
        // isFacebook is "true" only when fbGlobal is Facebook; bool.ToString gives "True", hence
        // ToLower.
        HTTPCall.APIPut(scope.ToDescription() + "/current/pleaderboards/search?type=" + type.ToDescription() + "&isFacebook="+global.ToString().ToLower() , param,
            (bool success, System.Collections.Generic.Dictionary<string, string> headers, string body) => {
                if (success) {
                    // Exceptions thrown by onSuccess also land in this catch.
                    try {
                        PLeaderboard response = JsonUtility.FromJson<PLeaderboard>(body);
                        Debug.Log(body);
                        if (onSuccess!=null)onSuccess(response);
                    } catch (Exception e) {
                        if (onFail != null) onFail();
                        else GameManager.ShowErrorException(LanguageManager.Get("fail_leaderboard"), e, body);
                    }
                } else {
                    // Request failures and parse errors both go to the caller's onFail, or end in
                    // an error dialog when it gave none.
                    if (onFail != null) onFail();
                    else GameManager.ShowError(LanguageManager.Get("fail_leaderboard"), body);
                }
            });
    }

    /// <summary>
    /// Same escaping as HTTPCall.JsonEscape.
    /// </summary>
    private static string JsonEscape(string s) {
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



}
