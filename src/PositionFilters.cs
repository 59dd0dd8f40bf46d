/*
 * Holds the position toggles and the selected TeamPosition. Each toggle's index is read as a
 * TeamPosition value, and FilterChanged works as in the league filter. ForceFilter lets the caller
 * fix the position in advance.
 */
using RenneVo.Tools;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Position filters.
/// </summary>

public class PositionFilters : MonoBehaviour
{
    [SerializeField]
    private Toggle[] filters;

    private TeamPosition? currentFilter;

    public Action<TeamPosition?> onFilterChange;

    /// <summary>
    /// For any position other than Bench the filter is fixed to that position and every toggle is
    /// locked. Bench leaves currentFilter unchanged and keeps the toggles usable. In both cases the
    /// toggle whose index equals the position is switched on and the others off.
    /// </summary>
    public void ForceFilter(TeamPosition position) {
        bool selectable = position == TeamPosition.Bench;
        if (!selectable)
            currentFilter = position;
        for (int i = 0; i < filters.Length; i++) {
            filters[i].isOn = i == (int)position;
            filters[i].interactable = selectable;
        }
    }

    /// <summary>
    /// The first toggle found on becomes the filter, and none on clears it. Listeners are called
    /// only on a real change.
    /// </summary>
    public void FilterChanged (bool v) {
        bool isOn = false;
        bool changed = false;
        for (int i = 0; i < filters.Length; i++) {
            if(filters[i].isOn) {
                isOn = true;
                if(currentFilter != (TeamPosition)i || currentFilter == null) {
                    changed = true;
                    currentFilter = (TeamPosition)i;
                }
                break;
            }
        }

        if(!isOn)
        if(currentFilter != null) {
            changed = true;
            currentFilter = null;
        }

        if(changed) {
            MasterSoundController.instance.PlayClick();
            if(onFilterChange != null)
            onFilterChange(currentFilter);
        }
    }

    public TeamPosition? GetCurrentFilter() {
        return currentFilter;
    }
}
