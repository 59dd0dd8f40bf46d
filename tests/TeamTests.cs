/*
 * Exercises the team screen and player market against the fake server's State. ToTeam seeds a
 * manager, applies optional changes under State.Sync, logs in and waits for slot 1 to appear.
 * Slots are found by position id, lines by the name of the slot's parent transform, and market
 * rows by each record's rlPlayer field. Most tests act through taps and then compare both the UI
 * and the club in State. Waits include !Loading, so reads happen after the server round trip has
 * finished.
 */
using System.Linq;
using GameServer;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The team screen and the player market: lineup, buying, searching, details, captain, selling, swaps, formations, setup.</summary>
public class TeamTests : GameTest
{
    /// <summary>Logs a manager in and opens the team screen (through the Map's menu once setup is finished).</summary>
    Club ToTeam(bool finished = true, System.Action<Club> arrange = null)
    {
        // arrange runs under State.Sync before the game boots, so changes such as freeing a slot
        // are already in place when the team loads.
        Club club = NewManager("coach@club.example", "secret123", "Test Rovers", finished);
        if (arrange != null)
            lock (State.Sync) arrange(club);
        BootToLogin();
        LandingPagePanels.SaveTermsStatus(true); // the device that made the club accepted the terms
        LoginWithEmail("coach@club.example", "secret123");
        if (finished)
        {
            // A finished club starts on the map and reaches the team through the menu; an
            // unfinished one lands on team select directly.
            Assert.True(Until(() => SceneName == "Map" && !Loading), "map");
            Tap("MainMenu.LoadTeamManagement");
        }
        Assert.True(Until(() => SceneName == "TeamSelect" && Slot(1) != null && !Loading), "team");
        return club;
    }

    static bool Loading { get { return GameManager.instance.loadingPanel.gameObject.activeSelf; } }

    static PlayerPlaceholder Slot(int positionId)
    {
        // Returns null until a placeholder with that position exists, which the waits rely on;
        // placeholders without a position are skipped.
        return Object.FindObjectsOfType<PlayerPlaceholder>().FirstOrDefault(p => p.position != null && p.position.positionID == positionId);
    }

    /// <summary>The market's rows in the order shown, once it has loaded.</summary>
    static RlPlayer[] Rows()
    {
        Assert.True(Until(() => SceneName == "PlayerMarket" && !Loading && Find<PlayerRecord>() != null), "market");
        return Find<PlayerMarketList>().GetComponentsInChildren<PlayerRecord>().Select(r => Field<RlPlayer>(r, "rlPlayer")).ToArray();
    }

    /// <summary>
    /// Maps a slot type letter to its line's name by its index in "GDMF"; for example "M" is index
    /// 2, midfieldTr. Any other letter gives -1, and the array index throws.
    /// </summary>
    static string LineOf(string type) { return new[] { "goalerTr", "defenceTr", "midfieldTr", "forwardTr" }["GDMF".IndexOf(type)]; }

    static string Line(int positionId) { return Slot(positionId).position.transform.parent.name; }

    [Fact]
    public void TheTeamShowsItsLineupByFormationSubsAndCounters()
    {
        Club club = ToTeam();

        // Positions 1 to 11 are the starters, and each must sit in the line its formation gives
        // it.
        foreach (int pos in Enumerable.Range(1, 11))
            Assert.Equal(LineOf(State.SlotType(club.Team.FormationId, pos)), Line(pos));
        foreach (var kv in club.Team.Slots)
            Assert.Equal(State.PlayerById(kv.Value).Last, Slot(kv.Key).playerName.text);
        // Slot 13 is locked and not tagged as sold.
        Assert.True(Slot(13).locked);
        Assert.False(Slot(13).soldTag.activeSelf);
        Assert.Equal(club.Transfers.ToString(), Field<Text>(Find<TeamView>(), "transfersValue").text);
        Assert.Equal(club.Subs.ToString(), Field<Text>(Find<TeamView>(), "subsValue").text);
        Assert.True(Shows("transfersValue") && Shows("subsValue"));
        Assert.False(Shows("finishBtn"));
    }

