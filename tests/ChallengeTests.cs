using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using GameServer;
using GoogleMobileAds.Api;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Challenges and winnings, entered from the Map through GameManager.LoadChallenges.</summary>
public class ChallengeTests : GameTest
{
    Club Rival(string name = "Rival Rovers") { return NewManager(name.Split(' ')[0].ToLower() + "@club.example", "secret123", name); }

    /// <summary>A finished challenge of the previous round that the challenger won (the clubs' teams swapped if need be).</summary>
    Challenge PreviousWin(Club challenger, Club challenged)
    {
        lock (State.Sync)
        {
            if (State.TeamPoints(challenger.Team, State.Previous) < State.TeamPoints(challenged.Team, State.Previous))
            {
                Team t = challenger.Team;
                challenger.Team = challenged.Team;
                challenged.Team = t;
            }
            Assert.NotEqual(State.TeamPoints(challenger.Team, State.Previous), State.TeamPoints(challenged.Team, State.Previous));
            return State.CreateChallenge(challenger, challenged, true);
        }
    }

    int Points(string player, Round round) { return State.TeamPoints(new Team { Slots = { { 1, player } } }, round); }

    JObject Winnings(Club c, Challenge ch)
    {
        lock (State.Sync) return (JObject)State.SearchWinnings(c, new JObject())["unclaimedWinnings"].First(w => (string)w["pChallenge"]["id"] == ch.Id);
    }

    static bool Loaded() { return !GameManager.instance.loadingPanel.gameObject.activeSelf; }

    /// <summary>The results of a challenge of the previous round that the manager on the Map won.</summary>
    Challenge OpenWonChallenge(out Club me)
    {
        me = LoginToMap();
        Challenge ch = PreviousWin(me, Rival());
        Open(false);
        Tap("ChallengeItem.OnClick");
        Assert.True(Until(() => Shows("resultsList") && Loaded()));
        return ch;
    }

    static void Open(bool current)
    {
        Tap("GameManager.LoadChallenges " + current);
        Assert.True(Until(() => SceneName == "Challenges" && Loaded() && Shows(current ? "currentChallenges" : "previousChallenges")), "challenges");
    }

    static string Text(Component holder, string field) { return Field<Text>(holder, field).text; }

    /// <summary>A text of each active T, in the order the device's "T#n" counts them.</summary>
    static string[] Rows<T>(string field) where T : Component { return EngineLoop.Roots().SelectMany(r => r.GetComponentsInChildren<T>()).Select(c => Text(c, field)).ToArray(); }

    static string Button() { return Find<ChallengeTeamView>().challengeBtn.GetComponentInChildren<Text>().text; }

    static void OpenFinder()
    {
        Tap("ChallengeNewBtn.Clicked");
        Assert.True(Until(() => Shows("finder") && Loaded()), "finder");
    }

    /// <summary>The email club joins the stand-in's Facebook account from the prompt.</summary>
    void JoinFacebook(Club me)
    {
        Assert.True(Until(() => Dialog() == "Connect to Facebook: Connect your account to Facebook to challenge your friends."));
        Tap("NotificationPanel.CloseShare");
        Assert.True(Until(() => Dialog() == "Facebook connected: Your account is now connected to Facebook."));
        Tap("NotificationPanel.CloseMain");
        lock (State.Sync) Assert.Equal(AccessToken.CurrentAccessToken.UserId, me.FacebookId);
    }

