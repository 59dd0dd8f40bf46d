/*
 * Runs the player market screen. Initialise forces the position filter, prepares the other filters
 * and requests the first player list, sometimes after an interstitial ad. Start wires list clicks,
 * sorting, filter, search and player-info callbacks. Each change shows the loading overlay and
 * asks PlayerMarketDataManager for a new list, which returns through PlayerListChanged. Purchase
 * flags are set there from the user's default team before marketList is filled. Buying, selling
 * and captain changes go through TeamViewHTTPCalls and replace the user's club or team with the
 * server's reply.
 */
using RenneVo.Tools;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PlayerMarketDataManager))]
public class PlayerMarketController : SceneController {

    /// <summary>
    /// GetComponent is called on every access. RequireComponent guarantees the component exists.
    /// </summary>
    private PlayerMarketDataManager dataManager {
        get { return GetComponent<PlayerMarketDataManager>(); }
    }
    public PlayerMarketList marketList;
    public PlayerMarketSorting sorting;
    public PlayerMarketFilters filters;
    public PlayerMarketSearchField searchField;
    [SerializeField]
    private GameObject footerPortrait;
    [SerializeField]
    private GameObject footerLandscape;
    [SerializeField]
    private PlayerInformation playerInfo;

    /// <summary>
    /// Team slot sent to PurchasePlayer; Initialise overwrites the default of 1.
    /// </summary>
    private int positionID = 1;
    private bool isSetupFinished;

    /// <summary>
    /// The list load is delayed behind an ad on every tenth recorded open. A count of 20 shows the
    /// ad, while 15 or 0 loads straight away.
    /// </summary>
    public void Initialise(int positionID, TeamPosition position, bool isSetupFinished) {
        this.positionID = positionID;
        this.isSetupFinished = isSetupFinished;
        filters.positionFilters.ForceFilter(position);
        filters.leagueFilters.Initialise();
        sorting.Initialise();
        int count = GameManager.eventsManager.EventCallCount(SolmebexEvent.Open_PlayerMarket);
        if(SolmebexAdManager.ShowAds() && count > 0 && count % 10 == 0) {

            GameManager.ShowLoadingWithoutSafety();
            // Both the shown and the failed-to-load callbacks continue the same way, so the list
            // still loads when the ad fails.
            SolmebexAdManager.instance.interstitialAd.Show((bool successShow) => {
                GameManager.ShowLoading();
                dataManager.UpdatePlayersList(sorting.GetCurrentSorting(), filters.positionFilters.GetCurrentFilter());
            }, (GoogleMobileAds.Api.AdFailedToLoadEventArgs failReason) => {
                GameManager.ShowLoading();
                dataManager.UpdatePlayersList(sorting.GetCurrentSorting(), filters.positionFilters.GetCurrentFilter());
            }, false);
        }
        else {
            GameManager.ShowLoading();
            dataManager.UpdatePlayersList(sorting.GetCurrentSorting(), filters.positionFilters.GetCurrentFilter());
        }
    }

    void Start () {
        marketList.onPlayerClicked = PlayerClicked;
        
        sorting.OnSortingChange = SortingChanged;

        filters.positionFilters.onFilterChange += PositionFilterChanged;
        filters.leagueFilters.onFilterChange += LeagueFilterChanged;
        filters.priceFilters.onFilterChange += PriceFilterChanged;
        searchField.OnSearchChange = SearchTermChanged;

        playerInfo.onSellPlayer += SellPlayer;
        playerInfo.onBuyPlayer += BuyPlayer;
        dataManager.onListUpdated = PlayerListChanged;
        // Records this open, which is what EventCallCount reads in Initialise.
        GameManager.eventsManager.CallEvent(SolmebexEvent.Open_PlayerMarket);

        playerInfo.Show(false);
        playerInfo.onMakeCaptain += MakeCaptain;

        // Only one footer is active, and the list's anchor offsets differ by orientation to match
        // it.
        bool isLandscape = OrientationManager.IsLandscape();
        footerLandscape.SetActive(isLandscape);
        footerPortrait.SetActive(!isLandscape);

        ((RectTransform)marketList.transform).SetAnchor(RectTransformHelper.AnchorPresets.StretchAll, 0, 0, 0, isLandscape ? 0 : 150, isLandscape ? -200 : 0, -220 );
    }