    [Fact]
    public void BuyingFromAnEmptySlotPutsThePlayerThereAndLowersTheMoney()
    {
        Club club = ToTeam(finished: false);
        // The unfinished club's slot 2 is empty and shows BUY.
        Assert.Equal("BUY", Slot(2).playerName.text);

        Slot(2).OnClick();
        RlPlayer[] rows = Rows();
        // The market opened from a defender slot lists only defenders.
        Assert.All(rows, r => Assert.Equal("D", r.rlPosition));
        Find<PlayerMarketList>().GetComponentsInChildren<PlayerRecord>()[1].OnClick();
        Assert.True(Until(() => Shows("buyPlayer")));
        Tap("PlayerInformation.BuyPlayer");

        Assert.True(Until(() => SceneName == "TeamSelect" && Slot(2) != null && Slot(2).pPlayer != null && !Loading), "back on the team");
        Assert.Equal(rows[1].lastName, Slot(2).playerName.text);
        Assert.Equal(rows[1].id, club.Team.Slots[2]);
        // Money starts at 100,000,000 and drops by the player's price, and the client's balance
        // must match the server's.
        Assert.Equal(100000000 - rows[1].price, club.Money);
        Assert.Equal(club.Money, GameManager.instance.user.club.pFinancialBalance);
    }

    [Fact]
    public void WithoutTransfersOrOnALockedSlotTheUpgradesAreOffered()
    {
        // No transfers are left and bench slot 12 is freed, so both buying into it and selling
        // from slot 2 are refused with no_transfers.
        Club club = ToTeam(arrange: c => { c.Transfers = 0; c.Team.Slots.Remove(12); });

        Slot(12).OnClick();
        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith(LanguageManager.Get("no_transfers"), Dialog());
        Tap("NotificationPanel.CloseSecondary");
        Open(Slot(2));
        Tap("PlayerInformation.SellPlayer");
        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith(LanguageManager.Get("no_transfers"), Dialog());
        Tap("NotificationPanel.CloseSecondary");
        Assert.True(club.Team.Slots.ContainsKey(2));

        // Locked slot 13 offers the training complex upgrade without leaving the team scene.
        Slot(13).OnClick();
        Assert.True(Until(() => Find<UpgradePerksController>() != null));
        Assert.Contains("TRAINING COMPLEX", Field<Text>(Find<UpgradePerksController>(), "title").text);
        Assert.Equal("TeamSelect", SceneName);
    }

    static RlPlayer[] After(System.Action act)
    {
        act();
        Assert.True(Until(() => !Loading));
        return Rows();
    }

    static void Ordered(RlPlayer[] rows, System.Func<RlPlayer, string> key, bool ascending)
    {
        // An empty list fails first, since any order check on it would pass.
        Assert.NotEmpty(rows);
        var keys = rows.Select(key).ToArray();
        // Keys are compared with ordinal order in the requested direction.
        Assert.Equal(ascending ? keys.OrderBy(k => k, System.StringComparer.Ordinal) : keys.OrderByDescending(k => k, System.StringComparer.Ordinal), keys);
    }

    [Fact]
    public void TheMarketSearchesFiltersSortsAndPages()
    {
        ToTeam(finished: false);
        Slot(12).OnClick();
        RlPlayer[] rows = Rows();
        // From bench slot 12 the market mixes all four positions, 25 rows per page.
        Assert.Equal(25, rows.Length);
        Assert.Equal(4, rows.Select(r => r.rlPosition).Distinct().Count());

        Tap("PlayerMarketDataManager.GetNextPage");
        Assert.True(Until(() => Rows().Length == 50));
        // After paging, the default order is by name ascending.
        Ordered(Rows(), r => r.name, true);

        rows = After(() => Tap("PlayerMarketSearchField.OnEndEdit Costa"));
        // A search matches the player's name or the club's name.
        Assert.All(rows, r => Assert.Contains("Costa", r.name + " " + r.rlTeam.name));
        Assert.Contains(rows, r => r.rlTeam.name == "Real Costa");
        var sorting = Find<PlayerMarketSorting>();
        // Each sort tapped twice flips from ascending to descending.
        Ordered(After(sorting.SortByClub), r => r.rlTeam.name, true);
        Ordered(After(sorting.SortByClub), r => r.rlTeam.name, false);
        Ordered(After(sorting.SortByPlayerName), r => r.name, true);
        Ordered(After(sorting.SortByPlayerName), r => r.name, false);
        // Prices are padded to ten digits so ordinal string order equals numeric order; 950000
        // becomes 0000950000 and sorts before 3000000 as 0003000000.
        Ordered(After(sorting.SortByRange), r => r.price.ToString("D10"), true);
        Ordered(After(sorting.SortByRange), r => r.price.ToString("D10"), false);

        // Clears the search so the filters work on the whole market.
        After(() => Find<PlayerMarketSearchField>().OnEndEdit(""));
        Tap("PlayerMarketFilters.ToggleFilters");
        var filters = Find<PlayerMarketFilters>();
        // The position toggles are indexed by TeamPosition.
        rows = After(() => Field<Toggle[]>(filters.positionFilters, "filters")[(int)TeamPosition.Goalkeeper].OnPointerClick(null));
        Assert.All(rows, r => Assert.Equal("G", r.rlPosition));
        // Setting the minimum slider to 0.01 and releasing the handle must leave only goalkeepers
        // costing at least 3,000,000.
        Field<GraphedSlider>(filters.priceFilters, "minSlider").GetComponent<Slider>().value = 0.01f;
        rows = After(() => Tap("PriceFilters.OnHandleReleased"));
        Assert.All(rows, r => Assert.True(r.rlPosition == "G" && r.price >= 3000000));
        // The filters add up, so goalkeeper, price floor and league must all hold on every row.
        rows = After(() => Field<Toggle[]>(filters.leagueFilters, "filters")[(int)Leagues.LaLiga_Spn].OnPointerClick(null));
        Assert.All(rows, r => Assert.True(r.rlPosition == "G" && r.price >= 3000000 && r.rlLeague.id == LeaguesManager.GetLeagueId(Leagues.LaLiga_Spn)));
    }

