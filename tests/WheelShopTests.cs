/*
 * End-to-end tests that drive the game through UI taps and check the results against the
 * in-process backend State, the UI text and the FirebaseAnalytics log. They cover wheel spins,
 * buying spins, shop purchases, interstitial ads, queued challenge notifications, push messages
 * and analytics events. Each test logs in, then opens scenes through the Open helper, and waits
 * with Until for work that finishes on later frames. Club fields and State collections are read
 * only while holding State.Sync.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using Firebase.Messaging;
using GameServer;
using GoogleMobileAds.Api;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The wheel, shop, ads, notifications and analytics jobs.</summary>
public class WheelShopTests : GameTest
{
    /// <summary>
    /// FirebaseAnalytics.Logged is static, so clearing it here means each test's Contains checks
    /// only see events logged during that test.
    /// </summary>
    public WheelShopTests() { FirebaseAnalytics.Logged.Clear(); }

    /// <summary>Taps, then waits for the scene (and, when settled, for its loading to close).</summary>
    static void Open(string tap, string scene, bool settled = true)
    {
        Tap(tap);
        // With settled true, the wait also needs the loading panel to be hidden, so later taps
        // reach the scene and not the loading overlay. Tests that open FootballInfo pass false and
        // wait for the scene name only.
        Assert.True(Until(() => SceneName == scene && !(settled && GameManager.instance.loadingPanel.gameObject.activeSelf)), scene);
    }

    /// <summary>
    /// Returns Until's result rather than asserting, so callers wrap it in Assert.True.
    /// </summary>
    static bool DialogIs(string text) { return Until(() => Dialog() == text); }

    [Fact]
    public void SpinStopsOnTheSliceTheBackendDrewAndCreditsIt()
    {
        Club club = LoginToMap();
        Open("MapController.LoadMinigame", "WheelMiniGame");
        Tap("WheelMiniGameController.Spin");

        var winnings = Field<TMPro.TMP_Text>(Field<WheelMiniGameWinnings>(Find<WheelMiniGameController>(), "winnings"), "value");
        // Waiting for non-empty winnings text means the spin has finished and the backend result
        // has arrived.
        Assert.True(Until(() => winnings.gameObject.activeInHierarchy && winnings.text != ""), "winnings");
        var wheel = Find<SpinWheel>();
        PWheelItem won = wheel.GetWinningItem();
        // Slice number n must stop at (n-1)*45 degrees of negated z rotation, wrapped into 0..360
        // and compared to one decimal place. For example, slice 3 expects 90, which z = 270 gives,
        // because Repeat(-270, 360) = 90.
        Assert.Equal((won.number - 1) * 45f, Mathf.Repeat(-wheel.transform.localEulerAngles.z, 360f), 1);
        // A coin prize is shown with sprite 0. Otherwise the prize is money, formatted by
        // MoneyToString and shown with sprite 1.
        Assert.Equal("You won\n" + (won.pCoins > 0 ? won.pCoins + " <sprite=0> " : won.pMoney.MoneyToString() + " <sprite=1> "), winnings.text);
        lock (State.Sync)
        {
            Assert.Equal(2, club.Spins);
            // The club starts with 100 coins and 100000000 money, so after the spin each balance
            // must have grown by exactly the prize drawn.
            Assert.Equal((100 + won.pCoins, 100000000 + won.pMoney), (club.Coins, club.Money));
            // The client's cached coin balance must match the backend value, not just the scene
            // text.
            Assert.Equal(club.Coins, GameManager.instance.user.club.pCoinsBalance);
        }
        Assert.Equal("2", Field<UnityEngine.UI.Text>(Find<WheelMiniGameController>(), "spinCount").text);
        Assert.Contains("wheelSpin identityId=" + club.Id, FirebaseAnalytics.Logged);

        Tap("WheelMiniGameWinnings.Continue");
        // Continue has to give input back to the game after the spin.
        Assert.True(GameManager.allowInput);
    }

    [Fact]
    public void SwipingTheWheelSpinsIt()
    {
        Club club = LoginToMap();
        Open("MapController.LoadMinigame", "WheelMiniGame");
        // A drag gesture at these screen coordinates must start a spin the same way the Spin
        // button does.
        Run("drag SpinWheel 540,1800");

        Assert.True(Until(() => Find<SpinWheel>().GetWinningItem() != null), "spun");
        lock (State.Sync) Assert.Equal(2, club.Spins);
    }

    [Fact]
    public void SpinWithNoSpinsLeftSaysSo()
    {
        Club club = LoginToMap(setup: c => c.Spins = c.FreeSpins = 0);
        Open("MapController.LoadMinigame", "WheelMiniGame");
        Tap("WheelMiniGameController.Spin");

        Assert.True(DialogIs("No spins left: You have no spins left. Buy more spins with coins or come back later."));
        // With zero spins, no prize is drawn and the wheel has no winning item.
        Assert.Null(Find<SpinWheel>().GetWinningItem());
    }

    [Fact]
    public void WatchingTheAdTurnsAFreeSpinIntoASpin()
    {
        Club club = LoginToMap();
        Open("MapController.LoadMinigame", "WheelMiniGame");
        Tap("WheelMiniGameController.WatchAd");

        Assert.True(DialogIs("Thank you!: You got a free spin. Good luck!"));
        // After the ad, the assertion expects both Spins and FreeSpins to be 4, and both labels
        // must show the same count.
        lock (State.Sync) Assert.Equal((4, 4), (club.Spins, club.FreeSpins));
        Assert.Equal("4 left", Field<UnityEngine.UI.Text>(Find<WheelMiniGameController>(), "freeSpinLeft_Portrait").text);
        Assert.Equal("4", Field<UnityEngine.UI.Text>(Find<WheelMiniGameController>(), "spinCount").text);
    }

    [Fact]
    public void BuyingSpinsWithCoinsAndTooFewCoinsOffersTheShop()
    {
        Club club = LoginToMap(setup: c => c.Coins = 15);
        Open("MapController.LoadMinigame", "WheelMiniGame");
        Tap("WheelMiniGameController.BuySpinsA");

        Assert.True(DialogIs("Thank you!: Your spins have been added. Good luck!"));
        // Pack A takes 15 coins down to 5 and sets spins to 5. That leaves too few coins for pack
        // B.
        lock (State.Sync) Assert.Equal((5, 5), (club.Coins, club.Spins));
        Assert.Equal("5", Field<UnityEngine.UI.Text>(Find<WheelMiniGameController>(), "spinCount").text);

        Tap("NotificationPanel.CloseMain");
        Tap("WheelMiniGameController.BuySpinsB");
        Assert.True(DialogIs("Not enough coins: You don't have enough coins to buy spins. Get more coins in the shop."));
        // Closing the not-enough-coins dialog must take the player to the Shop scene. The balances
        // must not change.
        Open("NotificationPanel.CloseMain", "Shop");
        lock (State.Sync) Assert.Equal((5, 5), (club.Coins, club.Spins));
    }

    static List<ShopItem> OpenShop()
    {
        Open("ProfileBar.CoinsClicked", "Shop");
        // Waits until all six shop rows exist before returning them.
        Assert.True(Until(() => Object.FindObjectsOfType<ShopItem>().Length == 6), "rows");
        return Object.FindObjectsOfType<ShopItem>().ToList();
    }

    [Fact]
    public void ShopListsTheItemsAndAPaidPurchaseCreditsTheClub()
    {
        Club club = LoginToMap();
        ShopItem row = OpenShop().First(r => Field<UnityEngine.UI.Text>(r, "description").text.StartsWith("<b>150 Coins"));
        // The row's price text must be the store product's localized price.
        Assert.Equal(Find<Purchaser>().GetProduct("coins_150").metadata.localizedPriceString, Field<UnityEngine.UI.Text>(row, "price").text);

        // Setting StoreStandIn.Paid lets the purchase complete. The unpaid test leaves it unset
        // and expects a failure.
        StoreStandIn.Paid = true;
        row.OnClick();

        Assert.True(DialogIs("Thank you!: You bought 150 Coins. Enjoy!"));
        lock (State.Sync)
        {
            // 100 starting coins plus the 150 bought gives 250. Exactly one transaction must be
            // recorded, under the backend item id.
            Assert.Equal(250, club.Coins);
            Assert.Equal("shop-coins-150", (string)State.Transactions.Single()["itemId"]);
        }
        Assert.Equal("250", Find<ProfileBar>().GetComponentsInChildren<TMPro.TMP_Text>().Single(t => t.name == "pCoins").text);
        // The analytics line records the coin balance before and after the purchase.
        Assert.Contains(FirebaseAnalytics.Logged, l => l.StartsWith("buyIAP productId=coins_150 coinBefore=100 coinAfter=250"));
    }

    [Fact]
    public void UnpaidPurchaseShowsTheFailureAndCreditsNothing()
    {
        Club club = LoginToMap();
        OpenShop()[0].OnClick();

        Assert.True(DialogIs("Purchase failed: Your purchase could not be completed. Please try again."));
        lock (State.Sync)
        {
            Assert.Empty(State.Transactions);
            Assert.Equal(100, club.Coins);
        }
    }

    static InterstitialAd Preloaded()
    {
        InterstitialAd ad = null;
        // The lambda assigns ad on each poll, so the loaded ad found on the last check is the one
        // returned.
        Assert.True(Until(() => (ad = Field<InterstitialAd>(Find<SolmebexAdManager>().interstitialAd, "interstitialAd")) != null && ad.IsLoaded()), "preloaded");
        return ad;
    }

    [Fact]
    public void InterstitialsShowOnFootballInfoAndBeforeTheTenthMarketVisit()
    {
        LoginToMap();
        InterstitialAd first = Preloaded();
        Open("MainMenu.LoadFootballInfo", "FootballInfo", false);
        // A shown interstitial no longer reports IsLoaded, which is how the tests detect that it
        // was displayed.
        Assert.False(first.IsLoaded());

        InterstitialAd second = Preloaded();
        // Ten market-open events are raised first, so the visit started next is the one that must
        // show the second preloaded ad.
        for (int i = 0; i < 10; i++) GameManager.eventsManager.CallEvent(SolmebexEvent.Open_PlayerMarket);
        GameManager.instance.StartPurchasingPlayer(12, TeamPosition.Midfield, false);
        Assert.True(Until(() => SceneName == "PlayerMarket" && !second.IsLoaded()), "market interstitial");
    }

    [Fact]
    public void NoInterstitialOnceAdsAreBoughtAway()
    {
        Club club = LoginToMap();
        InterstitialAd ad = Preloaded();
        StoreStandIn.Paid = true;
        OpenShop().First(r => Field<UnityEngine.UI.Text>(r, "description").text.StartsWith("<b>Remove Ads")).OnClick();
        Assert.True(DialogIs("Thank you!: You bought Remove Ads. Enjoy!"));
        lock (State.Sync) Assert.True(club.RemoveAds);

        Tap("NotificationPanel.CloseMain");
        Open("MainMenu.LoadFootballInfo", "FootballInfo", false);
        // The ad still being loaded proves it was not shown once RemoveAds was bought.
        Assert.True(ad.IsLoaded());
    }

    [Fact]
    public void AChallengeNotificationIsListedOpensItsScreenAndCanBeRemoved()
    {
        Club club = LoginToMap();
        Club rival = NewManager("rival@club.example", "secret123", "Rivals");
        // The club's queue list is taken before any challenge is created, so it can be checked as
        // messages arrive and are deleted.
        List<SqsMessage> queue = State.Queues[State.QueueName(club)];
        int Rows() { return GameObject.FindGameObjectsWithTag("Notification").Length; }
        // Three challenges put three messages in the club's queue.
        lock (State.Sync) for (int i = 0; i < 3; i++) State.CreateChallenge(rival, club);

        Assert.True(Until(() => Field<GameObject>(Find<NotificationListingManager>(), "button").activeSelf), "listed");
        Tap("NotificationListingManager.Toggle");
        Assert.True(Until(() => Rows() == 3), "shown");
        Assert.Equal("<b>New challenge</b>\nRivals (Rivals Boss) has challenged you!", Find<NotificationItem>().GetComponentInChildren<UnityEngine.UI.Text>().text);
        Tap("NotificationItem#0.OnClick");
        Assert.True(Until(() => SceneName == "Challenges"), "challenges");
        // Opening a notification deletes its message from the queue, so the count goes from 3 to
        // 2.
        Assert.True(Until(() => { lock (State.Sync) return queue.Count == 2; }), "deleted");

        // Moving to the Challenges scene closes the list.
        Assert.True(Until(() => Rows() == 0), "the list closed");
        Tap("NotificationListingManager.Toggle");
        Assert.True(Until(() => Rows() == 2), "shown again");
        Tap("NotificationItem#0.Remove");
        // Removing a row takes effect at once, with no wait.
        Assert.Equal(1, Rows());
        Tap("NotificationListingManager.ClearAllNotifications");
        // Clearing all notifications empties the client's messages and hides the button. The queue
        // deletions finish later.
        Assert.Empty(AmazonSQS.instance.GetMessages());
        Assert.False(Field<GameObject>(Find<NotificationListingManager>(), "button").activeSelf);
        Assert.True(Until(() => Rows() == 0), "hidden");
        Assert.True(Until(() => { lock (State.Sync) return queue.Count == 0; }), "all deleted");
    }

    [Fact]
    public void PushTokenIsRegisteredAndALaunchMessageOpensItsScene()
    {
        Club club = NewManager("coach@club.example", "secret123");
        BootToLogin();
        // The push message arrives before login. The test expects its sceneId to open the Shop
        // once login completes.
        FirebaseMessaging.Receive(new Dictionary<string, string> { { "sceneId", "16" } }, "Sale", "Coins on offer");
        LoginWithEmail("coach@club.example", "secret123");

        Assert.True(Until(() => SceneName == "Shop"), "shop");
        // The club's push devices must be exactly the token saved in PlayerPrefs.
        lock (State.Sync) Assert.Equal(new[] { PlayerPrefs.GetString("fcm_token") }, club.PushDevices);
    }

    [Fact]
    public void AnalyticsEventsReachFirebaseWithTheirParameters()
    {
        Club club = LoginToMap();
        Open("MainMenu.LoadFootballInfo", "FootballInfo", false);
        Tap("FootballInfoSceneController.NewsFeedClicked");
        Tap("FootballInfoSceneController.FixturesClicked");

        // The login event uses the exact parameter string. The later events carry the club's Id.
        Assert.Contains("login sign_up_method=password facebookId= identityId=", FirebaseAnalytics.Logged);
        Assert.Contains("readingNews identityId=" + club.Id, FirebaseAnalytics.Logged);
        Assert.Contains("readingFixtures identityId=" + club.Id, FirebaseAnalytics.Logged);
    }
}
