using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;

public static class SolmebexUtilities
{
    // One "@", no whitespace, quotes or backslashes, and a dot in the domain.
    private static readonly Regex emailRegex = new Regex(@"^[^@\s""\\]+@[^@\s""\\]+\.[^@\s""\\.]+$");

    public static void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// separators groups the digits ("1,250,000"); abbreviate shortens thousands and millions to
    /// one truncated decimal ("1.2M", "950K").
    /// </summary>
    public static string MoneyToString(this int money, bool separators = true, bool abbreviate = false)
    {
        long size = System.Math.Abs((long)money);
        if (abbreviate && size >= 1000)
        {
            bool millions = size >= 1000000;
            // Truncated rather than rounded, so an amount never shows more than it is.
            decimal tenths = decimal.Truncate(money / (millions ? 100000m : 100m));
            return (tenths / 10m).ToString(separators ? "#,0.#" : "0.#", CultureInfo.InvariantCulture) + (millions ? "M" : "K");
        }

        return money.ToString(separators ? "#,0" : "0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The long form prefers the long nickname, then first and last name; the short form the short
    /// nickname, then the last name. Both fall back to name.
    /// </summary>
    public static string GetPlayerName(RlPlayer player, bool longName)
    {
        if (player == null)
        {
            return string.Empty;
        }

        if (longName)
        {
            if (!string.IsNullOrEmpty(player.longNickname))
                return player.longNickname;
            if (!string.IsNullOrEmpty(player.firstName) || !string.IsNullOrEmpty(player.lastName))
                return (player.firstName + " " + player.lastName).Trim();
        }
        else
        {
            if (!string.IsNullOrEmpty(player.shortNickname))
                return player.shortNickname;
            if (!string.IsNullOrEmpty(player.lastName))
                return player.lastName;
        }

        return player.name ?? string.Empty;
    }

    public static bool IsPointerOverUIObject(Vector2 position)
    {
        if (EventSystem.current == null)
        {
            return false;
        }

        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = position;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        return results.Count > 0;
    }

    public static bool IsValidEmail(string email)
    {
        return !string.IsNullOrEmpty(email) && emailRegex.IsMatch(email);
    }
}