    /// <summary>
    /// Only the += subscriptions are removed. Callbacks set with = stay on their objects. The
    /// GameManager.exists guard skips unsubscribing once the game manager is gone.
    /// </summary>
    void OnDestroy () {
        if (GameManager.exists) {
            playerInfo.onSellPlayer -= SellPlayer;
            playerInfo.onBuyPlayer -= BuyPlayer;
            
            filters.positionFilters.onFilterChange -= PositionFilterChanged;
            filters.leagueFilters.onFilterChange -= LeagueFilterChanged;
            filters.priceFilters.onFilterChange -= PriceFilterChanged;
        }
    }

    #region events
    /// <summary>
    /// Each handler keeps the current search term, so a filter change does not drop the search.
    /// </summary>
    void SearchTermChanged (string searchTerm) {
        GameManager.ShowLoading();
        dataManager.UpdatePlayersList(searchTerm);
    }

    void SortingChanged (PMSorting pmSorting) {
        GameManager.ShowLoading();
        dataManager.UpdatePlayersList(pmSorting);
    }

    void PositionFilterChanged (TeamPosition? teamPosition) {
        GameManager.ShowLoading();
        dataManager.UpdatePlayersList(searchField.searchTerm, teamPosition);
    }

    void LeagueFilterChanged (Leagues? league) {
        GameManager.ShowLoading();
        dataManager.UpdatePlayersList(searchField.searchTerm, league);
    }

    void PriceFilterChanged (PMPriceFilter priceFilter) {
        GameManager.ShowLoading();
        dataManager.UpdatePlayerList(searchField.searchTerm, priceFilter);
    }

    #endregion

    /// <summary>
    /// For an owned player, the team's own copy is shown with full modification rights. If that
    /// copy is not in the default team, the plain market entry is shown instead.
    /// </summary>
    private void PlayerClicked(RlPlayer rlPlayer) {
        if(rlPlayer != null) {
            if (rlPlayer.isPurchased) {
                var purchased = System.Array.Find(user.GetDefaultTeam().pPlayers, temp => temp.rlPlayer.id == rlPlayer.id);
                if(purchased != null)
                    playerInfo.SetPlayer(purchased, TeamModificationLevel.FullModification, user.club.isSetupFinished);
                else
                    playerInfo.SetPlayer(rlPlayer, user.club.isSetupFinished);
            }
            else
                playerInfo.SetPlayer(rlPlayer, user.club.isSetupFinished);
            playerInfo.Show(true);
        }
    }

    /// <summary>
    /// The prompting sell path is used only when the user's club exists and has finished setup.
    /// Otherwise the sale goes through directly.
    /// </summary>
    private void SellPlayer(PPlayer player) {
        SellPlayer(user != null && user.club != null && user.club.isSetupFinished, player.rlPlayer);
    }

    private void SellPlayer(bool check, RlPlayer rlPlayer) {
        if(check) {
            TeamViewHTTPCalls.SellPlayerWithPrompt(rlPlayer, (PClub updatedClub)=> {
                rlPlayer.isPurchased = false;
                user.UpdateUserClub(updatedClub);
                marketList.UpdateList();
                Cancel();
            }, isSetupFinished);
        }
        else {
            GameManager.ShowLoading();
            TeamViewHTTPCalls.SellPlayer(rlPlayer.id, (PClub updatedClub) => {
                user.UpdateUserClub(updatedClub);
                marketList.SetPurchasedAndUpdate(rlPlayer.id, false);
                marketList.UpdateList();
                GameManager.CloseLoading();
                NavigationManager.Back();
            }, isSetupFinished);
        }        
    }

