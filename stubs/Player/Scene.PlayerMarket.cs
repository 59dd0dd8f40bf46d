// Stand-in for the Unity player's PlayerMarket scene (see SceneList.cs).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneList
{
    static void PlayerMarket()
    {
        Common();
        var go = Obj("PlayerMarket");
        Upgrades(Add<Navigation_StartShow>(go), Perks.scoutingTeam);
        var market = Fill(Add<PlayerMarketController>(go));

        PlayerMarketFilters filters = market.filters;
        Set(filters.positionFilters, "filters", new Toggle[4]);
        Set(filters.leagueFilters, "filters", new Toggle[9]);
        Fill(filters.positionFilters);
        Fill(filters.leagueFilters);
        Under(GO(filters, "filtersGO"), filters, "positionFilters", "leagueFilters", "priceFilters");
        Toggles(filters.positionFilters);
        Toggles(filters.leagueFilters);

        PriceFilters price = filters.priceFilters;
        foreach (string side in new[] { "Min", "Max" })
        {
            var graphed = Get<GraphedSlider>(price, side.ToLower() + "Slider");
            var slider = graphed.GetComponent<Slider>();
            On(slider.onValueChanged, graphed, "set_value");
            On(slider.onValueChanged, price, "On" + side + "SliderNormalisedChange");
            On(graphed.onValueChanged, price, "On" + side + "SliderChange");
        }

        PlayerInfo(Get<PlayerInformation>(market, "playerInfo"));
    }

    /// <summary>A filter's toggles, in its enum's order, in a group that may be switched off.</summary>
    static void Toggles(Component filter)
    {
        var group = Make<ToggleGroup>("group", filter.gameObject);
        group.allowSwitchOff = true;
        foreach (Toggle toggle in Get<Toggle[]>(filter, "filters"))
        {
            toggle.transform.SetParent(group.transform, false);
            Group(toggle, group, filter, "FilterChanged");
        }
    }
}
