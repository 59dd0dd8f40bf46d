/*
 * Sends hand-built JSON bodies as PUT searches, one for a page of news items and one for matches
 * in a date window, and parses each response with JsonUtility into the caller's callback. Both
 * methods take the same path: a failed request or a parse exception shows a localized error with
 * the raw body, and the callback is then skipped. Results arrive asynchronously when HTTPCall
 * completes, so neither method returns anything.
 */
using System.Collections.Generic;
using RenneVo.Tools;
using UnityEngine;

public class FootballInfoHTTPCalls
{
    public static void GetNewsfeed(int offset, int limit,
        System.Action<RlNewsList> onSuccess)
    {
        // Doubled braces are literal braces in string.Format; with offset 20 and limit 10 the body
        // is {"paging":{"offset": 20,"limit": 10} }.
        string data = string.Format(
            "{{" +
            "\"paging\":{{" +
            "\"offset\": {0}," +
            "\"limit\": {1} }} " +
            "}}", offset, limit);

        HTTPCall.APIPut("rlnews/search", data,
            delegate (bool success, Dictionary<string, string> headers, string body)
            {
                if (success)
                {
                    // The try also wraps onSuccess, so an exception thrown by the caller's handler
                    // is reported as a newsfeed failure.
                    try
                    {
                        RlNewsList rlNewsList = JsonUtility.FromJson<RlNewsList>(body);
                        // A null onSuccess is allowed; the parsed list is then dropped.
                        if (onSuccess != null)
                            onSuccess.Invoke(rlNewsList);
                    }
                    catch (System.Exception e)
                    {
                        GameManager.ShowErrorException(LanguageManager.Get("fail_newsfeed"), e, body);
                    }
                }
                else
                {
                    GameManager.ShowError(LanguageManager.Get("fail_newsfeed"), body);
                }
            });
    }

    public static void GetFixtures(System.Action<RlMatchesList> onSuccess)
    {
        // The window is built from local midnight, so if today is the 10th it runs from the 9th
        // 00:00:00 to the 17th 00:00:00.
        System.DateTime dateFrom = System.DateTime.Today.AddDays(-1);
        System.DateTime dateTo = System.DateTime.Today.AddDays(7);
        string data = string.Format(
            "{{" +
            "\"filter\":{{ " +
            "\"startFrom\":\"{0:yyyy-MM-dd HH:mm:ss}\", " +
            "\"startTo\":\"{1:yyyy-MM-dd HH:mm:ss}\"" +
            "}}" +
            "}}", dateFrom, dateTo);

        HTTPCall.APIPut("rlmatches/search", data,
            delegate (bool success, Dictionary<string, string> headers, string body)
            {
                if (success)
                {
                    try
                    {
                        // The raw response is logged before parsing, so it appears even when
                        // parsing fails.
                        Debug.Log(body);
                        RlMatchesList rlMatchesList = JsonUtility.FromJson<RlMatchesList>(body);
                        if (onSuccess != null)
                            onSuccess.Invoke(rlMatchesList);
                    }
                    catch (System.Exception e)
                    {
                        GameManager.ShowErrorException(LanguageManager.Get("fail_fixtures"), e, body);
                    }
                }
                else
                {
                    GameManager.ShowError(LanguageManager.Get("fail_fixtures"), body);
                }
            });
    }
}
