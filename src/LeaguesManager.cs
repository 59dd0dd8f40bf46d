/*
 * Fetches the league list from the "rlleagues" endpoint and keeps it in memory for active-status
 * lookups. Each parsed response is also cached to a file under the persistent data path, and a
 * failed request or unreadable body loads that cache instead. Enum values map to fixed id strings
 * through GetLeagueId, and the same ids pick a sprite from leagueImages, so the two switches must
 * list the ids in matching order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LeaguesManager : MonoBehaviour {

    /// <summary>
    /// Null until Initialise's callback fills it from a response or a readable cache; IsActive
    /// treats null as inactive.
    /// </summary>
    List<RlLeague> rlLeagues;

    [SerializeField]
    Sprite[] leagueImages;

    /// <summary>
    /// The request completes asynchronously. Only a parsed response replaces the cache file. On a
    /// failed request or unreadable body the previous cache is loaded, and rlLeagues keeps its old
    /// value if that load returns null.
    /// </summary>
    public void Initialise()
    {
        HTTPCall.APIGet("rlleagues", string.Empty, (bool success, Dictionary<string, string> headers, string body) => {

            if (success)
            {
                try
                {
                    RlLeaguesList list = JsonUtility.FromJson<RlLeaguesList>(body);
                    rlLeagues = list.rlLeagues;
                    // An exception from saving is also caught below, after rlLeagues was already
                    // set, and the cached copy is then loaded over it when readable.
                    SaveLeaguesLocal(list);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    Debug.LogError("Failed to parse Leagues\n" + body);
                    LoadLeaguesLocal();
                }
            }
            else
            {
                Debug.LogError("Failed to get Leagues");
                LoadLeaguesLocal();
            }
        });
    }

    public bool IsActive(Leagues league)
    {
        return IsActive(GetLeagueId(league));
    }

    public bool IsActive(string leagueId)
    {
        if (rlLeagues == null)
            return false;
        // Takes the first league whose id matches exactly; an unknown id gives false, the same as
        // having no data.
        RlLeague league = rlLeagues.Find(temp => temp.id == leagueId);
        if(league != null)
        {
            return league.isActive;
        }
        return false;
    }

    /// <summary>
    /// Enum values without a case return string.Empty.
    /// </summary>
    public static string GetLeagueId(Leagues league)
    {
        string leagueId = string.Empty;
        switch (league)
        {
            case Leagues.Bundesliga_Ger:
                leagueId = "6kbvfh7hw2koqkmhlfcf";
                break;
            case Leagues.LaLiga_Spn:
                leagueId = "9qu3zjsdfzqn2gzl0ad0";
                break;
            case Leagues.Ligue1_Frn:
                leagueId = "tye5i6ayvgrcjlcyqtx3";
                break;
            case Leagues.PremierLeague_Eng:
                leagueId = "l1dsv0du3yggycu6c7zc";
                break;
            case Leagues.SerieA_Itl:
                leagueId = "7ortsi6b182mywmd26ou";
                break;
            case Leagues.Eredivisie_Net:
                leagueId = "hp6oxl4w64310yryfb8a";
                break;
            case Leagues.Liga_Por:
                leagueId = "pqjhrepbf7teknl0afb8";
                break;
            case Leagues.EuropaLg:
                leagueId = "69s35i2u0ilczwk2p965";
                break;
            case Leagues.ChampionsLg:
                leagueId = "hx8ar0pifmvflnij7gnw";
                break;
        }
        return leagueId;
    }

    /// <summary>
    /// Any id not listed falls to index 9.
    /// </summary>
    public Sprite GetLeagueSprite(string leagueId)
    {
        switch (leagueId)
        {
            case "6kbvfh7hw2koqkmhlfcf": return leagueImages[0];
            case "9qu3zjsdfzqn2gzl0ad0": return leagueImages[1];
            case "tye5i6ayvgrcjlcyqtx3": return leagueImages[2];
            case "l1dsv0du3yggycu6c7zc": return leagueImages[3];
            case "7ortsi6b182mywmd26ou": return leagueImages[4];
            case "hp6oxl4w64310yryfb8a": return leagueImages[5];
            case "pqjhrepbf7teknl0afb8": return leagueImages[6];
            case "69s35i2u0ilczwk2p965": return leagueImages[7];
            case "hx8ar0pifmvflnij7gnw": return leagueImages[8];
            default: return leagueImages[9];
        }
    }

    private void LoadLeaguesLocal()
    {
        // Uses the same key, path and flag as SaveLeaguesLocal; the cache only reads back what was
        // written while the two calls stay identical.
        var ser = new Serializer<RlLeaguesList>("SERIALIZE_KEY_PLACEHOLDER");
        RlLeaguesList data = ser.LoadSerialized(Application.persistentDataPath + "/rl.pmb", true);
        // A null result leaves rlLeagues untouched, so with no cache IsActive keeps returning
        // false.
        if(data != null)
        {
            Debug.Log("Got Leagues Local");
            rlLeagues = data.rlLeagues;
        }
    }

    private void SaveLeaguesLocal(RlLeaguesList list)
    {
        if (list == null)
            return;
        var ser = new Serializer<RlLeaguesList>("SERIALIZE_KEY_PLACEHOLDER");
        ser.SaveSerialized(Application.persistentDataPath + "/rl.pmb", list, true);
    }
}
