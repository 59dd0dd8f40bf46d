// Stand-in for the game's backend: an HttpListener on 127.0.0.1 that routes the game's paths, picture URLs and SQS calls to State.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server : IDisposable
    {
        /// <summary>A 1x1 transparent PNG, the answer to any picture URL.</summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        /// <summary>One request: its path's wildcard segments, query, JSON body and the caller named by its Authorization header.</summary>
        class Call
        {
            public string[] Args;
            public Dictionary<string, string> Query;
            public JObject Json;
            public string Token;
            public State State;
            public Club Caller { get { return State.CallerOf(Token); } }
            public Club CallerOrNull { get { return Token != null && State.Tokens.ContainsKey(Token) ? Caller : null; } }
            public string Q(string key) { return Query.TryGetValue(key, out string v) ? v : ""; }
        }

        readonly List<Tuple<string, string[], Func<Call, JToken>>> routes = new List<Tuple<string, string[], Func<Call, JToken>>>();
        HttpListener listener;
        volatile bool running;

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        public State State { get; private set; }

        /// <summary>port 0 picks a free loopback port.</summary>
        public Server(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            State = new State { BaseUrl = BaseUrl };
            AddRoutes();
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            running = true;
            Task.Run(Loop);
        }

        public void Stop()
        {
            running = false;
            try
            {
                listener?.Close();
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            Stop();
        }

        async Task Loop()
        {
            while (running)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    break;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        /// <summary>Paths are those after the "/v6/" or "/generic/" prefix; "{}" matches one segment.</summary>
        void On(string verb, string pattern, Func<Call, JToken> work)
        {
            routes.Add(Tuple.Create(verb, pattern.Split('/'), work));
        }

        void AddRoutes()
        {
            var s = State;
            On("GET", "misc/health", c => s.Health());
            On("GET", "misc/versions", c => s.Versions(c.Q("installedVersion")));
            On("POST", "pusers", c => s.Register(c.Json));
            On("POST", "pusers/authentication/login", c => s.Login(c.Json));
            On("POST", "pusers/authentication/join", c => s.Join(c.Json));
            On("POST", "pclubs", c => s.CreateClub(c.Caller, c.Json));
            On("POST", "pclubs/validations", c => s.ValidateNames(c.Json, c.CallerOrNull));
            On("POST", "pclubs/default", c => s.UpdateEmail(c.Caller, c.Json));
            On("GET", "pclubs/search", c => s.SearchClubs(c.Caller, c.Q("query").Trim()));
            On("GET", "pclubs/{}", c => s.GetClub(c.Caller, c.Args[0], c.Q("expand")));
            On("POST", "pchallenges/search", c => s.SearchChallenges(c.Caller, c.Json));
            On("POST", "pchallenges/randomizer", c => s.RandomClubs(c.Caller, int.TryParse(c.Q("maximum"), out int max) ? max : 25));
            On("POST", "pchallenges/facebook/search", c => s.FacebookFriends(c.Caller, c.Json));
            On("POST", "pchallenges", c => s.Challenge(c.Caller, c.Json));
            On("GET", "pchallenges/{}", c => s.GetChallenge(c.Caller, c.Args[0]));
            On("POST", "pchallenges/{}/counterchallenges", c => s.Counter(c.Caller, c.Args[0]));
            On("POST", "pwinnings/search", c => s.SearchWinnings(c.Caller, c.Json));
            On("POST", "pwinnings/claims", c => s.ClaimWinnings(c.Caller, c.Json));
            On("POST", "social/invites", c => s.Invite(c.Caller, c.Json));
            On("GET", "pperks", c => s.PerkList(c.CallerOrNull));
            On("POST", "pperks/clubassociations", c => s.UpgradePerk(c.Caller, c.Json));
            On("GET", "rlleagues", c => s.Leagues());
            On("GET", "prounds/current", c => s.RoundJson(s.Current));
            On("POST", "rlnews/search", c => s.News(c.Json));
            On("POST", "rlmatches/search", c => s.SearchMatches(c.CallerOrNull, c.Json));
            On("POST", "{}/current/pleaderboards/search", c =>
            {
                if (c.Args[0] != "pseasons" && c.Args[0] != "prounds")
                    throw new ApiError(404, State.NotFound, "No such leaderboard");
                return s.Leaderboard(c.Caller, c.Args[0] == "pseasons", c.Q("type") == "average", c.Q("isFacebook") == "true", c.Json);
            });
            On("POST", "rlplayers/search", c => s.SearchPlayers(c.CallerOrNull, c.Json));
            On("GET", "rlplayers/{}", c => s.RlPlayerJson(s.PlayerById(c.Args[0]), c.CallerOrNull, true));
            On("POST", "pteams/default/substitutions", c => s.Substitute(c.Caller, c.Json));
            On("POST", "pteams/default/captain", c => s.SetCaptain(c.Caller, c.Json));
            On("POST", "pteams/default/formation", c => s.SetFormation(c.Caller, c.Json));
            On("POST", "pteams/default/validations", c => s.ValidateTeam(c.Caller));
            On("POST", "pteams/default/rlplayers", c => s.BuyPlayer(c.Caller, c.Json));
            On("POST", "pteams/default/rlplayers/{}", c => s.SellPlayer(c.Caller, c.Args[0]));
            On("GET", "shop/items", c => s.ShopItems());
            On("POST", "shop/pclubs/default/transactions", c => s.ShopTransaction(c.Caller, c.Json));
            On("POST", "minigames/wheel/pclubs/default/results", c => s.SpinWheel(c.Caller));
            On("POST", "minigames/wheel/pclubs/default/spins", c => s.AddSpins(c.Caller, c.Json));
            On("POST", "misc/pushnotifications/devices", c => s.RegisterDevice(c.Caller, c.Json));
        }

        JToken Route(HttpListenerRequest req, string body)
        {
            string path = req.Url.AbsolutePath;
            foreach (string prefix in new[] { "/v6/", "/generic/" })
            {
                if (path.StartsWith(prefix))
                    path = path.Substring(prefix.Length);
            }
            string[] segments = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var query = new Dictionary<string, string>();
            foreach (string pair in req.Url.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                query[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            foreach (var r in routes)
            {
                if (r.Item1 != req.HttpMethod || r.Item2.Length != segments.Length)
                    continue;
                if (!r.Item2.Where((p, i) => p != "{}" && p != segments[i]).Any())
                {
                    var call = new Call
                    {
                        Args = segments.Where((x, i) => r.Item2[i] == "{}").ToArray(), Query = query, Token = req.Headers["Authorization"], State = State,
                        Json = body.Trim() == "" ? new JObject() : JToken.Parse(body) as JObject ?? throw new ApiError(400, State.BadRequest, "The body is not a JSON object")
                    };
                    lock (State.Sync)
                    {
                        return r.Item3(call);
                    }
                }
            }
            throw new ApiError(404, State.NotFound, "No such path: " + req.HttpMethod + " " + req.Url.AbsolutePath);
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            int status = 200;
            string type = "application/json";
            byte[] bytes;
            try
            {
                string body;
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string text;
                // Any request with an X-Amz-Target header goes to Sqs.Handle, whatever its path,
                // and no AWS signature or credential is checked. SQS itself refuses requests that
                // are unsigned or wrongly signed.
                string target = req.Headers["X-Amz-Target"];
                if (target != null)
                {
                    type = "application/x-amz-json-1.0";
                    var answer = Sqs.Handle(State, target, body, () => running);
                    status = answer.Item1;
                    text = answer.Item2;
                }
                else if (req.HttpMethod == "GET" && req.Url.AbsolutePath.StartsWith("/pics/"))
                {
                    type = "image/png";
                    text = null;
                }
                else
                {
                    try
                    {
                        text = Route(req, body).ToString(Formatting.None);
                    }
                    catch (ApiError e)
                    {
                        status = e.Status;
                        text = State.ErrorJson(e).ToString(Formatting.None);
                    }
                    catch (JsonException e)
                    {
                        status = 400;
                        text = State.ErrorJson(new ApiError(400, State.BadRequest, "Malformed JSON: " + e.Message)).ToString(Formatting.None);
                    }
                }
                bytes = text == null ? Png : Encoding.UTF8.GetBytes(text);
            }
            catch (Exception e)
            {
                status = 500;
                bytes = Encoding.UTF8.GetBytes(State.ErrorJson(new ApiError(500, 500000000, e.Message)).ToString(Formatting.None));
            }
            try
            {
                var res = ctx.Response;
                res.StatusCode = status;
                res.ContentType = type;
                res.Headers["Content-MD5"] = State.Md5Hex(bytes);
                res.Headers["x-amzn-RequestId"] = Guid.NewGuid().ToString();
                res.ContentLength64 = bytes.Length;
                res.OutputStream.Write(bytes, 0, bytes.Length);
                res.Close();
            }
            catch (Exception)
            {
                // The client went away or the server stopped.
            }
        }
    }
}
