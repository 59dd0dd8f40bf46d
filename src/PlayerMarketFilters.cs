/*
 * Shows or hides the filters panel and keeps the search placeholder in step with the chosen
 * filters. It subscribes to all three filter components, which other listeners may also observe.
 * On any change it rebuilds the placeholder from the current position and league filters. The
 * placeholder does not use the price filter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using RenneVo.Tools;

/// <summary>
/// Player market filters.
/// </summary>
public class PlayerMarketFilters : MonoBehaviour {

    [SerializeField]
    private Image backImg;
    [SerializeField]
    private Image buttonBackImg;
    [SerializeField]
    private GameObject filtersGO;
    [SerializeField]
    private TMP_Text searchPlaceholder;

    public PositionFilters positionFilters;
    public LeagueFilters leagueFilters;
    public PriceFilters priceFilters;
    private bool isOn;

    /// <summary>
    /// The panel starts hidden. The placeholder is set once so it reads correctly before any filter
    /// changes.
    /// </summary>
    void Start () {
        Show(false);
        positionFilters.onFilterChange += PositionFilterChanged;
        leagueFilters.onFilterChange += LeagueFilterChanged;
        priceFilters.onFilterChange += PriceFilterChanged;
        SetPlaceholderText();
    }

    void PositionFilterChanged (TeamPosition? teamPosition) {
        SetPlaceholderText();
    }

    void LeagueFilterChanged (Leagues? league) {
        SetPlaceholderText();
    }

    void PriceFilterChanged (PMPriceFilter priceFilter) {
        SetPlaceholderText();
    }

    /// <summary>
    /// Mirrors the subscriptions in Start and skips them once GameManager no longer exists.
    /// </summary>
    void OnDestroy () {
        if (GameManager.exists) {
            positionFilters.onFilterChange -= PositionFilterChanged;
            leagueFilters.onFilterChange -= LeagueFilterChanged;
            priceFilters.onFilterChange -= PriceFilterChanged;
        }
    }

    void SetPlaceholderText () {
        // With no position filter the generic word for player is used. Otherwise the position's
        // description is used, in lower case.
        string pos = !positionFilters.GetCurrentFilter().HasValue ? LanguageManager.Get("player", ModifierType.LowerCase) : EnumsHelper.ToDescription(positionFilters.GetCurrentFilter(), ModifierType.LowerCase);
        // With no league filter the template takes only the position; otherwise a second template
        // adds the league's description.
        if(!leagueFilters.GetCurrentFilter().HasValue)
        searchPlaceholder.text = LanguageManager.Format("market_filter_1", pos);
        else
        searchPlaceholder.text = LanguageManager.Format("market_filter_2", pos, EnumsHelper.ToDescription(leagueFilters.GetCurrentFilter(), ModifierType.None));
    }

    public void Done() {
        Show(false);
    }

    public void ToggleFilters() {
        Show(!isOn);
    }

    /// <summary>
    /// isOn records the state so that ToggleFilters can flip it.
    /// </summary>
    void Show(bool show) {
        isOn = show;
        backImg.gameObject.SetActive(show);
        buttonBackImg.gameObject.SetActive(show);
        filtersGO.SetActive(show);
    }

}