    static PlayerInformation Info { get { return Find<PlayerInformation>(); } }

    /// <summary>Taps a slot's player and waits for the details with their statistics.</summary>
    static PlayerInformation Open(PlayerPlaceholder slot)
    {
        slot.OnClick();
        // Waiting for loading to end as well means the statistics are filled before they are read.
        Assert.True(Until(() => Info != null && !Loading), "details");
        return Info;
    }

    [Fact]
    public void APlayersDetailsShowTheMainFactsAndTheStatisticsOnTwoPages()
    {
        Club club = ToTeam();
        Player p = State.PlayerById(club.Team.Slots[2]);

        PlayerInformation info = Open(Slot(2));
        // The title is the first and last name in upper case.
        Assert.Equal((p.First + " " + p.Last).ToUpper(), Field<Text>(info, "playerName").text);
        var main = Field<PlayerInfoMain>(info, "mainInfo");
        Assert.Equal(p.Nationality.ToUpper(), Field<Text>(main, "nationality").text);
        Assert.Equal(p.Shirt.ToString(), Field<Text>(main, "shirtNum").text);
        Assert.Equal(GameManager.leaguesManager.GetLeagueSprite(State.Teams.First(t => t.Id == p.TeamId).LeagueId), Field<Image>(main, "leagueImage").sprite);
        // The expected statistics come from the same JSON the server builds for this player and
        // club.
        var stats = State.RlPlayerJson(p, club, true)["statistics"];
        Assert.Equal((string)stats["matchesPlayed"], Field<PlayerInfoStats>(info, "statsInfo").matchesPlayed.text);
        Assert.Equal((string)stats["goalsScored"], Field<PlayerInfoStats>(info, "statsInfo").goalsScored.text);

        var pages = info.GetComponent<PlayerInfoAnimation>();
        // Page 0 leaves the to1 flag off, page 1 shows only the statistics, and a drag brings the
        // main facts back.
        pages.GoToPage(0);
        Assert.False(info.GetComponent<Animator>().GetBool("to1"));
        pages.GoToPage(1);
        Assert.True(Until(() => Field<PlayerInfoStats>(info, "statsInfo").gameObject.activeInHierarchy && !Field<PlayerInfoMain>(info, "mainInfo").gameObject.activeInHierarchy), "the second page");
        Run("drag PlayerInformation 1000,960");
        Assert.True(Until(() => Field<PlayerInfoMain>(info, "mainInfo").gameObject.activeInHierarchy), "swiped back to the first page");
    }

    [Fact]
    public void MakingCaptainFromTheTeamAndFromTheMarketMovesTheMark()
    {
        // Freeing slot 12 lets the market be opened from the bench later.
        Club club = ToTeam(arrange: c => c.Team.Slots.Remove(12));
        int was = club.Team.Slots.First(kv => kv.Value == club.Team.Captain).Key;
        Assert.True(Slot(was).captain.gameObject.activeSelf);

        Open(Slot(2));
        Tap("PlayerInformation.MakeCaptain");
        // The button then reads YOUR CAPTAIN, and going back moves the mark from the old slot to
        // slot 2.
        Assert.True(Until(() => Field<Text>(Info, "makeCaptainTxt").text == "YOUR CAPTAIN" && !Loading));
        Assert.Equal(club.Team.Slots[2], club.Team.Captain);
        Run("back");
        Assert.True(Until(() => Slot(2).captain.gameObject.activeSelf && !Slot(was).captain.gameObject.activeSelf));

        Slot(12).OnClick();
        Rows();
        Player p = State.PlayerById(club.Team.Slots[3]);
        // Searching the full name of slot 3's player finds them in the market, where they can be
        // made captain as well.
        After(() => Tap("PlayerMarketSearchField.OnEndEdit " + p.First + " " + p.Last));
        Find<PlayerRecord>().OnClick();
        Assert.True(Until(() => Shows("makeCaptain") && !Loading));
        Tap("PlayerInformation.MakeCaptain");
        Assert.True(Until(() => Field<Text>(Info, "makeCaptainTxt").text == "YOUR CAPTAIN" && !Loading));
        Assert.Equal(p.Id, club.Team.Captain);
    }