    /// <summary>
    /// Always buys without the confirmation message. The message path only runs when check is true.
    /// </summary>
    private void BuyPlayer(RlPlayer rlPlayer) {
        BuyPlayer(false, rlPlayer);
    }

    private void BuyPlayer(bool check, RlPlayer rlPlayer) {
        if (check) {
            GameManager.ShowMessage(LanguageManager.Get("purchase_player"), LanguageManager.Format("notif_purchase_player", SolmebexUtilities.GetPlayerName(rlPlayer, true), GameManager.perksManager.GetPlayerBuyingCost(rlPlayer)), LanguageManager.Get("yes"), LanguageManager.Get("no"), string.Empty, (object obj) => {
                GameManager.ShowLoading();
                BuyPlayer(false, rlPlayer);
            }, null);
        }
        else {
            GameManager.ShowLoading();
            // On success the entry is marked as owned, the club is replaced and the market closes
            // through Cancel. The share prompt appears only after setup is finished.
            TeamViewHTTPCalls.PurchasePlayer(rlPlayer.id, positionID, (PClub updatedClub) => {
                rlPlayer.isPurchased = true;
                user.UpdateUserClub(updatedClub);
                marketList.UpdateList();
                GameManager.CloseLoading();
                Cancel();
                if (isSetupFinished) {
                    GameManager.ShowShare(LanguageManager.Get("bought_player"), LanguageManager.Format("notif_bought_player", SolmebexUtilities.GetPlayerName(rlPlayer, true)), LanguageManager.Get("continue"), "share", null, () => {
                        FacebookShare.instance.StartShare(FacebookShare.Reasons.PlayerPurchase, SolmebexUtilities.GetPlayerName(rlPlayer, true), GameManager.perksManager.GetPlayerBuyingCost(rlPlayer));
                    });
                }
            }, isSetupFinished);
        }
    }

    /// <summary>
    /// The captain is looked up again in the returned team so that the info panel shows the
    /// server's copy.
    /// </summary>
    void MakeCaptain(PPlayer captain) {
        GameManager.ShowLoading();
        TeamViewHTTPCalls.MakeCaptain(captain.rlPlayer.id, (PTeam team) => {
            captain = System.Array.Find(team.pPlayers, player => player != null && player.rlPlayer.id == captain.rlPlayer.id);
            user.SetDefaultTeam(team);
            playerInfo.SetPlayer(captain, TeamModificationLevel.FullModification, user.club.isSetupFinished);
            GameManager.CloseLoading();
        });
    }

    /// <summary>
    /// First we need to check if the rl players from the server are purchased because we need to know which ones are.
    /// Then we send the list to be filled.
    /// </summary>
    /// <param name="rlPlayers"></param>
    public void PlayerListChanged(List<RlPlayer> rlPlayers, bool resetList) {
        CheckIfPurchased(rlPlayers);
        marketList.UpdatePlayersList(rlPlayers, isSetupFinished, resetList);
    }

    /// <summary>
    /// Only sets isPurchased and never clears it. It skips empty slots, entries without an id and
    /// sold players, and does nothing when there is no default team. Matching is by player id.
    /// </summary>
    private void CheckIfPurchased(List<RlPlayer> rlPlayers) {
        if (user.GetDefaultTeam() == null)
            return;
        var pPlayers = user.GetDefaultTeam().pPlayers;
        foreach (var player in pPlayers) {
            if (player != null && !string.IsNullOrEmpty(player.id) && !player.isSold) {
                var result = rlPlayers.Find(rlp => rlp.id == player.rlPlayer.id);
                if (result != null)
                    result.isPurchased = true;
            }
        }
    }

    void OnOpeningPlayerMarket (int num) {
        if(SolmebexAdManager.ShowAds() && num > 0 && num % 10 == 0) {
            SolmebexAdManager.instance.interstitialAd.Show(null, null, false);
        }
    }

    /// <summary>
    /// Leaves the market through NavigationManager. Both the buy and the prompted sell paths end
    /// here.
    /// </summary>
    public void Cancel() {
        NavigationManager.UnloadPlayerMarket();
    }
}
