/*
 * PMSorting holds a sort column and direction. PlayerMarketSorting owns one instance and uses the
 * z rotation of three arrow RectTransforms as each column's remembered direction: 270 degrees
 * means ascending and 90 means descending. Picking another column takes on that column's arrow
 * direction, while picking the current column again flips its arrow. Each change invokes
 * OnSortingChange with the same shared PMSorting object, so anyone holding it sees later changes.
 * Initialise must run first to create that object and point all arrows to ascending.
 */
using UnityEngine;
using System;

public class PMSorting {
    /// <summary>
    /// Defaults: sort by player name, ascending.
    /// </summary>
    public MarketSorting sortBy = MarketSorting.PlayerName;
    public bool ascending = true;
}

public class PlayerMarketSorting : MonoBehaviour {
    public RectTransform clubOrder, playerNameOrder, rangeOrder;

    PMSorting currentSorting;

    public Action<PMSorting> OnSortingChange;

    public void Initialise() {
        currentSorting = new PMSorting();
        clubOrder.localEulerAngles = new Vector3(0, 0, currentSorting.ascending ? 270 : 90);
        playerNameOrder.localEulerAngles = new Vector3(0, 0, currentSorting.ascending ? 270 : 90);
        rangeOrder.localEulerAngles = new Vector3(0, 0, currentSorting.ascending ? 270 : 90);
    }

    public void SortByClub() {
        if (currentSorting.sortBy != MarketSorting.ClubName) {
            currentSorting.sortBy = MarketSorting.ClubName;
            // localEulerAngles is rebuilt from a quaternion, so 270 may not come back exactly;
            // Approximately absorbs that. For example, an arrow left at 90 restores a descending
            // sort without rotating the arrow.
            currentSorting.ascending = Mathf.Approximately(clubOrder.localEulerAngles.z, 270f);
            OnSortingChange.Invoke(currentSorting);
            return;
        }
        // Clicking the column that is already active flips its direction instead.
        ToggleOrderClub();
    }

    public void SortByPlayerName() {
        if (currentSorting.sortBy != MarketSorting.PlayerName) {
            currentSorting.sortBy = MarketSorting.PlayerName;
            currentSorting.ascending = Mathf.Approximately(playerNameOrder.localEulerAngles.z, 270f);
            OnSortingChange.Invoke(currentSorting);
            return;
        }
        ToggleOrderPlayerName();
    }

    public void SortByRange() {
        if (currentSorting.sortBy != MarketSorting.Price) {
            currentSorting.sortBy = MarketSorting.Price;
            currentSorting.ascending = Mathf.Approximately(rangeOrder.localEulerAngles.z, 270f);
            OnSortingChange.Invoke(currentSorting);
            return;
        }
        ToggleOrderRange();
    }

    public void ToggleOrderClub() {
        currentSorting.sortBy = MarketSorting.ClubName;
        // Reads the arrow and inverts it. For example, an arrow at 270 (ascending) gives ascending
        // false, and the arrow is then set to 90. OnSortingChange must be assigned, since it is
        // invoked without a null check.
        currentSorting.ascending = !Mathf.Approximately(clubOrder.localEulerAngles.z, 270f);
        clubOrder.localEulerAngles = new Vector3(0, 0, currentSorting.ascending ? 270 : 90);
        OnSortingChange.Invoke(currentSorting);
    }

    public void ToggleOrderPlayerName() {
        currentSorting.sortBy = MarketSorting.PlayerName;
        currentSorting.ascending = !Mathf.Approximately(playerNameOrder.localEulerAngles.z, 270f);
        playerNameOrder.localEulerAngles = new Vector3(0, 0, currentSorting.ascending ? 270 : 90);
        OnSortingChange.Invoke(currentSorting);
    }

    public void ToggleOrderRange() {
        currentSorting.sortBy = MarketSorting.Price;
        currentSorting.ascending = !Mathf.Approximately(rangeOrder.localEulerAngles.z, 270f);
        rangeOrder.localEulerAngles = new Vector3(0, 0, currentSorting.ascending ? 270 : 90);
        OnSortingChange.Invoke(currentSorting);
    }

    /// <summary>
    /// Returns the shared instance, not a copy.
    /// </summary>
    public PMSorting GetCurrentSorting() {
        return currentSorting;
    }
}
