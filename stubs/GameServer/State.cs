// Stand-in for the game's backend: the in-memory state, seeded from seed.json, and the work each request does on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A refusal, answered as the game's ErrorResponse with a 4xx status.</summary>
    public class ApiError : Exception
    {
        public readonly int Status, Code;
        public readonly string Field;

        public ApiError(int status, int code, string message, string field = "") : base(message)
        {
            Status = status;
            Code = code;
            Field = field;
        }
    }

    public class Account
    {
        public string Email = "", Password = "", FacebookId = "", ClubId;
    }

    /// <summary>A line-up: rlPlayer id by pPosition (1-11 starting, 12 up the bench).</summary>
    public class Team
    {
        public Dictionary<int, string> Slots = new Dictionary<int, string>();
        public string Captain = "", FormationId = State.F433;

        public Team Copy()
        {
            return new Team { Slots = new Dictionary<int, string>(Slots), Captain = Captain, FormationId = FormationId };
        }
    }

    public class Club
    {
        public string Id, Name = "", Manager = "", Email = "", Location = "", FacebookId = "";
        public int Money, Coins, Spins, FreeSpins, Challenges, Subs, Transfers, ChallengeCost, ManagerLevel = 1, SeasonBase, RoundsPlayed = 1, FreeChallenges;
        public bool SetupFinished, RemoveAds;
        /// <summary>Level 1-6 of each perk, in the order of the game's Perks enum (pPerk1..pPerk7).</summary>
        public int[] PerkLevels = { 1, 1, 1, 1, 1, 1, 1 };
        public Team Team = new Team();
        public HashSet<string> Invited = new HashSet<string>();
        public List<string> PushDevices = new List<string>();
    }

    public class Challenge
    {
        public string Id, RoundId, ChallengerId, ChallengedId;
        public DateTime Created;
        public bool Countered;
        public Team ChallengerTeam, ChallengedTeam;
    }

    public class Claim
    {
        public string WinningsId, ClubId;
        public bool Extra;
    }

    public class RlTeamData
    {
        public string Id, Name, Nickname, LeagueId;
        public int Kit;
        public string[] Colours;
    }

    public class Player
    {
        public string Id, First, Last, Position, TeamId, Nationality, Dob, HairColour, SkinColour;
        public int Price, CoinsPrice, Shirt, Hair, FacialHair;
    }

    public class Match
    {
        public string Id, LeagueId, Team1, Team2, Status;
        public DateTime When;
        public int Score1, Score2;
    }

    public class PointEvent
    {
        public string Id, PlayerId, MatchId, Description;
        public int Category, Points;
        public DateTime When;
    }

    public class Round
    {
        public string Id;
        public int Number;
        public DateTime Start, End;
    }

    public class SqsMessage
    {
        public string Id, Body, Receipt = "";
        public DateTime VisibleAt;
    }

    /// <summary>
    /// Everything the backend holds. Requests work on it under lock(Sync); a test that reads or sets
    /// fields while the server runs takes the same lock.
    /// </summary>
    public class State
    {
        public const string F433 = "qpbinoga3ic5rdigqbdz";
        public const string Host = "https://api.game-backend.example";
        public const string DateFormat = "yyyy-MM-ddTHH:mm:ss";
        public const int NotSignedIn = 40100000, BadRequest = 400000001, NotFound = 404000001,
            InvalidEmail = 400002035, WeakPass = 400002036, EmailExists = 400004019, WrongPass = 500008005, ExpiredToken = 500008004,
            NoCaptain = 400004020, NameTaken = 400004021, NameInvalid = 400002037, FacebookInUse = 400004022, TeamIncomplete = 400004023,
            NoMoney = 400004024, NoCoins = 400004025, NoTransfers = 400004026, SlotLocked = 400004027, WrongPosition = 400004028,
            SlotTaken = 400004029, NotInTeam = 400004030, FormationLocked = 400004031, NoSubstitutions = 400004032,
            NoChallenges = 400004033, CannotChallenge = 400004034, CannotCounter = 400004035, NoSpins = 400004036,
            PerkNotNext = 400004037, WinningsClaimed = 400004038, BadTransaction = 400004039;

        public readonly object Sync = new object();
        public Random Random = new Random();
        /// <summary>currentStatus of each module in the health answer ("ok", "down", "maintenance").</summary>
        public Dictionary<string, string> ModuleStatus = new Dictionary<string, string> { { "v6", "ok" }, { "generic", "ok" } };
        /// <summary>Status of the installed version ("latest", "upgradeAvailable", "deprecated"); null works it out from LatestVersion.</summary>
        public string InstalledVersionStatus;
        /// <summary>The latest front end version; null takes the installed one as the latest.</summary>
        public string LatestVersion;
        public TimeSpan CounterWindow;
        /// <summary>How long the SQS credentials a sign-in hands out last.</summary>
        public TimeSpan SqsLifetime = TimeSpan.FromHours(1);
        /// <summary>Where SQS queue URLs point (the server's own address).</summary>
        public string BaseUrl = "";

        public readonly JObject Seed;
        public readonly List<Account> Accounts = new List<Account>();
        public readonly Dictionary<string, Club> Clubs = new Dictionary<string, Club>();
        /// <summary>idToken handed out in PAuth -> club id.</summary>
        public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
        /// <summary>Facebook access token -> Facebook user id, learnt where the game sends both.</summary>
        public readonly Dictionary<string, string> FacebookTokens = new Dictionary<string, string>();
        public readonly List<Challenge> Challenges = new List<Challenge>();
        public readonly List<Claim> Claims = new List<Claim>();
        public readonly List<JObject> Transactions = new List<JObject>();
        /// <summary>SQS queue name -> its messages.</summary>
        public readonly Dictionary<string, List<SqsMessage>> Queues = new Dictionary<string, List<SqsMessage>>();
        public readonly List<RlTeamData> Teams = new List<RlTeamData>();
        public readonly List<Player> Players = new List<Player>();
        public readonly List<Match> Matches = new List<Match>();
        public readonly Round Previous, Current;

        readonly Dictionary<string, Player> playerById = new Dictionary<string, Player>();
        readonly Dictionary<string, List<PointEvent>> events = new Dictionary<string, List<PointEvent>>();
        int counter;

        public State(string seedPath = null)
        {
            seedPath = seedPath ?? Path.Combine(Path.GetDirectoryName(typeof(State).Assembly.Location), "seed.json");
            Seed = JObject.Parse(File.ReadAllText(seedPath));
            CounterWindow = TimeSpan.FromHours((double)Seed["counterWindowHours"]);
            DateTime today = DateTime.Today;
            int n = (int)Seed["round"]["number"];
            Previous = new Round { Id = "pround-" + (n - 1), Number = n - 1, Start = today.AddDays(-8), End = today.AddDays(-1).AddSeconds(-1) };
            Current = new Round { Id = "pround-" + n, Number = n, Start = today.AddDays(-1), End = today.AddDays(8).AddSeconds(-1) };
            MakePlayers();
            MakeMatches(today);
            int b = 0;
            foreach (JObject s in Seed["clubs"])
            {
                MakeBot(s, b++);
            }
        }

        #region Seed generation

        void MakePlayers()
        {
            string[] firsts = Seed["firstNames"].ToObject<string[]>(), lasts = Seed["lastNames"].ToObject<string[]>(),
                nations = Seed["nationalities"].ToObject<string[]>(), hairs = Seed["hairColours"].ToObject<string[]>(), skins = Seed["skinColours"].ToObject<string[]>();
            var ranges = new Dictionary<char, int[]> { { 'G', new[] { 150, 700 } }, { 'D', new[] { 100, 900 } }, { 'M', new[] { 150, 1200 } }, { 'F', new[] { 200, 1500 } } };
            int i = 0;
            foreach (JObject league in Seed["leagues"])
            {
                foreach (JObject t in league["teams"])
                {
                    var team = new RlTeamData { Id = "rlt" + (Teams.Count + 1).ToString("00"), Name = (string)t["name"], Nickname = (string)t["nickname"], LeagueId = (string)league["id"], Kit = Teams.Count % 4, Colours = t["colours"].ToObject<string[]>() };
                    Teams.Add(team);
                    foreach (char pos in "GDDMMFF")
                    {
                        var r = new Random(i * 7919 + 1);
                        var p = new Player
                        {
                            Id = "rlp" + (i + 1).ToString("000"), First = firsts[i % firsts.Length], Last = lasts[(i / firsts.Length * 27 + i) % lasts.Length],
                            Position = pos.ToString(), TeamId = team.Id, Nationality = nations[r.Next(nations.Length)],
                            Dob = new DateTime(1988 + r.Next(16), 1 + r.Next(12), 1 + r.Next(28)).ToString("yyyy-MM-dd"),
                            Price = r.Next(ranges[pos][0], ranges[pos][1]) * 10000, Hair = r.Next(6), FacialHair = r.Next(4),
                            HairColour = hairs[r.Next(hairs.Length)], SkinColour = skins[r.Next(skins.Length)],
                            Shirt = pos == 'G' ? 1 : pos == 'D' ? 2 + r.Next(4) : pos == 'M' ? 6 + r.Next(5) : 9 + r.Next(3) * 2
                        };
                        if (i % 10 == 9)
                        {
                            // Stars cost coins as well as money.
                            p.CoinsPrice = 10 * (1 + r.Next(3));
                            p.Price += 5000000;
                        }
                        Players.Add(p);
                        playerById[p.Id] = p;
                        events[p.Id] = new List<PointEvent>();
                        i++;
                    }
                }
            }
        }

        /// <summary>A match a day in each league from 8 days ago to 7 days ahead; those over get scores and points.</summary>
        void MakeMatches(DateTime today)
        {
            DateTime now = DateTime.Now;
            var leagues = Teams.GroupBy(t => t.LeagueId).ToList();
            for (int d = -8; d <= 7; d++)
            {
                for (int li = 0; li < leagues.Count; li++)
                {
                    var ts = leagues[li].ToList();
                    int k = (d + 30) % ts.Count;
                    var r = new Random(Hash("match/" + d + "/" + li));
                    var m = new Match { Id = "rlm" + (Matches.Count + 1).ToString("000"), LeagueId = leagues[li].Key, Team1 = ts[k].Id, Team2 = ts[(k + 1) % ts.Count].Id, When = today.AddDays(d).AddHours(13 + 2 * (li % 4)), Score1 = r.Next(4), Score2 = r.Next(4) };
                    if (m.When.AddHours(2) <= now)
                    {
                        m.Status = "closed";
                        AddEvents(m, m.Team1, m.Score1, m.Score2, m.Team2, r);
                        AddEvents(m, m.Team2, m.Score2, m.Score1, m.Team1, r);
                    }
                    else if (m.When <= now)
                    {
                        m.Status = "2nd_half";
                    }
                    else
                    {
                        m.Status = "not_started";
                        m.Score1 = m.Score2 = 0;
                    }
                    Matches.Add(m);
                }
            }
        }

        void AddEvents(Match m, string teamId, int scored, int conceded, string oppId, Random r)
        {
            string vs = " vs " + Teams.First(t => t.Id == oppId).Nickname;
            var squad = Players.Where(p => p.TeamId == teamId).ToList();
            foreach (var p in squad)
            {
                AddEvent(m, p, 9, "Started" + vs);
                if (r.Next(100) < 85)
                    AddEvent(m, p, 19, "Played 60 minutes" + vs);
                if (r.Next(100) < 12)
                    AddEvent(m, p, 15, "Yellow card" + vs);
                else if (r.Next(100) < 2)
                    AddEvent(m, p, 17, "Red card" + vs);
                if (p.Position == "G" || p.Position == "D")
                {
                    bool g = p.Position == "G";
                    if (conceded == 0)
                        AddEvent(m, p, g ? 5 : 6, "Clean sheet" + vs);
                    else if (conceded >= 2)
                        AddEvent(m, p, g ? 13 : 14, conceded + " goals conceded" + vs, -(conceded / 2));
                }
                if (p.Position == "G")
                {
                    int saves = r.Next(7);
                    if (saves >= 3)
                        AddEvent(m, p, 11, saves + " saves" + vs, saves / 3);
                }
                if (p.Position == "D" && r.Next(100) < 3)
                    AddEvent(m, p, 18, "Own goal" + vs);
            }
            var outfield = squad.Where(p => p.Position != "G").ToList();
            var goals = new Dictionary<string, int>();
            for (int i = 0; i < scored; i++)
            {
                var weighted = outfield.SelectMany(p => Enumerable.Repeat(p, p.Position == "F" ? 3 : p.Position == "M" ? 2 : 1)).ToList();
                var scorer = weighted[r.Next(weighted.Count)];
                AddEvent(m, scorer, "GDMF".IndexOf(scorer.Position) + 1, "Goal" + vs);
                goals[scorer.Id] = goals.TryGetValue(scorer.Id, out int n) ? n + 1 : 1;
                if (goals[scorer.Id] == 3)
                    AddEvent(m, scorer, 7, "Hat-trick" + vs);
                var others = outfield.Where(p => p != scorer).ToList();
                if (r.Next(100) < 70 && others.Count > 0)
                    AddEvent(m, others[r.Next(others.Count)], 8, "Assist" + vs);
            }
        }

        void AddEvent(Match m, Player p, int category, string description, int? points = null)
        {
            var list = events[p.Id];
            list.Add(new PointEvent { Id = m.Id + "-" + p.Id + "-" + list.Count, PlayerId = p.Id, MatchId = m.Id, Description = description, Category = category, Points = points ?? (int)Seed["points"][category.ToString()], When = m.When });
        }

        /// <summary>The other managers, with finished teams picked from the player list.</summary>
        void MakeBot(JObject s, int index)
        {
            var c = NewClub("", (string)s["facebookId"]);
            c.Name = (string)s["name"];
            c.Manager = (string)s["manager"];
            c.ManagerLevel = (int)s["level"];
            c.SeasonBase = (int)s["seasonPoints"];
            c.RoundsPlayed = (int)s["rounds"] + 1;
            for (int i = 0; i < 7; i++)
                c.PerkLevels[i] = (int)s["perkLevel"];
            ApplyPerkCounters(c);
            FillTeam(c, index);
        }

        /// <summary>A finished team picked from the player list (tests give their clubs one too).</summary>
        public void FillTeam(Club c, int index)
        {
            c.Team.FormationId = FormationIdOf(index % 2 == 0 ? "4-4-2" : "4-3-3");
            var r = new Random(index + 1);
            var shuffled = Players.Where(p => p.CoinsPrice == 0).OrderBy(p => r.Next()).ToList();
            for (int pos = 1; pos <= 12; pos++)
            {
                string type = pos == 12 ? "M" : SlotType(c.Team.FormationId, pos);
                c.Team.Slots[pos] = shuffled.First(p => p.Position == type && !c.Team.Slots.ContainsValue(p.Id)).Id;
            }
            c.Team.Captain = c.Team.Slots.Where(kv => kv.Key <= 11).OrderByDescending(kv => "GDMF".IndexOf(playerById[kv.Value].Position)).First().Value;
            c.SetupFinished = true;
        }

        #endregion

        #region Helpers

        public static string Fmt(DateTime t)
        {
            return t.ToString(DateFormat);
        }

        static int Hash(string s)
        {
            int h = 17;
            foreach (char ch in s)
                h = unchecked(h * 31 + ch);
            return h & 0x7fffffff;
        }

        static string Hex(byte[] bytes)
        {
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        public static string Md5Hex(string text)
        {
            return Md5Hex(Encoding.UTF8.GetBytes(text));
        }

        public static string Md5Hex(byte[] bytes)
        {
            return Hex(MD5.HashData(bytes));
        }

        /// <summary>The key and IV that AESEncryption derives from its passphrase.</summary>
        static readonly byte[] KeyIv = Rfc2898DeriveBytes.Pbkdf2(SHA256.HashData(Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER")), new byte[8], 1000, HashAlgorithmName.SHA1, 48);

        /// <summary>Reads a text the game sent through AESEncryption.EncryptText (same passphrase, derivation and cipher).</summary>
        public static string Decrypt(string text)
        {
            try
            {
                using (var aes = Aes.Create())
                {
                    aes.Key = KeyIv.Take(32).ToArray();
                    return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), KeyIv.Skip(32).ToArray()));
                }
            }
            catch (Exception)
            {
                throw new ApiError(400, BadRequest, "Unreadable encrypted field");
            }
        }

        /// <summary>A text as the game sends it through AESEncryption.EncryptText (a password set on the web site).</summary>
        public static string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = KeyIv.Take(32).ToArray();
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), KeyIv.Skip(32).ToArray()));
            }
        }

        static string S(JObject j, string key)
        {
            var t = j[key];
            return t == null || t.Type == JTokenType.Null ? "" : t.ToString().Trim();
        }

        static int I(JObject j, string key, int fallback)
        {
            var t = j[key];
            return t != null && int.TryParse(t.ToString(), out int v) ? v : fallback;
        }

        static ApiError Bad(int code, string message, string field = "")
        {
            return new ApiError(400, code, message, field);
        }

        string NewId(string prefix)
        {
            return prefix + "-" + (++counter).ToString("0000") + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        static JObject Pic(string path)
        {
            return new JObject { ["url"] = Host + "/pics/" + path + ".png" };
        }

        static IEnumerable<T> Page<T>(IEnumerable<T> list, JObject j)
        {
            var paging = j["paging"] as JObject ?? new JObject();
            return list.Skip(Math.Max(0, I(paging, "offset", 0))).Take(Math.Max(0, I(paging, "limit", 25)));
        }

        public Club FindClub(string id)
        {
            return id != null && Clubs.TryGetValue(id, out Club c) ? c : null;
        }

        /// <summary>The account signed up with this email (not a Facebook-only one), whatever its case.</summary>
        public Account AccountByEmail(string email)
        {
            return Accounts.FirstOrDefault(x => x.Email != "" && string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        public Club ClubByEmail(string email)
        {
            var a = Accounts.FirstOrDefault(x => string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase));
            return a == null ? null : Clubs[a.ClubId];
        }

        public Club CallerOf(string idToken)
        {
            if (idToken != null && Tokens.TryGetValue(idToken, out string id))
                return Clubs[id];
            throw new ApiError(401, NotSignedIn, "Not signed in");
        }

        public Player PlayerById(string id)
        {
            return id != null && playerById.TryGetValue(id, out Player p) ? p : throw new ApiError(404, NotFound, "No such player");
        }

        public Round RoundById(string id)
        {
            return id == Previous.Id || id == "previous" ? Previous : Current;
        }

        string LeagueName(string id)
        {
            return (string)Seed["leagues"].First(l => (string)l["id"] == id)["name"];
        }

        RlTeamData RlTeam(string id)
        {
            return Teams.First(t => t.Id == id);
        }

        #endregion

        #region Perks, formations and points

        public int PerkValue(int perk, int level, string field)
        {
            var v = Seed["perks"][perk]["values"][field];
            return v == null ? 0 : (int)v[level - 1];
        }

        int PerkValue(Club c, int perk, string field)
        {
            return PerkValue(perk, c.PerkLevels[perk], field);
        }

        public int MaxTeamSize(Club c)
        {
            return PerkValue(c, 2, "maxTeamSize");
        }

        public int DiscountRate(Club c)
        {
            return PerkValue(c, 6, "discountRate");
        }

        static string PerkId(int perk, int level)
        {
            return "pperk-" + (perk + 1) + "-" + level;
        }

        /// <summary>Gives the counters the full allowance of the club's perk levels (a new round or a new club).</summary>
        void ApplyPerkCounters(Club c)
        {
            c.Subs = PerkValue(c, 0, "maxSubsPerRound");
            c.Transfers = PerkValue(c, 1, "maxTransfersPerRound");
            c.Challenges = PerkValue(c, 5, "maxChallengesPerRound") + c.FreeChallenges;
        }

        string FormationText(string id)
        {
            return (string)Seed["formations"].First(f => (string)f["id"] == id)["text"];
        }

        string FormationIdOf(string text)
        {
            return (string)Seed["formations"].First(f => (string)f["text"] == text)["id"];
        }

        /// <summary>"G", "D", "M" or "F" for a starting slot under the formation; "" for the bench.</summary>
        public string SlotType(string formationId, int pos)
        {
            if (pos > 11)
                return "";
            if (pos == 1)
                return "G";
            int[] lines = FormationText(formationId).Split('-').Select(int.Parse).ToArray();
            int i = pos - 2;
            return i < lines[0] ? "D" : i < lines[0] + lines[1] ? "M" : "F";
        }

        static bool Complete(Team t)
        {
            return Enumerable.Range(1, 11).All(t.Slots.ContainsKey);
        }

        bool HasCaptain(Team t)
        {
            return t.Captain != "" && t.Slots.ContainsValue(t.Captain);
        }

        List<PointEvent> PlayerEvents(string playerId, Round r)
        {
            return events[playerId].Where(e => e.When >= r.Start && e.When <= r.End).ToList();
        }

        int PlayerPoints(string playerId, Round r)
        {
            return PlayerEvents(playerId, r).Sum(e => e.Points);
        }

        /// <summary>The starting eleven's points in the round, the captain's counted twice.</summary>
        public int TeamPoints(Team t, Round r)
        {
            return t.Slots.Where(kv => kv.Key <= 11).Sum(kv => PlayerPoints(kv.Value, r) * (kv.Value == t.Captain ? 2 : 1));
        }

        public int RoundPoints(Club c)
        {
            return TeamPoints(c.Team, Current);
        }

        public int SeasonPoints(Club c)
        {
            return c.SeasonBase + RoundPoints(c);
        }

        int TeamValue(Team t)
        {
            return t.Slots.Values.Sum(id => playerById[id].Price);
        }

        #endregion

        #region JSON in the game's classes

        JObject RlTeamJson(RlTeamData t)
        {
            return new JObject
            {
                ["id"] = t.Id, ["name"] = t.Name, ["kitType"] = t.Kit, ["nickname"] = t.Nickname,
                ["primaryColour"] = t.Colours[0], ["secondaryColour"] = t.Colours[1], ["collorColour"] = t.Colours[1], ["badgeColour"] = t.Colours[0],
                ["sleeveBorderOuterColour"] = t.Colours[1], ["sleeveBorderInnerColour"] = t.Colours[0]
            };
        }

        /// <summary>RlPlayer; statistics only when asked for, so lists make the game fetch them.</summary>
        public JObject RlPlayerJson(Player p, Club viewer, bool statistics)
        {
            var t = RlTeam(p.TeamId);
            var o = new JObject
            {
                ["id"] = p.Id, ["name"] = p.First + " " + p.Last, ["rlPosition"] = p.Position, ["shortNickname"] = p.Last, ["longNickname"] = p.First + " " + p.Last,
                ["firstName"] = p.First, ["lastName"] = p.Last, ["DOB"] = p.Dob, ["nationality"] = p.Nationality, ["isActive"] = true,
                ["isPurchased"] = viewer != null && viewer.Team.Slots.ContainsValue(p.Id), ["price"] = p.Price, ["coinsPrice"] = p.CoinsPrice,
                ["shirtNumber"] = p.Shirt, ["hairType"] = p.Hair, ["facialHairType"] = p.FacialHair, ["hairColour"] = p.HairColour, ["skinColour"] = p.SkinColour,
                ["rlTeam"] = RlTeamJson(t), ["rlLeague"] = new JObject { ["id"] = t.LeagueId, ["name"] = LeagueName(t.LeagueId) }
            };
            if (statistics)
            {
                var es = events[p.Id];
                var r = new Random(Hash(p.Id));
                int goals = es.Count(e => e.Category >= 1 && e.Category <= 4), played = es.Count(e => e.Category == 9);
                int shooter = p.Position == "G" ? 0 : 1, on = goals + shooter * r.Next(played * 2 + 1), off = shooter * r.Next(played * 2 + 1), blocked = shooter * r.Next(played + 1);
                o["statistics"] = new JObject
                {
                    ["cardsGiven"] = es.Count(e => e.Category == 15 || e.Category == 17), ["offsides"] = p.Position == "F" ? r.Next(played + 1) : 0,
                    ["shotsOnGoal"] = on, ["shotsOffGoal"] = off, ["shotsBlocked"] = blocked, ["assists"] = es.Count(e => e.Category == 8),
                    ["goalsByHead"] = goals / 3, ["substitutedIn"] = 0, ["substitutedOut"] = played - es.Count(e => e.Category == 19),
                    ["goalAttempts"] = on + off + blocked, ["cornerKicks"] = p.Position == "G" ? 0 : r.Next(played + 1), ["ownGoals"] = es.Count(e => e.Category == 18),
                    ["goalsScored"] = goals, ["matchesPlayed"] = played
                };
            }
            return o;
        }

        JArray FormationsJson(Club owner, Team t)
        {
            return new JArray(Seed["formations"].Select(f => new JObject
            {
                ["id"] = f["id"], ["text"] = f["text"],
                ["state"] = (string)f["id"] == t.FormationId ? "current" : (int)f["level"] <= owner.PerkLevels[2] ? "available" : "locked"
            }));
        }

        /// <summary>PTeam: the filled slots in position order, with each player's points in the round.</summary>
        JObject TeamJson(Club owner, Team t, Club viewer, Round round, bool snapshot)
        {
            var players = t.Slots.OrderBy(kv => kv.Key).Select(kv => new JObject
            {
                ["id"] = "pp-" + kv.Value, ["pPosition"] = kv.Key,
                ["avgPointsPerRound"] = (PlayerPoints(kv.Value, Previous) + PlayerPoints(kv.Value, Current)) / 2,
                ["isCaptain"] = kv.Value == t.Captain, ["isSold"] = snapshot && !owner.Team.Slots.ContainsValue(kv.Value),
                ["rlPlayer"] = RlPlayerJson(playerById[kv.Value], viewer, false),
                ["challengePoints"] = new JArray(PlayerEvents(kv.Value, round).Select(e => new JObject { ["id"] = e.Id, ["description"] = e.Description, ["category"] = e.Category, ["points"] = e.Points }))
            });
            return new JObject
            {
                ["id"] = "pt-" + owner.Id, ["pCaptainId"] = t.Captain == "" ? "" : "pp-" + t.Captain, ["pPlayers"] = new JArray(players),
                ["pFormations"] = FormationsJson(owner, t), ["pFormationId"] = t.FormationId
            };
        }

        JObject Incentives(Club c)
        {
            int per = (int)Seed["invites"]["perFreeChallenge"], max = (int)Seed["invites"]["maxFreeChallenges"];
            bool reached = c.FreeChallenges >= max;
            return new JObject
            {
                ["invitesThisRound"] = c.Invited.Count, ["freeChallengesThisRound"] = c.FreeChallenges,
                ["invitesToNextFreeChallenge"] = reached ? 0 : per - c.Invited.Count % per, ["freeChallengesLimitReached"] = reached
            };
        }

        /// <summary>PPerformance; without the real figures challengesWonThisSeason is -1, as the game expects of a club not read for its stats.</summary>
        JObject Performance(Club c, bool real)
        {
            var o = new JObject { ["pRoundPoints"] = 0, ["pSeasonPoints"] = 0, ["challengesDrawnThisSeason"] = 0, ["challengesLostThisSeason"] = 0, ["challengesWonThisSeason"] = -1,
                ["pRoundHighScore"] = 0, ["pSeasonHighScore"] = 0, ["pRoundAverageScore"] = 0, ["pSeasonAverageScore"] = 0 };
            if (!real)
                return o;
            int won = 0, drawn = 0, lost = 0;
            foreach (var ch in Challenges.Where(x => x.RoundId == Previous.Id && (x.ChallengerId == c.Id || x.ChallengedId == c.Id)))
            {
                bool mine = ch.ChallengerId == c.Id;
                int a = TeamPoints(mine ? ch.ChallengerTeam : ch.ChallengedTeam, Previous), b = TeamPoints(mine ? ch.ChallengedTeam : ch.ChallengerTeam, Previous);
                if (a > b) won++; else if (a == b) drawn++; else lost++;
            }
            var named = Clubs.Values.Where(x => x.Name != "").DefaultIfEmpty(c).ToList();
            o["pRoundPoints"] = RoundPoints(c);
            o["pSeasonPoints"] = SeasonPoints(c);
            o["challengesWonThisSeason"] = won;
            o["challengesDrawnThisSeason"] = drawn;
            o["challengesLostThisSeason"] = lost;
            o["pRoundHighScore"] = named.Max(RoundPoints);
            o["pSeasonHighScore"] = named.Max(SeasonPoints);
            o["pRoundAverageScore"] = (int)named.Average(RoundPoints);
            o["pSeasonAverageScore"] = (int)named.Average(SeasonPoints);
            return o;
        }

        /// <summary>PClub as the viewer sees it; team is the club's own line-up unless a challenge's copy is given.</summary>
        public JObject ClubJson(Club c, Club viewer, bool withTeam, bool performance = false, Team team = null, Round round = null)
        {
            var o = new JObject
            {
                ["identityId"] = c.Id, ["name"] = c.Name, ["pManagerName"] = c.Manager, ["email"] = viewer == c ? c.Email : "", ["pLocationId"] = c.Location,
                ["facebookId"] = c.FacebookId, ["pSeasonPoints"] = SeasonPoints(c), ["pRoundPoints"] = RoundPoints(c), ["pManagerLevel"] = c.ManagerLevel,
                ["maximumTeamSize"] = MaxTeamSize(c), ["discountRate"] = DiscountRate(c), ["remainingChallenges"] = c.Challenges,
                ["remainingSubstitutions"] = c.Subs, ["pFinancialBalance"] = c.Money, ["pCoinsBalance"] = c.Coins, ["remainingWheelSpins"] = c.Spins,
                ["remainingFreeSpins"] = c.FreeSpins, ["remainingTransfers"] = c.Transfers, ["pChallengeCost"] = c.ChallengeCost, ["isActive"] = true,
                ["isSetupFinished"] = c.SetupFinished, ["isTeamValid"] = Complete(c.Team) && HasCaptain(c.Team), ["canSetupBeFinished"] = Complete(c.Team),
                ["removeAds"] = c.RemoveAds, ["acceptedTerms"] = c.Name != ""
            };
            for (int i = 0; i < 7; i++)
                o["pPerk" + (i + 1)] = new JObject { ["id"] = PerkId(i, c.PerkLevels[i]) };
            if (withTeam)
                o["pTeams"] = new JArray(TeamJson(c, team ?? c.Team, viewer, round ?? Current, team != null));
            o["pic"] = Pic("clubs/" + c.Id);
            o["incentivizedInvites"] = Incentives(c);
            o["performance"] = Performance(c, performance);
            return o;
        }

        /// <summary>PChallenger: a club the viewer may challenge.</summary>
        JObject ChallengerJson(Club c, Club viewer)
        {
            return new JObject
            {
                ["pClubId"] = c.Id, ["pClubName"] = c.Name, ["pManagerName"] = c.Manager, ["facebookId"] = c.FacebookId, ["facebookName"] = c.FacebookId == "" ? "" : c.Manager,
                ["pManagerLevel"] = c.ManagerLevel, ["pSeasonPoints"] = SeasonPoints(c), ["pic"] = Pic("clubs/" + c.Id),
                ["club"] = ClubJson(c, viewer, false), ["canBeChallenged"] = WhyNotChallenge(viewer, c) == null
            };
        }

        TimeSpan CounterLeft(Challenge ch)
        {
            if (ch.Countered || ch.RoundId != Current.Id)
                return TimeSpan.Zero;
            var end = ch.Created + CounterWindow < Current.End ? ch.Created + CounterWindow : Current.End;
            var left = end - DateTime.Now;
            return left > TimeSpan.Zero ? TimeSpan.FromSeconds(Math.Floor(left.TotalSeconds)) : TimeSpan.Zero;
        }

        /// <summary>PChallenge from the viewer's side: thisClub is the viewer's, opponentClub the other one.</summary>
        public JObject ChallengeJson(Challenge ch, Club viewer, bool teams)
        {
            bool isChallenger = ch.ChallengerId == viewer.Id;
            var round = RoundById(ch.RoundId);
            Func<bool, JObject> side = challenger =>
            {
                var c = Clubs[challenger ? ch.ChallengerId : ch.ChallengedId];
                var t = challenger ? ch.ChallengerTeam : ch.ChallengedTeam;
                return new JObject { ["identityId"] = c.Id, ["totalPoints"] = TeamPoints(t, round), ["pClub"] = ClubJson(c, viewer, teams, false, t, round) };
            };
            return new JObject
            {
                ["id"] = ch.Id, ["pRoundId"] = ch.RoundId, ["dateCreated"] = Fmt(ch.Created), ["timeRemainingForCounterChallenge"] = CounterLeft(ch).ToString("c"),
                ["state"] = round == Current ? 0 : 1, ["source"] = 1, ["challengedFacebookId"] = 0, ["isCountered"] = ch.Countered, ["isChallenger"] = isChallenger,
                ["isStarted"] = true, ["thisClub"] = side(isChallenger), ["opponentClub"] = side(!isChallenger)
            };
        }

        #endregion

        #region Accounts and clubs

        Club NewClub(string email, string facebookId)
        {
            var s = Seed["newClub"];
            var c = new Club { Id = NewId("pclub"), Email = email ?? "", FacebookId = facebookId ?? "", Money = (int)s["money"], Coins = (int)s["coins"], Spins = (int)s["spins"], FreeSpins = (int)s["freeSpins"], ChallengeCost = (int)s["challengeCost"] };
            ApplyPerkCounters(c);
            Clubs[c.Id] = c;
            Queues[QueueName(c)] = new List<SqsMessage>();
            return c;
        }

        Account NewAccount(string email, string password, string facebookId)
        {
            var a = new Account { Email = email, Password = password, FacebookId = facebookId, ClubId = NewClub(email, facebookId).Id };
            Accounts.Add(a);
            return a;
        }

        public static string QueueName(Club c)
        {
            return "club-" + c.Id;
        }

        /// <summary>PAuth with a fresh idToken and SQS credentials for the club's queue, good for an hour.</summary>
        JObject Auth(Account a, string provider)
        {
            string token = "idt-" + Guid.NewGuid().ToString("N");
            Tokens[token] = a.ClubId;
            // The sqsCredentials are random strings that nothing in this stub checks. SQS accepts
            // only credentials AWS has issued, used to sign each request.
            return new JObject
            {
                ["email"] = a.Email, ["emailVerified"] = "false", ["providerId"] = provider, ["providerData"] = "", ["identityId"] = a.ClubId, ["pClubId"] = a.ClubId,
                ["idToken"] = token, ["encPw"] = "", ["fbId"] = a.FacebookId,
                ["sqsCredentials"] = new JObject
                {
                    ["expiration"] = Fmt(DateTime.Now + SqsLifetime), ["accessKeyId"] = "AKIA" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(),
                    ["secretAccessKey"] = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8), ["sessionToken"] = "sst-" + Guid.NewGuid().ToString("N"),
                    ["queueName"] = QueueName(Clubs[a.ClubId])
                }
            };
        }

        static bool ValidEmail(string email)
        {
            return Regex.IsMatch(email, @"^[^@\s""\\]+@[^@\s""\\]+\.[^@\s""\\]+$");
        }

        /// <summary>The Facebook user id behind a token: the id sent beside it, one learnt before, the part after a last '|', or one derived from the token.</summary>
        string FacebookIdFor(string token, string given)
        {
            if (given != "")
                return FacebookTokens[token] = given;
            if (FacebookTokens.TryGetValue(token, out string known))
                return known;
            int bar = token.LastIndexOf('|');
            return bar >= 0 && bar < token.Length - 1 ? token.Substring(bar + 1) : "fb" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(token))).Substring(0, 15);
        }

        public JObject Register(JObject j)
        {
            string email = S(j, "email"), password = S(j, "password");
            if (!ValidEmail(email))
                throw Bad(InvalidEmail, "invalid email address", "email");
            if ((password == "" ? "" : Decrypt(password)).Length < 6)
                throw Bad(WeakPass, "Password too weak", "password");
            if (ClubByEmail(email) != null)
                throw Bad(EmailExists, "user_exists", "email");
            return Auth(NewAccount(email, password, ""), "password");
        }

        public JObject Login(JObject j)
        {
            if (S(j, "authProviderId") == "facebook")
            {
                string token = S(j, "socialProviderToken") == "" ? "" : Decrypt(S(j, "socialProviderToken"));
                if (token == "")
                    throw new ApiError(401, ExpiredToken, "failed_FB", "socialProviderToken");
                string fbId = FacebookIdFor(token, S(j, "socialProviderId") != "" ? S(j, "socialProviderId") : S(j, "facebookId"));
                var fa = Accounts.FirstOrDefault(x => x.FacebookId == fbId) ?? NewAccount("", "", fbId);
                return Auth(fa, "facebook");
            }
            var a = AccountByEmail(S(j, "email"));
            if (a == null)
                throw new ApiError(401, InvalidEmail, "invalid_request", "email");
            if (a.Password == "" || a.Password != S(j, "password"))
                throw new ApiError(401, WrongPass, "invalid_user_passwoard", "password");
            return Auth(a, "password");
        }

        /// <summary>Joins a Facebook id to the email account named by the credentials; the club answers with its figures, as the profile shows them.</summary>
        public JObject Join(JObject j)
        {
            var a = AccountByEmail(S(j, "email"));
            if (a == null || a.Password == "" || a.Password != S(j, "password"))
                throw new ApiError(401, WrongPass, "invalid_user_passwoard", "password");
            string fbId = FacebookIdFor(Decrypt(S(j, "socialProviderToken")), S(j, "socialProviderId"));
            var club = Clubs[a.ClubId];
            foreach (var other in Clubs.Values.Where(c => c != club && c.FacebookId == fbId).ToList())
            {
                // A Facebook sign-in that never named its club gives its id up; a real club keeps it.
                if (other.Name != "")
                    throw Bad(FacebookInUse, "This Facebook account is joined to another club", "socialProviderId");
                other.FacebookId = "";
                Accounts.Where(x => x.ClubId == other.Id).ToList().ForEach(x => x.FacebookId = "");
            }
            a.FacebookId = club.FacebookId = fbId;
            return ClubJson(club, club, true, true);
        }

        List<JObject> NameErrors(string field, string value, Club self)
        {
            var errors = new List<JObject>();
            bool club = field == "pClubName";
            if (value.Length < 3 || value.Length > 20 || !Regex.IsMatch(value, @"^[\p{L}\p{N} '\-_.]+$"))
                errors.Add(ErrorJson(new ApiError(400, NameInvalid, (club ? "Club" : "Manager") + " names are 3 to 20 letters, digits and spaces", field)));
            else if (Clubs.Values.Any(c => c != self && string.Equals(club ? c.Name : c.Manager, value, StringComparison.OrdinalIgnoreCase)))
                errors.Add(ErrorJson(new ApiError(400, NameTaken, "That name is taken", field)));
            return errors;
        }

        /// <summary>UserRegisterErrors for the name fields in the body; empty lists mean the names are free.</summary>
        public JObject ValidateNames(JObject j, Club self)
        {
            var clubErrors = j["pClubName"] != null ? NameErrors("pClubName", S(j, "pClubName"), self) : new List<JObject>();
            var managerErrors = j["pManagerName"] != null ? NameErrors("pManagerName", S(j, "pManagerName"), self) : new List<JObject>();
            return new JObject { ["validationErrors"] = new JObject { ["pClubNameErrors"] = new JArray(clubErrors), ["pManagerNameErrors"] = new JArray(managerErrors) } };
        }

        public static JObject ErrorJson(ApiError e)
        {
            return new JObject
            {
                ["httpStatus"] = e.Status, ["errorTypeCode"] = e.Status, ["errorCode"] = e.Code, ["errorTypeDescription"] = e.Status == 401 ? "Unauthorized" : e.Status == 404 ? "Not Found" : "Bad Request",
                ["field"] = e.Field, ["shortDescription"] = e.Message, ["developerDescription"] = e.Message, ["requestId"] = Guid.NewGuid().ToString("N")
            };
        }

        public JObject CreateClub(Club c, JObject j)
        {
            string name = S(j, "pClubName"), manager = S(j, "pManagerName"), email = S(j, "email"), fbId = S(j, "facebookId");
            var errors = NameErrors("pClubName", name, c).Concat(NameErrors("pManagerName", manager, c)).ToList();
            if (errors.Count > 0)
                throw Bad((int)errors[0]["errorCode"], (string)errors[0]["shortDescription"], (string)errors[0]["field"]);
            c.Name = name;
            c.Manager = manager;
            c.Location = S(j, "pLocation");
            if (c.Email == "" && ValidEmail(email))
                c.Email = email;
            if (c.FacebookId == "" && fbId != "" && !Clubs.Values.Any(x => x.FacebookId == fbId))
                c.FacebookId = fbId;
            return ClubJson(c, c, true);
        }

        /// <summary>Changes the club's email; the club answers with its figures, as the profile shows them.</summary>
        public JObject UpdateEmail(Club c, JObject j)
        {
            string email = S(j, "email");
            if (!ValidEmail(email))
                throw Bad(InvalidEmail, "invalid email address", "email");
            c.Email = email;
            return ClubJson(c, c, true, true);
        }

        public JObject GetClub(Club caller, string id, string expand)
        {
            var c = id == "default" ? caller : FindClub(id) ?? throw new ApiError(404, NotFound, "No such club");
            return ClubJson(c, caller, c == caller || expand.Contains("pTeams"), expand.Contains("performance"));
        }

        public JObject SearchClubs(Club caller, string query)
        {
            var found = query == "" ? new List<Club>() : Clubs.Values.Where(c => c != caller && c.Name != "" &&
                (c.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0 || c.Manager.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0 || string.Equals(c.Email, query, StringComparison.OrdinalIgnoreCase))).ToList();
            return new JObject { ["pClubs"] = new JArray(found.Select(c => ChallengerJson(c, caller))) };
        }

        public JObject RandomClubs(Club caller, int maximum)
        {
            var pool = Clubs.Values.Where(c => c != caller && c.Name != "" && c.SetupFinished).OrderBy(c => Random.Next()).Take(maximum);
            return new JObject { ["randomPClubs"] = new JArray(pool.Select(c => ChallengerJson(c, caller))) };
        }

        /// <summary>The caller's Facebook friends: every other club joined to a Facebook id.</summary>
        public JObject FacebookFriends(Club caller, JObject j)
        {
            if (S(j, "facebookToken") != "" && S(j, "facebookId") != "")
                FacebookTokens[S(j, "facebookToken")] = S(j, "facebookId");
            var friends = Clubs.Values.Where(c => c != caller && c.FacebookId != "" && c.Name != "").OrderBy(c => c.Name);
            return new JObject { ["facebookFriends"] = new JArray(Page(friends, j).Select(c => ChallengerJson(c, caller))) };
        }

        #endregion

        #region Team

        public JObject SetCaptain(Club c, JObject j)
        {
            string id = S(j, "rlPlayerId");
            if (!c.Team.Slots.ContainsValue(id))
                throw Bad(NotInTeam, "That player is not in your team", "rlPlayerId");
            c.Team.Captain = id;
            return TeamJson(c, c.Team, c, Current, false);
        }

        /// <summary>Moves the starters to the new formation, keeping each where its position still fits.</summary>
        public JObject SetFormation(Club c, JObject j)
        {
            string id = S(j, "pFormationId");
            var f = Seed["formations"].FirstOrDefault(x => (string)x["id"] == id) ?? throw Bad(FormationLocked, "No such formation", "pFormationId");
            if ((int)f["level"] > c.PerkLevels[2])
                throw Bad(FormationLocked, "Upgrade the training complex to use this formation", "pFormationId");
            var t = c.Team;
            t.FormationId = id;
            var starters = t.Slots.Where(kv => kv.Key <= 11).ToList();
            var placed = starters.Where(kv => playerById[kv.Value].Position == SlotType(id, kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value);
            var rest = new List<string>();
            foreach (var kv in starters.Where(kv => !placed.ContainsKey(kv.Key)).ToList())
            {
                int free = Enumerable.Range(1, 11).FirstOrDefault(p => !placed.ContainsKey(p) && SlotType(id, p) == playerById[kv.Value].Position);
                if (free > 0) placed[free] = kv.Value; else rest.Add(kv.Value);
            }
            foreach (string pid in rest)
                placed[Enumerable.Range(1, 11).First(p => !placed.ContainsKey(p))] = pid;
            starters.ForEach(kv => t.Slots.Remove(kv.Key));
            foreach (var kv in placed)
                t.Slots[kv.Key] = kv.Value;
            return TeamJson(c, t, c, Current, false);
        }

        /// <summary>Setup ends once eleven start and one of the team is captain.</summary>
        public JObject ValidateTeam(Club c)
        {
            if (!Complete(c.Team))
                throw Bad(TeamIncomplete, "Fill all eleven starting positions first");
            if (!HasCaptain(c.Team))
                throw Bad(NoCaptain, "Choose a captain first");
            c.SetupFinished = true;
            return TeamJson(c, c.Team, c, Current, false);
        }

        void CheckSlot(Club c, int pos, string playerId)
        {
            if (pos < 1 || pos > MaxTeamSize(c))
                throw Bad(SlotLocked, "That position is locked", "positionId");
            string type = SlotType(c.Team.FormationId, pos);
            if (playerId != null && type != "" && playerById[playerId].Position != type)
                throw Bad(WrongPosition, "That player does not play in this position", "positionId");
        }

        public JObject BuyPlayer(Club c, JObject j)
        {
            var p = PlayerById(S(j, "rlPlayerId"));
            int pos = I(j, "positionId", 0);
            CheckSlot(c, pos, p.Id);
            if (c.Team.Slots.ContainsValue(p.Id))
                throw Bad(SlotTaken, "That player is already in your team", "rlPlayerId");
            if (c.Team.Slots.ContainsKey(pos))
                throw Bad(SlotTaken, "That position is taken", "positionId");
            if (c.SetupFinished && c.Transfers <= 0)
                throw Bad(NoTransfers, "No transfers left this round");
            int cost = c.SetupFinished ? (int)((long)p.Price * (100 - DiscountRate(c)) / 100) : p.Price;
            if (c.Money < cost)
                throw Bad(NoMoney, "Not enough money");
            if (c.Coins < p.CoinsPrice)
                throw Bad(NoCoins, "Not enough coins");
            c.Money -= cost;
            c.Coins -= p.CoinsPrice;
            if (c.SetupFinished)
                c.Transfers--;
            c.Team.Slots[pos] = p.Id;
            return ClubJson(c, c, true);
        }

        /// <summary>Sells at full price (coins back too) during setup, afterwards at half plus the finance discount rate.</summary>
        public JObject SellPlayer(Club c, string playerId)
        {
            var p = PlayerById(playerId);
            if (!c.Team.Slots.ContainsValue(p.Id))
                throw Bad(NotInTeam, "That player is not in your team", "rlPlayerId");
            if (c.SetupFinished && c.Transfers <= 0)
                throw Bad(NoTransfers, "No transfers left this round");
            c.Money += c.SetupFinished ? (int)((long)p.Price * (50 + DiscountRate(c)) / 100) : p.Price;
            if (!c.SetupFinished)
                c.Coins += p.CoinsPrice;
            c.Team.Slots.Remove(c.Team.Slots.First(kv => kv.Value == p.Id).Key);
            if (c.Team.Captain == p.Id)
                c.Team.Captain = "";
            return ClubJson(c, c, true);
        }

        /// <summary>Moves a player to a position, swapping with the one there; after setup a move to or from the bench uses a substitution.</summary>
        public JObject Substitute(Club c, JObject j)
        {
            string source = S(j, "sourcePlayerId"), destination = S(j, "destinationPlayerId");
            int to = I(j, "destinationPosition", 0);
            var t = c.Team;
            if (!t.Slots.ContainsValue(source))
                throw Bad(NotInTeam, "That player is not in your team", "sourcePlayerId");
            int from = t.Slots.First(kv => kv.Value == source).Key;
            t.Slots.TryGetValue(to, out string there);
            if (destination != "" && there != destination)
                throw Bad(NotInTeam, "That player is not in that position", "destinationPlayerId");
            CheckSlot(c, to, source);
            if (there != null)
                CheckSlot(c, from, there);
            bool bench = from > 11 || to > 11;
            if (c.SetupFinished && c.Subs <= 0)
                throw Bad(NoSubstitutions, "No substitutions left this round");
            t.Slots.Remove(from);
            t.Slots[to] = source;
            if (there != null)
                t.Slots[from] = there;
            if (c.SetupFinished && bench)
                c.Subs--;
            return ClubJson(c, c, true);
        }

        #endregion

        #region Challenges

        /// <summary>Why the challenger may not challenge the other club now, or null when it may.</summary>
        string WhyNotChallenge(Club challenger, Club other)
        {
            if (other == null || other == challenger)
                return "You cannot challenge that club";
            if (!other.SetupFinished)
                return "That club has no team yet";
            if (Challenges.Any(x => x.RoundId == Current.Id && (x.ChallengerId == challenger.Id && x.ChallengedId == other.Id || x.ChallengerId == other.Id && x.ChallengedId == challenger.Id)))
                return "You already have a challenge with that club this round";
            return null;
        }

        /// <summary>
        /// Records a challenge with copies of both teams and puts a userNotification on the challenged
        /// club's queue. Charges nothing: the request path does that. Tests may call it (previousRound
        /// makes a finished challenge of the previous round, which has winnings).
        /// </summary>
        public Challenge CreateChallenge(Club challenger, Club challenged, bool previousRound = false)
        {
            var ch = new Challenge
            {
                Id = NewId("pch"), RoundId = previousRound ? Previous.Id : Current.Id, ChallengerId = challenger.Id, ChallengedId = challenged.Id,
                Created = previousRound ? Previous.Start.AddHours(12) : DateTime.Now, ChallengerTeam = challenger.Team.Copy(), ChallengedTeam = challenged.Team.Copy()
            };
            Challenges.Add(ch);
            if (!previousRound)
                Notify(challenged, "New challenge", challenger.Name + " (" + challenger.Manager + ") has challenged you!", ch);
            return ch;
        }

        /// <summary>Puts an ASQSMessage userNotification, opening the current challenges screen, on the club's queue.</summary>
        public void Notify(Club c, string title, string message, Challenge ch)
        {
            string id = Guid.NewGuid().ToString();
            var body = new JObject
            {
                ["messageType"] = "userNotification", ["messageId"] = id, ["receiptHandle"] = "",
                ["pNotification"] = new JObject { ["href"] = Host + "/v6/pchallenges/" + ch.Id, ["id"] = "pn-" + id.Substring(0, 8), ["title"] = title, ["message"] = message, ["screenId"] = 6 }
            };
            Queues[QueueName(c)].Add(new SqsMessage { Id = id, Body = body.ToString(Newtonsoft.Json.Formatting.None), VisibleAt = DateTime.MinValue });
        }

        public JObject Challenge(Club c, JObject j)
        {
            var other = FindClub(S(j, "challengedPClubId"));
            if (!c.SetupFinished)
                throw Bad(CannotChallenge, "Finish your team first");
            string why = WhyNotChallenge(c, other);
            if (why != null)
                throw Bad(CannotChallenge, why, "challengedPClubId");
            if (c.Challenges <= 0)
                throw Bad(NoChallenges, "No challenges left this round");
            if (c.Money < c.ChallengeCost)
                throw Bad(NoMoney, "Not enough money");
            c.Money -= c.ChallengeCost;
            c.Challenges--;
            return ChallengeJson(CreateChallenge(c, other), c, true);
        }

        Challenge FindChallenge(Club c, string id)
        {
            return Challenges.FirstOrDefault(x => x.Id == id && (x.ChallengerId == c.Id || x.ChallengedId == c.Id)) ?? throw new ApiError(404, NotFound, "No such challenge");
        }

        public JObject GetChallenge(Club c, string id)
        {
            return ChallengeJson(FindChallenge(c, id), c, true);
        }

        /// <summary>The challenged club takes the challenge up with its current team, within the counter window.</summary>
        public JObject Counter(Club c, string id)
        {
            var ch = FindChallenge(c, id);
            if (ch.ChallengedId != c.Id || ch.Countered || CounterLeft(ch) <= TimeSpan.Zero)
                throw Bad(CannotCounter, "This challenge can no longer be countered");
            if (c.Money < c.ChallengeCost)
                throw Bad(NoMoney, "Not enough money");
            c.Money -= c.ChallengeCost;
            ch.Countered = true;
            ch.ChallengedTeam = c.Team.Copy();
            Notify(Clubs[ch.ChallengerId], "Challenge countered", c.Name + " (" + c.Manager + ") has countered your challenge!", ch);
            return ChallengeJson(ch, c, true);
        }

        public JObject SearchChallenges(Club c, JObject j)
        {
            var filter = j["filter"] as JObject ?? new JObject();
            string clubId = S(filter, "pClubId"), roundId = S(filter, "pRoundId");
            var club = clubId == "" || clubId == "default" ? c : FindClub(clubId) ?? c;
            roundId = roundId == "previous" ? Previous.Id : roundId == "current" || roundId == "" ? Current.Id : roundId;
            var list = Challenges.Where(x => x.RoundId == roundId && (x.ChallengerId == club.Id || x.ChallengedId == club.Id)).OrderByDescending(x => x.Created);
            return new JObject { ["pChallenges"] = new JArray(Page(list, j).Select(x => ChallengeJson(x, club, false))) };
        }

        /// <summary>PWinnings of the previous round for the club: a challenge won or drawn, by the challenger or by a challenged club that countered.</summary>
        List<JObject> Winnings(Club c)
        {
            var list = new List<JObject>();
            var w = Seed["winnings"];
            foreach (var ch in Challenges.Where(x => x.RoundId == Previous.Id && (x.ChallengerId == c.Id || x.ChallengedId == c.Id)).OrderByDescending(x => x.Created))
            {
                bool mine = ch.ChallengerId == c.Id;
                int a = TeamPoints(mine ? ch.ChallengerTeam : ch.ChallengedTeam, Previous), b = TeamPoints(mine ? ch.ChallengedTeam : ch.ChallengerTeam, Previous);
                if (a < b || !mine && !ch.Countered)
                    continue;
                string id = "pw-" + ch.Id + "-" + c.Id;
                var claim = Claims.FirstOrDefault(x => x.WinningsId == id);
                int v1 = TeamValue(ch.ChallengerTeam), v2 = TeamValue(ch.ChallengedTeam);
                float pct = (float)w["teamsValuePercentage"];
                int given = (int)((v1 + (long)v2) * pct / 100), seats = PerkValue(c, 3, "stadiumCapacity"), ticket = PerkValue(c, 3, "stadiumTicketPrice");
                int managerPct = c.ManagerLevel * (int)w["managerPercentagePerLevel"], extraPct = (int)w["extraPercentage"];
                long total = ((long)given + seats * ticket) * (100 + managerPct) / 100 / (a == b ? 2 : 1);
                list.Add(new JObject
                {
                    ["id"] = id, ["totalWinnings"] = total, ["totalWinningsWithExtra"] = total * (100 + extraPct) / 100, ["team1Value"] = v1, ["team2Value"] = v2,
                    ["totalTeamsValue"] = v1 + (long)v2, ["stadiumAttendance"] = seats, ["stadiumTicketPrice"] = ticket, ["stadiumWinnings"] = seats * ticket,
                    ["managerLevel"] = c.ManagerLevel, ["managerPercentage"] = managerPct, ["moneyGiven"] = given, ["extraPercentage"] = extraPct,
                    ["teamsValuePercentage"] = pct, ["isClaimed"] = claim != null, ["isExtraClaimed"] = claim != null && claim.Extra,
                    ["pChallenge"] = new JObject { ["id"] = ch.Id, ["name"] = Clubs[mine ? ch.ChallengedId : ch.ChallengerId].Name }
                });
            }
            return list;
        }

        public JObject SearchWinnings(Club c, JObject j)
        {
            string challengeId = S(j["filter"] as JObject ?? new JObject(), "challengeId");
            var list = Winnings(c).Where(w => challengeId == "" || (string)w["pChallenge"]["id"] == challengeId).ToList();
            return new JObject { ["claimedWinnings"] = new JArray(list.Where(w => (bool)w["isClaimed"])), ["unclaimedWinnings"] = new JArray(list.Where(w => !(bool)w["isClaimed"])) };
        }

        /// <summary>Pays the winnings (doubled by the extra bonus when asked) into the club's money.</summary>
        public JObject ClaimWinnings(Club c, JObject j)
        {
            string id = S(j, "pWinningsId");
            bool extra = j["addExtraBonus"] != null && (bool)j["addExtraBonus"];
            var w = Winnings(c).FirstOrDefault(x => (string)x["id"] == id) ?? throw new ApiError(404, NotFound, "No such winnings");
            if ((bool)w["isClaimed"])
                throw Bad(WinningsClaimed, "Already claimed", "pWinningsId");
            c.Money += (int)(long)w[extra ? "totalWinningsWithExtra" : "totalWinnings"];
            Claims.Add(new Claim { WinningsId = id, ClubId = c.Id, Extra = extra });
            return SearchWinnings(c, new JObject());
        }

        #endregion

        #region Perks, shop, wheel, invites

        public JObject PerkList(Club viewer)
        {
            var perks = new JArray();
            for (int i = 0; i < 7; i++)
            {
                var def = Seed["perks"][i];
                for (int level = 1; level <= 6; level++)
                {
                    string text = (string)def["description"];
                    foreach (var v in (JObject)def["values"])
                        text = text.Replace("{" + v.Key + "}", ((int)v.Value[level - 1]).ToString("#,0"));
                    var o = new JObject
                    {
                        ["id"] = PerkId(i, level), ["name"] = def["name"], ["type"] = def["type"], ["description"] = text, ["level"] = level, ["price"] = Seed["perkPrices"][level - 1]
                    };
                    foreach (string field in new[] { "maxSubsPerRound", "maxTransfersPerRound", "maxTeamSize", "discountRate", "stadiumCapacity", "stadiumTicketPrice", "revenuePerRound", "maxChallengesPerRound" })
                        o[field] = PerkValue(i, level, field);
                    o["isActive"] = true;
                    o["isOwned"] = viewer != null && viewer.PerkLevels[i] >= level;
                    o["pic"] = new JObject { ["sharingURL"] = Host + "/pics/perks/" + def["type"] + "-" + level + ".png" };
                    o["perkType"] = i;
                    perks.Add(o);
                }
            }
            return new JObject { ["pPerks"] = perks };
        }

        /// <summary>Buys the next level of a perk with coins; its allowance grows at once.</summary>
        public JObject UpgradePerk(Club c, JObject j)
        {
            string clubId = S(j, "pClubId");
            if (clubId != "" && clubId != "default" && clubId != c.Id)
                throw new ApiError(404, NotFound, "No such club", "pClubId");
            var m = Regex.Match(S(j, "pPerkId"), @"^pperk-([1-7])-([1-6])$");
            if (!m.Success)
                throw new ApiError(404, NotFound, "No such perk", "pPerkId");
            int perk = int.Parse(m.Groups[1].Value) - 1, level = int.Parse(m.Groups[2].Value);
            if (level != c.PerkLevels[perk] + 1)
                throw Bad(PerkNotNext, "Only the next level can be bought", "pPerkId");
            int price = (int)Seed["perkPrices"][level - 1];
            if (c.Coins < price)
                throw Bad(NoCoins, "Not enough coins");
            c.Coins -= price;
            int subs = PerkValue(c, 0, "maxSubsPerRound"), transfers = PerkValue(c, 1, "maxTransfersPerRound"), challenges = PerkValue(c, 5, "maxChallengesPerRound");
            c.PerkLevels[perk] = level;
            c.Subs += PerkValue(c, 0, "maxSubsPerRound") - subs;
            c.Transfers += PerkValue(c, 1, "maxTransfersPerRound") - transfers;
            c.Challenges += PerkValue(c, 5, "maxChallengesPerRound") - challenges;
            return ClubJson(c, c, true);
        }

        public JObject ShopItems()
        {
            return new JObject
            {
                ["shopItems"] = new JArray(Seed["shopItems"].Select(s => new JObject
                {
                    ["id"] = s["id"], ["unityId"] = s["unityId"], ["iOSId"] = s["iOSId"], ["googlePlayId"] = s["googlePlayId"], ["type"] = s["type"], ["title"] = s["title"],
                    ["description"] = s["description"], ["removeAds"] = s["removeAds"], ["isActive"] = true, ["localisedPriceString"] = "", ["priceInEur"] = s["priceInEur"],
                    ["pic"] = Pic("shop/" + s["id"])
                }))
            };
        }

        /// <summary>Credits a store purchase once per transaction id.</summary>
        public JObject ShopTransaction(Club c, JObject j)
        {
            var t = JObject.Parse(Decrypt(S(j, "transactionDetails")));
            var item = Seed["shopItems"].FirstOrDefault(s => (string)s["id"] == S(t, "itemId")) ?? throw new ApiError(404, NotFound, "No such shop item", "itemId");
            string transaction = S(t, "transactionId");
            if (transaction == "" || Transactions.Any(x => S(x, "transactionId") == transaction))
                throw Bad(BadTransaction, "Transaction missing or already used", "transactionId");
            t["pClubId"] = c.Id;
            Transactions.Add(t);
            c.Coins += (int)item["pCoins"];
            c.Money += (int)item["pMoney"];
            if ((string)item["removeAds"] == "true")
                c.RemoveAds = true;
            return ClubJson(c, c, true);
        }

        public JObject SpinWheel(Club c)
        {
            if (c.Spins <= 0)
                throw Bad(NoSpins, "No spins left");
            var items = Seed["wheelItems"].ToList();
            var item = items[Random.Next(items.Count)];
            c.Spins--;
            c.Coins += (int)item["pCoins"];
            c.Money += (int)item["pMoney"];
            return new JObject { ["pClubId"] = c.Id, ["pFinancialBalance"] = c.Money, ["pCoinsBalance"] = c.Coins, ["remainingWheelSpins"] = c.Spins, ["wheelSpinResult"] = item["number"] };
        }

        /// <summary>spinsToAdd 1 turns a free (advert) spin into a spin; the other values are the coin packs of seed.json, adding that many spins.</summary>
        public JObject AddSpins(Club c, JObject j)
        {
            int add = I(j, "spinsToAdd", 0);
            if (add == 1)
            {
                if (c.FreeSpins <= 0)
                    throw Bad(NoSpins, "No free spins left");
                c.FreeSpins--;
                c.Spins++;
                return ClubJson(c, c, true);
            }
            var pack = Seed["spinPacks"].FirstOrDefault(p => (int)p["spinsToAdd"] == add) ?? throw Bad(BadRequest, "Unknown spin pack", "spinsToAdd");
            if (c.Coins < (int)pack["coins"])
                throw Bad(NoCoins, "Not enough coins");
            c.Coins -= (int)pack["coins"];
            c.Spins += add;
            return ClubJson(c, c, true);
        }

        /// <summary>Counts the new people invited this round; every few invites give a free challenge, up to a limit.</summary>
        public JObject Invite(Club c, JObject j)
        {
            var all = JObject.Parse(Decrypt(S(j, "invites")));
            foreach (var i in (all["invites"] as JArray ?? new JArray()).OfType<JObject>())
            {
                if (S(i, "socialId") != "")
                    c.Invited.Add(S(i, "socialId"));
            }
            int per = (int)Seed["invites"]["perFreeChallenge"], max = (int)Seed["invites"]["maxFreeChallenges"];
            while (c.FreeChallenges < max && c.Invited.Count / per > c.FreeChallenges)
            {
                c.FreeChallenges++;
                c.Challenges++;
            }
            return ClubJson(c, c, true);
        }

        public JObject RegisterDevice(Club c, JObject j)
        {
            string device = S(j, "pushDeviceId");
            if (device == "")
                throw Bad(BadRequest, "pushDeviceId is required", "pushDeviceId");
            if (!c.PushDevices.Contains(device))
                c.PushDevices.Add(device);
            return new JObject { ["pushDeviceId"] = device, ["platform"] = S(j, "platform") };
        }

        #endregion

        #region Football data, rounds, leaderboards, health

        public JObject Leagues()
        {
            return new JObject { ["rlLeagues"] = new JArray(Seed["leagues"].Select(l => new JObject { ["id"] = l["id"], ["name"] = l["name"], ["isActive"] = l["isActive"] })) };
        }

        public JObject RoundJson(Round r)
        {
            return new JObject { ["id"] = r.Id, ["start"] = Fmt(r.Start), ["end"] = Fmt(r.End), ["number"] = r.Number };
        }

        public JObject News(JObject j)
        {
            var items = Seed["news"].Select((n, i) => new JObject
            {
                ["id"] = "rln-" + (i + 1), ["author"] = n["author"], ["title"] = n["title"], ["description"] = n["description"],
                ["publishedAt"] = Fmt(DateTime.Now.AddHours(-(int)n["hoursAgo"])), ["url"] = Host + "/news/rln-" + (i + 1), ["pic"] = Pic("news/rln-" + (i + 1))
            });
            return new JObject { ["rlNewsItems"] = new JArray(Page(items, j)) };
        }

        /// <summary>RlMatches scheduled between startFrom and startTo, with what the viewer's players earned in them.</summary>
        public JObject SearchMatches(Club viewer, JObject j)
        {
            var filter = j["filter"] as JObject ?? new JObject();
            DateTime from = DateTime.TryParse(S(filter, "startFrom"), out DateTime f) ? f : DateTime.MinValue;
            DateTime to = DateTime.TryParse(S(filter, "startTo"), out DateTime t) ? t : DateTime.MaxValue;
            var mine = viewer == null ? new List<string>() : viewer.Team.Slots.Values.ToList();
            var inChallenges = viewer == null ? new List<string>() : Challenges.Where(x => x.RoundId == Current.Id && (x.ChallengerId == viewer.Id || x.ChallengedId == viewer.Id))
                .SelectMany(x => x.ChallengerTeam.Slots.Values.Concat(x.ChallengedTeam.Slots.Values)).ToList();
            Func<Match, string, int, int, JObject> side = (m, team, score, other) => new JObject
            {
                ["id"] = team, ["nickName"] = RlTeam(team).Nickname, ["qualifier"] = team == m.Team1 ? "home" : "away",
                ["result"] = m.Status != "closed" ? "" : score > other ? "winner" : score < other ? "loser" : "draw", ["score"] = score
            };
            var list = Matches.Where(m => m.When >= from && m.When <= to).OrderBy(m => m.When).Select(m => new JObject
            {
                ["id"] = m.Id, ["widgetId"] = "w" + m.Id, ["status"] = m.Status, ["scheduled"] = Fmt(m.When), ["isStartTimeTBD"] = false,
                ["hasDefaultPlayers"] = mine.Any(p => playerById[p].TeamId == m.Team1 || playerById[p].TeamId == m.Team2),
                ["hasOpenChallengesPlayers"] = inChallenges.Any(p => playerById[p].TeamId == m.Team1 || playerById[p].TeamId == m.Team2),
                ["totalPoints"] = mine.Sum(p => events[p].Where(e => e.MatchId == m.Id).Sum(e => e.Points)),
                ["rlLeague"] = new JObject { ["id"] = m.LeagueId, ["name"] = LeagueName(m.LeagueId) },
                ["rlTeam1"] = side(m, m.Team1, m.Score1, m.Score2), ["rlTeam2"] = side(m, m.Team2, m.Score2, m.Score1)
            });
            return new JObject { ["rlMatches"] = new JArray(list) };
        }

        /// <summary>RlPlayers matching search.query, filter (rlLeagueId, rlPosition, price lessThan/moreThan/needsCoins), sorted and paged.</summary>
        public JObject SearchPlayers(Club viewer, JObject j)
        {
            string query = S(j["search"] as JObject ?? new JObject(), "query");
            var filter = j["filter"] as JObject ?? new JObject();
            var price = filter["price"] as JObject;
            string league = S(filter, "rlLeagueId"), position = S(filter, "rlPosition");
            IEnumerable<Player> list = Players.Where(p =>
                (query == "" || (p.First + " " + p.Last).IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0 || RlTeam(p.TeamId).Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                && (league == "" || RlTeam(p.TeamId).LeagueId == league) && (position == "" || p.Position == position)
                && (price == null || (p.Price <= (long)price["lessThan"] && p.Price >= (long)price["moreThan"] && (price["needsCoins"] == null || (bool)price["needsCoins"] == p.CoinsPrice > 0))));
            var sort = j["sort"] as JObject ?? new JObject();
            Func<Player, IComparable> key = S(sort, "fieldName") == "price" ? p => p.Price : S(sort, "fieldName") == "rlTeamName" ? p => RlTeam(p.TeamId).Name : (Func<Player, IComparable>)(p => p.First + " " + p.Last);
            list = S(sort, "sortDirection") == "Descending" ? list.OrderByDescending(key).ThenBy(p => p.Id) : list.OrderBy(key).ThenBy(p => p.Id);
            return new JObject { ["rlPlayers"] = new JArray(Page(list, j).Select(p => RlPlayerJson(p, viewer, false))) };
        }

        /// <summary>PLeaderboard: highest is the points, average the season points per round played or the round points per starter.</summary>
        public JObject Leaderboard(Club caller, bool season, bool average, bool facebook, JObject j)
        {
            Func<Club, int> score = c => season ? (average ? SeasonPoints(c) / Math.Max(1, c.RoundsPlayed) : SeasonPoints(c))
                : (average ? RoundPoints(c) / Math.Max(1, c.Team.Slots.Keys.Count(k => k <= 11)) : RoundPoints(c));
            var clubs = Clubs.Values.Where(c => c == caller || c.Name != "" && (!facebook || c.FacebookId != "" && caller.FacebookId != "")).ToList();
            var scores = clubs.ToDictionary(c => c, score);
            Func<Club, JObject> record = c => new JObject
            {
                ["points"] = scores[c], ["rank"] = 1 + scores.Values.Count(s => s > scores[c]), ["pClubName"] = c.Name, ["pManagerName"] = c.Manager, ["pClubId"] = c.Id, ["pic"] = Pic("clubs/" + c.Id)
            };
            var ordered = clubs.OrderByDescending(c => scores[c]).ThenBy(c => c.Name);
            return new JObject
            {
                ["type"] = average ? "average" : "highest", ["scope"] = season ? "pseasons" : "prounds",
                ["thisPClubStanding"] = record(caller), ["standings"] = new JArray(Page(ordered, j).Select(record))
            };
        }

        public JObject Health()
        {
            return new JObject
            {
                ["status"] = new JArray(ModuleStatus.Select(kv => new JObject { ["module"] = kv.Key, ["apiVersion"] = kv.Key, ["currentStatus"] = kv.Value, ["expectedEnd"] = kv.Value == "ok" ? "" : Fmt(DateTime.Now.AddHours(1)) }))
            };
        }

        /// <summary>AppHealth: the installed version's status (InstalledVersionStatus, or worked out against LatestVersion) and the latest version.</summary>
        public JObject Versions(string installed)
        {
            string latest = string.IsNullOrEmpty(LatestVersion) ? installed : LatestVersion;
            string status = InstalledVersionStatus;
            if (status == null)
            {
                bool older = Version.TryParse(installed, out Version a) && Version.TryParse(latest, out Version b) && a < b;
                status = older ? "upgradeAvailable" : "latest";
            }
            Func<string, string, string, JObject> version = (type, number, state) => new JObject
            {
                ["type"] = type, ["front"] = new JObject { ["type"] = "frontEnd", ["version"] = number, ["number"] = number, ["stage"] = "production", ["currentStatus"] = state, ["changes"] = new JArray() }
            };
            return new JObject { ["versions"] = new JArray(version("installed", installed, status), version("latest", latest, "latest")) };
        }

        #endregion
    }
}
