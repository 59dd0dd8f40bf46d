/*
 * Tracks which league toggle is selected and reports changes. The index of each toggle in filters
 * is read as a Leagues value. The first toggle found on sets the filter, and no toggle on clears
 * it to null. A click sound plays and onFilterChange is invoked only when the filter actually
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using RenneVo.Tools;

/// <summary>
/// Leauge filters.
/// </summary>

public class LeagueFilters : MonoBehaviour {

    [SerializeField]
    private Toggle[] filters;

    private Leagues? currentFilter;

    public Action<Leagues?> onFilterChange;


    /// <summary>
    /// The bool argument is ignored. The method rescans every toggle so it works however many
    /// toggles changed.
    /// </summary>
    public void FilterChanged (bool v) {
        bool isOn = false;
        bool changed = false;
        for (int i = 0; i < filters.Length; i++) {
            if(filters[i].isOn) {
                isOn = true;
                if(currentFilter != (Leagues)i || currentFilter == null) {
                    changed = true;
                    currentFilter = (Leagues)i;
                }
                break;
            }
        }
            
        // Clears only when no toggle is on, so switching between toggles never passes through
        // null.
        if(!isOn)
        if(currentFilter != null) {
            changed = true;
            currentFilter = null;
        }

        if(changed) {
            MasterSoundController.instance.PlayClick();
            onFilterChange(currentFilter);
        }
    }

    /// <summary>
    /// Toggles for leagues that GameManager.leaguesManager reports as inactive are hidden. Indices
    /// still line up with Leagues values.
    /// </summary>
    public void Initialise() {
        for (int i = 0; i < filters.Length; i++) {
            filters[i].gameObject.SetActive(GameManager.leaguesManager.IsActive((Leagues)i));
        }
    }

    public Leagues? GetCurrentFilter() {
        return currentFilter;
    }
}
