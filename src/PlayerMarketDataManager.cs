/*
 * Builds player-market search requests and keeps the resulting RlPlayer list for the DataManager
 * base class. Each public UpdatePlayersList overload changes one or two of the five search
 * settings (term, sorting, league, position, price), reuses the stored values for the rest, stores
 * all five, and requests the first page of 25 at offset 0, replacing the list. GetNextPage repeats
 * the stored search with the current list count as offset and appends. Both send a hand-built JSON
 * body by PUT to "rlplayers/search" and report each new batch through ListUpdated.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using RenneVo.Tools;

[RequireComponent(typeof(PlayerMarketController))]
public class PlayerMarketDataManager : DataManager<RlPlayer> {

    /// <summary>
    /// Page size. For example, after two pages list.Count is 50, so the next request uses offset
    /// 50.
    /// </summary>
    const int Limit = 25;

    string searchTerm;
    /// <summary>
    /// GetNextPage needs an earlier UpdatePlayersList call that set sorting, because
    /// GeneratePutRequest reads sorting.sortBy and sorting.ascending.
    /// </summary>
    PMSorting sorting;
    Leagues? leagueFilter;
    TeamPosition? positionFilter;
    PMPriceFilter priceFilter;

    public void UpdatePlayersList(PMSorting sorting) {
        UpdatePlayersList(searchTerm, sorting, leagueFilter, positionFilter, priceFilter);
    }

    public void UpdatePlayersList(PMSorting sorting, TeamPosition? positionFilter) {
        UpdatePlayersList(searchTerm, sorting, leagueFilter, positionFilter, priceFilter);
    }

    public void UpdatePlayersList(string searchTerm) {
        UpdatePlayersList(searchTerm, sorting, leagueFilter, positionFilter, priceFilter);
    }

    public void UpdatePlayersList(string searchTerm, Leagues? leagueFilter) {
        UpdatePlayersList(searchTerm, sorting, leagueFilter, positionFilter, priceFilter);
    }

    public void UpdatePlayersList(string searchTerm, TeamPosition? positionFilter) {
        UpdatePlayersList(searchTerm, sorting, leagueFilter, positionFilter, priceFilter);
    }

    public void UpdatePlayerList(string searchTerm, PMPriceFilter priceFilter) {
        UpdatePlayersList(searchTerm, sorting, leagueFilter, positionFilter, priceFilter);
    }

    /// <summary>
    /// The parameters shadow the fields. They are stored first so that GetNextPage can repeat
    /// exactly this search.
    /// </summary>
    void UpdatePlayersList(string searchTerm, PMSorting sorting, Leagues? leagueFilter, TeamPosition? positionFilter, PMPriceFilter priceFilter) {
        // store the params
        this.searchTerm = searchTerm;
        this.leagueFilter = leagueFilter;
        this.positionFilter = positionFilter;
        this.priceFilter = priceFilter;
        this.sorting = sorting;

        var putParams = GeneratePutRequest(searchTerm, sorting, leagueFilter, positionFilter, priceFilter, Limit, 0);
        GetPlayers(putParams, true);
    }

    public override void GetNextPage() {
        var putParams = GeneratePutRequest(searchTerm, sorting, leagueFilter, positionFilter, priceFilter, Limit, list.Count);
        GetPlayers(putParams, false);
    }

    /// <summary>
    /// On failure the list stays unchanged and an error shows the response body. On success, a
    /// parse failure gives an empty batch, which with clearCurrent empties the list.
    /// </summary>
    void GetPlayers(string putParams, bool clearCurrent) {
        HTTPCall.APIPut("rlplayers/search", putParams, (success, headers, body) => {
            if(success) {
                if(clearCurrent) {
                    // Clear the current players because we are creating a new list
                    list.Clear();
                }

                Debug.Log(body);

                var newPlayers = new List<RlPlayer>();
                try {
                    newPlayers = JsonUtility.FromJson<RlPlayersList>(body).rlPlayers;
                }
                catch(Exception e) {
                    Debug.LogError(e);
                    Debug.LogError("Was unable to parse result:\n" + body);
                }

                if(clearCurrent) {
                    list.Clear();
                    // For a new search the list field points to the parsed list object itself
                    // rather than a copy of it.
                    list = newPlayers;
                }
                else {
                    list.AddRange(newPlayers);
                }

                // Listeners receive only the new batch and whether it replaced the list, so they
                // can either rebuild or append rows.
                ListUpdated(newPlayers, clearCurrent);
            }
            else {
                GameManager.ShowError(LanguageManager.Get("fail_search"), body);
            }
        });
    }

    /// <summary>
    /// Example: no search term, no league, Goalkeeper, null price filter, limit 25, offset 0,
    /// sorting by player name ascending gives {"filter":{"rlLeagueId":"", "rlPosition":"G"
    /// },"paging":{"limit":25,"offset":0},"sort": {"fieldName": "name","sortDirection":
    /// "Ascending"}}.
    /// </summary>
    string GeneratePutRequest(string searchTerm, PMSorting sorting, Leagues? leagueFilter, TeamPosition? positionFilter, PMPriceFilter priceFilter, int limit, int offset) {
        // search
        var jsonSearch = string.Empty;
        // A null or empty term leaves out the search object entirely. Otherwise the term is passed
        // through HTTPCall.JsonEscape, and the trailing comma joins it to the filter.
        if(!string.IsNullOrEmpty(searchTerm)) {
            jsonSearch = "\"search\":{\"query\":\"" + HTTPCall.JsonEscape(searchTerm) + "\"},";
        }

        // filter
        var jsonFilter = "\"filter\":{" +
            GetLeagueId(leagueFilter) + ", " +
            GetPosition(positionFilter) +
            string.Empty +
            GetPriceFilter(priceFilter) +
        " },";

        // paging
        var jsonPaging = "\"paging\":{\"limit\":" + limit + ",\"offset\":" + offset + "},";

        // sort
        var jsonSorting = "\"sort\": {\"fieldName\": \"" + GetSortingFieldName(sorting) + "\",\"sortDirection\": \"" + (sorting.ascending ? "Ascending" : "Descending") + "\"}";

        // return the build request
        return "{" + jsonSearch + jsonFilter + jsonPaging + jsonSorting + "}";
    }

    string GetLeagueId(Leagues? league) {
        // A null league still sends the key, with an empty string as its value.
        var leagueId = league == null ? string.Empty : LeaguesManager.GetLeagueId(league.Value);
        return "\"rlLeagueId\":\"" + leagueId + "\"";
    }

    string GetPosition(TeamPosition? positionFilter) {
        string position = string.Empty;

        // With no filter, or a position not listed below, rlPosition is sent as an empty string.
        if(positionFilter != null && positionFilter.HasValue) {
            switch(positionFilter.Value) {
                case TeamPosition.Goalkeeper:
                    position = "G";
                    break;
                case TeamPosition.Defence:
                    position = "D";
                    break;
                case TeamPosition.Midfield:
                    position = "M";
                    break;
                case TeamPosition.Forward:
                    position = "F";
                    break;
            }
        }

        return "\"rlPosition\":\"" + position + "\"";
    }

    /// <summary>
    /// The result starts with its own comma, so it can follow rlPosition directly; a null filter
    /// adds nothing.
    /// </summary>
    string GetPriceFilter(PMPriceFilter priceFilter) {
        if(priceFilter == null) {
            return string.Empty;
        }

        var query = ",\"price\":{\"lessThan\":" + priceFilter.max + ",\"moreThan\":" + priceFilter.min;
        
        // withCoin 1 sends needsCoins true, any other positive value sends false, and zero or less
        // leaves the key out. For example, min 0, max 1000, withCoin 2 gives
        // ,"price":{"lessThan":1000,"moreThan":0,"needsCoins":false}. ToLower turns the C# "False"
        // into JSON false.
        if(priceFilter.withCoin > 0) {
            query += ",\"needsCoins\":" + (priceFilter.withCoin == 1).ToString().ToLower() + "}";;
        }
        else {
            query += "}";
        }

        return query;
    }

    string GetSortingFieldName(PMSorting sorting) {
        switch(sorting.sortBy) {
            case MarketSorting.ClubName:
                return "rlTeamName";
            case MarketSorting.PlayerName:
                return "name";
            case MarketSorting.Price:
                return "price";
        }

        // Any sortBy value not listed sends an empty fieldName.
        return string.Empty;
    }
}
