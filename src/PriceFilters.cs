/*
 * Holds a price range and coin choice (PMPriceFilter) and the two sliders that edit it. The
 * sliders work in units of step. For example, max 300000000 with step 10000 gives a range up to
 * 30000, and the displayed and stored prices are the rounded unit times step. The min and max
 * sliders push each other so min never passes max. The filter is reported on handle release or
 * coin change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System;
using RenneVo.Tools;

public class PMPriceFilter {

    public int min;
    public int max;
    public int withCoin;

    /// <summary>
    /// The default range is 0 to int.MaxValue with coin option 0.
    /// </summary>
    public PMPriceFilter() {
        min = 0;
        max = int.MaxValue;
        withCoin = 0;
    }
    /// <summary>
    /// Bounds given in reverse are swapped, so (500, 100) becomes min 100, max 500.
    /// </summary>
    public PMPriceFilter (int min, int max, int withCoin) {
        this.min = Mathf.Min(min, max);
        this.max = Mathf.Max(min, max);
        this.withCoin = withCoin;
    }
}


public class PriceFilters : MonoBehaviour {

    public Action<PMPriceFilter> onFilterChange;
    [SerializeField]
    private GraphedSlider minSlider;
    [SerializeField]
    private GraphedSlider maxSlider;
    [SerializeField]
    private int max = 300000000;
    [SerializeField]
    private int min;
    [SerializeField]
    private int step = 10000;
    [SerializeField]
    private Text minTxt;
    [SerializeField]
    private Text maxTxt;
    [SerializeField]
    private Toggle[] coinToggles;

    /// <summary>
    /// The same instance is changed in place and passed to every onFilterChange call.
    /// </summary>
    PMPriceFilter currentFilter;

    void Start() {
        currentFilter = new PMPriceFilter(min, max, 0);
        // min / step is integer division, while the max uses float division so a max that is not a
        // multiple of step keeps its fraction.
        minSlider.Initialise(min / step, max * 1f / step, min);
        maxSlider.Initialise(min / step, max * 1f / step, max);
    }

    public void OnMinSliderChange(float val) {
        minTxt.text = string.Format("{0:n0}", RoundSteppedValue(val));
    }

    /// <summary>
    /// Raising the min slider past the max drags the max slider up to the same position.
    /// </summary>
    public void OnMinSliderNormalisedChange(float val) {
        if(maxSlider.normalisedSliderValue < val)
            maxSlider.normalisedSliderValue = val;
    }

    public void OnMaxSliderChange(float val) {
        maxTxt.text = string.Format("{0:n0}", RoundSteppedValue(val));
    }

    public void OnMaxSliderNormalisedChange(float val) {
        if(minSlider.normalisedSliderValue > val)
            minSlider.normalisedSliderValue = val;
    }

    public void OnHandleReleased () {
        MasterSoundController.instance.PlayClick();
        // A new filter is sent only when either bound differs from the stored one.
        if(currentFilter.min != (int)minSlider.value * step || currentFilter.max != (int)maxSlider.value * step) {
            currentFilter.min = (int)RoundSteppedValue(minSlider.value);
            currentFilter.max = (int)RoundSteppedValue(maxSlider.value);
            if (onFilterChange != null)
                onFilterChange(currentFilter);
        }
    }

    /// <summary>
    /// Only a toggle switching on is handled, so the event from a toggle switching off is ignored.
    /// The index of the first toggle that is on becomes withCoin, or 0 if none is on.
    /// </summary>
    public void OnCoinToggleChanged(bool isOn) {
        if (!isOn)
            return;
        MasterSoundController.instance.PlayClick();
        int id = 0;
        for (int i = 0; i < coinToggles.Length; i++) {
            if(coinToggles[i].isOn) {
                id = i;
                break;
            }
        }
        if(currentFilter.withCoin == id)
            return;
        currentFilter.withCoin = id;
        if(onFilterChange != null)
        onFilterChange(currentFilter);
    }

    public void Show (bool show) {
        gameObject.SetActive(show);
    }

    /// <summary>
    /// Rounds to the nearest whole unit and then scales it. For example, 12.6 gives 13 × 10000 =
    /// 130000.
    /// </summary>
    private float RoundSteppedValue (float val) {
        return Mathf.Round(val) * step;
    }
}