    [Fact]
    public void CurrentChallengesShowScoresAndCountdownAndStayReadableOffline()
    {
        Club me = LoginToMap();
        Club rival = Rival();
        lock (State.Sync) State.CreateChallenge(rival, me);
        Open(true);

        ChallengeItem row = Find<ChallengeItem>();
        Assert.Equal("Rival Rovers", Text(row, "teamNameTxt"));
        int mine, theirs;
        lock (State.Sync)
        {
            mine = State.TeamPoints(me.Team, State.Current);
            theirs = State.TeamPoints(rival.Team, State.Current);
        }
        Assert.Equal(mine + "", Text(row, "myPointsTxt"));
        Assert.Equal(theirs + "", Text(row, "oppPointsTxt"));
        Assert.Equal(1 - Math.Sign(mine - theirs), Field<Slider>(row, "winLoseSlider").value);
        Assert.Equal(mine > theirs ? Color.green : mine == theirs ? Color.yellow : Color.red, Field<Image>(row, "sliderBackImg").color);
        var counter = Field<ChallengeCounterBtn>(row, "counterBtn");
        Assert.Equal("Counter <sprite=1> 1,000,000", Field<TMP_Text>(counter, "btnTxt").text);
        Assert.StartsWith("23h 59m", Text(counter, "timerTxt"));
        Assert.True(File.Exists(Path.Combine(dataDir, "cc.pmb")));

        server.Stop();
        EngineLoop.Reset();
        Boot();
        Assert.True(Until(() => Dialog() != null && Dialog().StartsWith("Working offline")));
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => SceneName == "Map" && Loaded()));
        Open(true);
        Assert.Equal(new[] { "Rival Rovers" }, Rows<ChallengeItem>("teamNameTxt"));
    }

    [Fact]
    public void PreviousChallengesShowTheirWinningsBanners()
    {
        Club me = LoginToMap();
        Challenge claimed = PreviousWin(me, Rival());
        PreviousWin(me, Rival("Second Rovers"));
        lock (State.Sync) State.ClaimWinnings(me, new JObject { ["pWinningsId"] = (string)Winnings(me, claimed)["id"] });
        Open(false);

        var banners = EngineLoop.Roots().SelectMany(r => r.GetComponentsInChildren<ChallengeItemWinningsBanner>()).ToDictionary(b => Text(b.GetComponentInParent<ChallengeItem>(), "teamNameTxt"), b => Text(b, "text"));
        Assert.Equal("Winnings claimed", banners["Rival Rovers"]);
        Assert.Equal("Claim winnings", banners["Second Rovers"]);
    }

    [Fact]
    public void FindingAnOpponentOffersRandomClubsNamesAndFacebookFriends()
    {
        Club me = LoginToMap();
        Rival();
        Open(true);
        OpenFinder();
        string[] others;
        lock (State.Sync) others = State.Clubs.Values.Where(c => c != me && c.Name != "").Select(c => c.Name).OrderBy(n => n).ToArray();
        Assert.Equal(others, Rows<ChallengeUserItem>("club").OrderBy(n => n));

        Type("ChallengeEmailSearch.email", "Rival");
        Tap("ChallengeEmailSearch.Search");
        Assert.True(Until(() => Rows<ChallengeUserItem>("club").SequenceEqual(new[] { "Rival Rovers" })));

        Tap("ChallengeFinder.FindFacebookFriends");
        JoinFacebook(me);
        string[] friends;
        lock (State.Sync) friends = State.Clubs.Values.Where(c => c != me && c.FacebookId != "").Select(c => c.Name).OrderBy(n => n).ToArray();
        Assert.True(Until(() => Rows<ChallengeUserItem>("club").OrderBy(n => n).SequenceEqual(friends) && Loaded()));
        Assert.Contains("user_friends", AccessToken.CurrentAccessToken.Permissions);
    }

    [Fact]
    public void SearchingFindsAClubByAnEmailWithAPlusOrANameInAnyLetters()
    {
        LoginToMap();
        NewManager("rival+fc@club.example", "secret123", "Ωμάδα Café");
        Open(true);
        OpenFinder();
        foreach (string query in new[] { "rival+fc@club.example", "Café", "Ωμάδα" })
        {
            Type("ChallengeEmailSearch.email", query);
            Tap("ChallengeEmailSearch.Search");
            Assert.True(Until(() => Loaded() && Rows<ChallengeUserItem>("club").SequenceEqual(new[] { "Ωμάδα Café" })), query);
        }
    }

    [Fact]
    public void WithNoChallengesLeftTheMedicalTeamUpgradeIsOffered()
    {
        Club me = NewManager("coach@club.example", "secret123");
        lock (State.Sync) me.Challenges = 0;
        BootToLogin();
        LoginWithEmail("coach@club.example", "secret123");
        Assert.True(Until(() => SceneName == "Map" && Loaded()));
        Open(true);
        Tap("ChallengeNewBtn.Clicked");
        Assert.Equal("No challenges left: You have used all your challenges. Upgrade your Medical Team to get more.", Dialog());
    }

    [Fact]
    public void ChallengingAClubAddsItToTheCurrentList()
    {
        Club me = LoginToMap();
        Club rival = Rival();
        Open(true);
        OpenFinder();
        Type("ChallengeEmailSearch.email", "Rival");
        Tap("ChallengeEmailSearch.Search");
        Assert.True(Until(() => Rows<ChallengeUserItem>("club").SequenceEqual(new[] { "Rival Rovers" })));
        Tap("ChallengeUserItem.OnClick");
        Assert.True(Until(() => Shows("teamView") && Loaded()));
        Assert.Equal("<b>Rival Rovers</b> - Rival Rovers Boss", Find<ChallengeTeamView>().teamName.text);
        Assert.Equal("CHALLENGE", Button());
        Tap("ChallengesController.ChallengeBtnClicked");
        Assert.Equal("START CHALLENGE", Button());
        Tap("ChallengesController.ChallengeBtnClicked");

        Assert.True(Until(() => Rows<ChallengeItem>("teamNameTxt").SequenceEqual(new[] { "Rival Rovers" }) && Loaded()));
        Assert.Equal("2", Text(Find<ChallengeNewBtn>(), "remainingTxt"));
        lock (State.Sync)
        {
            Assert.Single(State.Challenges, c => c.ChallengerId == me.Id && c.ChallengedId == rival.Id);
            Assert.Equal(2, me.Challenges);
            Assert.Contains("\"userNotification\"", State.Queues[State.QueueName(rival)].Single().Body);
        }
    }

    [Fact]
    public void TheChallengedClubCountersARunningChallenge()
    {
        Club me = LoginToMap();
        Challenge ch;
        lock (State.Sync) ch = State.CreateChallenge(Rival(), me);
        Open(true);
        Tap("ChallengeItem.OnClick");
        Assert.True(Until(() => Shows("teamView") && Loaded()));
        Assert.Equal("COUNTER CHALLENGE", Button());
        Tap("ChallengesController.ChallengeBtnClicked");
        Assert.Equal("START CHALLENGE", Button());
        Tap("ChallengesController.ChallengeBtnClicked");

        Assert.True(Until(() => Shows("currentChallenges") && Loaded() && Field<TMP_Text>(Find<ChallengeCounterBtn>(), "btnTxt").text == "Countered"));
        lock (State.Sync) Assert.True(ch.Countered);
    }

    [Fact]
    public void ACounterAfterTheWindowClosedIsRefused()
    {
        Club me = LoginToMap();
        Challenge ch;
        lock (State.Sync) ch = State.CreateChallenge(Rival(), me);
        Open(true);
        lock (State.Sync) ch.Created -= State.CounterWindow;
        Tap("ChallengeItem.OnClick");
        Assert.True(Until(() => Shows("teamView") && Loaded()));
        Tap("ChallengesController.ChallengeBtnClicked");
        Tap("ChallengesController.ChallengeBtnClicked");

        Assert.True(Until(() => Dialog() != null));
        Assert.Equal("Failed to counter challenge: This challenge can no longer be countered", Dialog());
        lock (State.Sync) Assert.False(ch.Countered);
    }

    [Fact]
    public void PointsShowForEachSideAndEachPlayer()
    {
        Challenge ch = OpenWonChallenge(out Club me);
        var header = Find<ChallengesResultsHeader>();
        Assert.Equal(State.TeamPoints(ch.ChallengerTeam, State.Previous) + " POINTS", header.challengerPtsTxt.text);
        Assert.Equal(State.TeamPoints(ch.ChallengedTeam, State.Previous) + " POINTS", header.opponentPtsTxt.text);
        Assert.True(header.challengerWin.activeSelf);
        Func<string, string> name = id => State.PlayerById(id).First + " " + State.PlayerById(id).Last;
        Tap("ChallengesResultsList.ShowBreakdown false");
        Assert.Equal(ch.ChallengedTeam.Slots.OrderBy(s => s.Key).Select(s => name(s.Value)), Rows<ChallengesResultsRecord>("playerName"));
        Tap("ChallengesResultsList.ShowBreakdown true");

        Tap("ChallengesResultsRecord#9.OnClick");
        var breakdown = Find<ChallengesResultsBreakdown>();
        string forward = ch.ChallengerTeam.Slots[10];
        Assert.Equal(name(forward), breakdown.playerName.text);
        var rows = breakdown.playerPoints.pointsDetails.Concat(new[] { breakdown.playerPoints.cardsBd.pointDetails });
        Assert.Equal(Points(forward, State.Previous), rows.Sum(r => int.Parse(Text(r, "pointsTxt").Split(' ')[0])));
        Tap("ChallengesResultsBreakdown.IndexChange 1");
        Assert.Equal(name(ch.ChallengerTeam.Slots[11]), breakdown.playerName.text);
        Tap("ChallengesResultsBreakdown.IndexChange -1");
        Assert.Equal(name(forward), breakdown.playerName.text);

        Club rival = State.FindClub(ch.ChallengedId);
        lock (State.Sync) State.CreateChallenge(me, rival);
        Tap("GameManager.LoadChallenges true");
        Assert.True(Until(() => Shows("currentChallenges") && Loaded()));
        Tap("ChallengeItem.OnClick");
        Assert.True(Until(() => Shows("teamView") && Loaded()));
        Tap("ChallengesController.ViewCurrentTeamPoints");
        Assert.Equal(rival.Team.Slots.OrderBy(s => s.Key).Select(s => Points(s.Value, State.Current) + ""), Rows<ChallengesResultsRecord>("points"));
    }

    [Fact]
    public void TheOpponentsBreakdownPagesItsOwnBiggerSquadAndReturnsFromTheShop()
    {
        Club me = LoginToMap();
        Club rival = Rival();
        lock (State.Sync)
        {
            rival.PerkLevels[2] = 2;
            rival.Team.Slots[13] = State.Players.First(p => p.CoinsPrice == 0 && !rival.Team.Slots.ContainsValue(p.Id)).Id;
            State.CreateChallenge(me, rival, true);
        }
        Func<int, string> name = slot => State.PlayerById(rival.Team.Slots[slot]).First + " " + State.PlayerById(rival.Team.Slots[slot]).Last;
        Open(false);
        Tap("ChallengeItem.OnClick");
        Assert.True(Until(() => Shows("resultsList") && Loaded()));
        Tap("ChallengesResultsList.ShowBreakdown false");
        Tap("ChallengesResultsRecord#0.OnClick");
        var breakdown = Find<ChallengesResultsBreakdown>();
        Tap("ChallengesResultsBreakdown.IndexChange -1");
        Assert.Equal(name(13), breakdown.playerName.text);

        Tap("ProfileBar.CoinsClicked");
        Assert.True(Until(() => SceneName == "Shop" && Loaded()));
        Run("back");
        Assert.True(Until(() => SceneName == "Challenges" && Shows("resultsBreakdown") && Loaded()));
        breakdown = Find<ChallengesResultsBreakdown>();
        Assert.Equal(name(13), breakdown.playerName.text);
        Assert.True(Field<GameObject>(breakdown, "teamPointerRight").activeSelf);
        Tap("ChallengesResultsBreakdown.IndexChange 1");
        Assert.Equal(name(1), breakdown.playerName.text);
    }

    [Fact]
    public void ClaimingWinningsShowsTheWinOrDrawAnimationAndPaysTheClub()
    {
        Club me = LoginToMap();
        Challenge win = PreviousWin(me, Rival());
        Club twin = Rival("Twin Town");
        lock (State.Sync) twin.Team = me.Team.Copy();
        Challenge draw;
        lock (State.Sync) draw = State.CreateChallenge(me, twin, true);
        long paid = (long)Winnings(me, win)["totalWinnings"], doubled = (long)Winnings(me, draw)["totalWinningsWithExtra"], money = me.Money;
        Open(false);

        Tap("ChallengeItem#" + Array.IndexOf(Rows<ChallengeItem>("teamNameTxt"), "Rival Rovers") + ".OnClick");
        Assert.True(Until(() => Shows("resultsList") && Loaded()));
        Tap("ChallengesResultsFooter.WinningsClicked");
        Assert.True(Until(() => Shows("WinAnimation(Clone)")));
        Assert.Equal("You claimed <sprite=1> " + paid.ToString("#,0") + "!", Field<TMP_Text>(Find<ChallengesWinningsAnimation>(), "winningsValue").text);
        lock (State.Sync) Assert.Equal(money + paid, me.Money);
        Tap("ChallengesWinningsAnimation.ContinueClicked");
        Assert.True(Until(() => !Shows("WinAnimation(Clone)") && Shows("previousChallenges")));

        Tap("ChallengeItem#" + Array.IndexOf(Rows<ChallengeItem>("teamNameTxt"), "Twin Town") + ".OnClick");
        Assert.True(Until(() => Shows("resultsList") && Loaded()));
        Tap("ChallengesResultsFooter.WinningsWithAdClicked");
        Assert.True(Until(() => Shows("DrawAnimation(Clone)")));
        lock (State.Sync) Assert.Equal(money + paid + doubled, me.Money);
        Assert.True(Until(() => GameManager.instance.user.club.pFinancialBalance == money + paid + doubled));
    }

    [Fact]
    public void WhenTheRewardedAdFailsToLoadTheDoubledWinningsAreStillClaimed()
    {
        Challenge win = OpenWonChallenge(out Club me);
        long doubled = (long)Winnings(me, win)["totalWinningsWithExtra"], money = me.Money;
        StandInAd.FailLoads = true;
        Tap("ChallengesResultsFooter.WinningsWithAdClicked");

        Assert.True(Until(() => Dialog() != null));
        Assert.Equal("Failed to load ad: We couldn't load the ad, but your doubled winnings will still be claimed.", Dialog());
        lock (State.Sync) Assert.Equal(money, me.Money);
        Tap("NotificationPanel.CloseMain");
        Assert.True(Until(() => Shows("WinAnimation(Clone)")));
        lock (State.Sync) Assert.Equal(money + doubled, me.Money);
    }

    [Fact]
    public void InvitingFacebookFriendsGivesAFreeChallenge()
    {
        Club me = LoginToMap();
        Open(true);
        Environment.SetEnvironmentVariable("FB_INVITE_FRIENDS", "501,502,503");
        Tap("ChallengesController.SendFacebookInvites");
        JoinFacebook(me);

        Assert.True(Until(() => Dialog() != null && Dialog().StartsWith(RenneVo.Tools.LanguageManager.Get("fb_invites_sent"))));
        Assert.Contains(RenneVo.Tools.LanguageManager.Format("invite_gain_chall_singular", 1), Dialog());
        lock (State.Sync)
        {
            Assert.Equal(new[] { "501", "502", "503" }, me.Invited.OrderBy(i => i));
            Assert.Equal(1, me.FreeChallenges);
        }
        Assert.Equal(1, GameManager.instance.user.club.incentivizedInvites.freeChallengesThisRound);
    }

    [Fact]
    public void AWinIsSharedOnFacebook()
    {
        OpenWonChallenge(out Club me);
        Tap("ChallengesResultsFooter.WinningsClicked");
        Assert.True(Until(() => Shows("WinAnimation(Clone)") && Loaded()));
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try
        {
            Tap("ChallengesWinningsAnimation.ShareWin");
            Assert.True(Until(() => Loaded() && log.ToString().Contains("Facebook post shared")));
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.Contains("FB: shared http://sharing.gamesite.example/other/html/challengewin", log.ToString());
    }
}