    [Fact]
    public void SellingFromTheTeamAsksWithThePriceAndFromTheMarketEmptiesTheSlot()
    {
        Club club = ToTeam();
        Player first = State.PlayerById(club.Team.Slots[3]), second = State.PlayerById(club.Team.Slots[4]);

        Open(Slot(3));
        Tap("PlayerInformation.SellPlayer");
        Assert.True(Until(() => Dialog() != null));
        // Selling returns half the price; the dialog quotes that amount, and money rises from
        // 100,000,000 by Price / 2.
        Assert.Contains((first.Price / 2).MoneyToString(), Dialog());
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => Slot(3).playerName.text == "BUY" && !Loading));
        Assert.Equal(100000000 + first.Price / 2, club.Money);

        Slot(3).OnClick();
        Rows();
        // A second sale from the market empties slot 4 and adds that player's half price as well.
        After(() => Tap("PlayerMarketSearchField.OnEndEdit " + second.First + " " + second.Last));
        Find<PlayerRecord>().OnClick();
        Assert.True(Until(() => Shows("sellPlayer") && !Loading));
        Tap("PlayerInformation.SellPlayer");
        Assert.True(Until(() => Dialog() != null));
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => SceneName == "TeamSelect" && Slot(4) != null && Slot(4).playerName.text == "BUY" && !Loading));
        Assert.False(club.Team.Slots.ContainsKey(4));
        Assert.Equal(100000000 + first.Price / 2 + second.Price / 2, club.Money);
    }

    [Fact]
    public void APlayerBoughtOnAnotherDeviceIsTheOneSoldFromTheMarket()
    {
        Club club = ToTeam(arrange: c => c.Team.Slots.Remove(4));
        // The sale must remove the player now in slot 4, placed there on the server behind the
        // market's back, not the player viewed before.
        Player viewed = State.PlayerById(club.Team.Slots[3]);
        // The replacement shares the viewed player's position, costs no coins and is not already
        // in the team.
        Player bought = State.Players.First(p => p.Position == viewed.Position && p.CoinsPrice == 0 && !club.Team.Slots.ContainsValue(p.Id));

        Slot(4).OnClick();
        Rows();
        After(() => Tap("PlayerMarketSearchField.OnEndEdit " + viewed.First + " " + viewed.Last));
        Find<PlayerRecord>().OnClick();
        Assert.True(Until(() => Shows("sellPlayer") && !Loading));
        Run("back");
        lock (State.Sync) club.Team.Slots[4] = bought.Id;
        After(() => Tap("PlayerMarketSearchField.OnEndEdit " + bought.First + " " + bought.Last));
        Find<PlayerRecord>().OnClick();
        Assert.True(Until(() => Shows("sellPlayer") && !Loading));
        Tap("PlayerInformation.SellPlayer");
        Assert.True(Until(() => Dialog() != null));
        Tap("NotificationPanel.CloseMain");

        Assert.True(Until(() => SceneName == "TeamSelect" && !Loading && !club.Team.Slots.ContainsKey(4)));
        Assert.Equal(viewed.Id, club.Team.Slots[3]);
    }

    /// <summary>Drags a slot's player onto another slot with one finger, as the device does.</summary>
    static void Drag(int from, int to) { Run("drag " + Spec(Slot(from)) + " " + Spec(Slot(to))); }

    static string Spec(PlayerPlaceholder slot)
    {
        // The index counts only active placeholders across all scene roots, the form that the drag
        // command takes.
        return "PlayerPlaceholder#" + EngineLoop.Roots().SelectMany(r => r.GetComponentsInChildren<PlayerPlaceholder>()).Where(p => p.gameObject.activeInHierarchy).ToList().IndexOf(slot);
    }

    [Fact]
    public void DraggingSwapsStartersSubstitutesFromTheBenchAndWithoutSubstitutionsOffersThePhysio()
    {
        Club club = ToTeam(arrange: c => c.Subs = 1);
        string two = club.Team.Slots[2], three = club.Team.Slots[3], six = club.Team.Slots[6], bench = club.Team.Slots[12];

        // The portrait's material must be the very same object after the swap.
        Material portrait = Slot(3).portrait.GetComponent<Image>().material;
        // Swapping two starters uses no substitution, so subs stays at 1.
        Drag(2, 3);
        Assert.True(Until(() => Slot(3).pPlayer.rlPlayer.id == two && !Loading));
        Assert.Same(portrait, Slot(3).portrait.GetComponent<Image>().material);
        Assert.Equal(three, club.Team.Slots[2]);
        Assert.Equal(1, club.Subs);

        // Bringing on a bench player asks first, then uses the one substitution, and the counter
        // shows 0.
        Drag(6, 12);
        Assert.True(Until(() => Dialog() != null));
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => Slot(6).pPlayer.rlPlayer.id == bench && !Loading));
        Assert.Equal(six, club.Team.Slots[12]);
        Assert.Equal(0, club.Subs);
        Assert.Equal("0", Field<Text>(Find<TeamView>(), "subsValue").text);

        // With subs at 0, the same starter swap now shows no_subs and leaves the slots unchanged.
        Drag(2, 3);
        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith(LanguageManager.Get("no_subs"), Dialog());
        Assert.Equal(three, club.Team.Slots[2]);
    }

    /// <summary>
    /// Finds the option by its private formation field.
    /// </summary>
    static FormationOption Option(Formations f) { return Object.FindObjectsOfType<FormationOption>().First(o => Field<Formations>(o, "formation") == f); }

    [Fact]
    public void ChangingFormationMovesThePlayersToTheNewLinesAndALockedOneOffersTheTrainingComplex()
    {
        Club club = ToTeam();
        // Picks a formation other than the current one: 4-4-2 when on 4-3-3, otherwise 4-3-3.
        Formations next = PFormation.IdToFormation(club.Team.FormationId) == Formations.F433 ? Formations.F442 : Formations.F433;

        Tap("FormationsUI.Toggle");
        Option(next).GetComponent<Toggle>().OnPointerClick(null);
        Assert.True(Until(() => Field<Text>(Find<FormationsUI>(), "buttonTxt").text == next.ToDescription() && !Loading && !Field<GameObject>(Find<FormationsUI>(), "content").activeSelf));
        Assert.Equal(PFormation.FormationToId(next), club.Team.FormationId);
        // Each starter keeps their slot and moves to the line the new formation gives that
        // position.
        foreach (int pos in Enumerable.Range(1, 11))
        {
            Assert.Equal(LineOf(State.SlotType(club.Team.FormationId, pos)), Line(pos));
            Assert.Equal(club.Team.Slots[pos], Slot(pos).pPlayer.rlPlayer.id);
        }

        Tap("FormationsUI.Toggle");
        // 3-5-2 is locked, and tapping the lock offers the training complex.
        Assert.False(Option(Formations.F352).GetComponent<Toggle>().interactable);
        Tap("FormationsUI.LockClicked");
        Assert.True(Until(() => Find<UpgradePerksController>() != null));
        Assert.Contains("TRAINING COMPLEX", Field<Text>(Find<UpgradePerksController>(), "title").text);
    }

    [Fact]
    public void FinishingSetupWithoutACaptainAsksForOneThenOpensTheMap()
    {
        // The filled team has no captain and setup left unfinished, so the finish button shows and
        // the counters stay hidden.
        Club club = ToTeam(false, c => { State.FillTeam(c, 0); c.SetupFinished = false; c.Team.Captain = ""; });
        Assert.True(Shows("finishBtn"));
        Assert.False(Shows("transfersValue") || Shows("subsValue"));
        // Counts the logged analytics events first, so only those after finishing are searched.
        int logged = Firebase.Analytics.FirebaseAnalytics.Logged.Count;

        Tap("TeamSelectionController.FinishSetup");
        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith(LanguageManager.Get("select_a_captain"), Dialog());
        Tap("NotificationPanel.CloseMain");
        // During setup, tapping a player marks them captain directly, without the details panel's
        // sell option.
        Slot(5).OnClick();
        Assert.True(Until(() => Slot(5).captain.gameObject.activeSelf && !Loading));
        Assert.Equal(club.Team.Slots[5], club.Team.Captain);
        Assert.False(Shows("sellPlayer"));

        Tap("TeamSelectionController.FinishSetup");
        Assert.True(Until(() => SceneName == "Map"));
        Assert.True(club.SetupFinished);
        // A finishTeamSetup event must appear among the events logged after the earlier count.
        Assert.Contains(Firebase.Analytics.FirebaseAnalytics.Logged.Skip(logged), e => e.StartsWith("finishTeamSetup"));
    }
}
