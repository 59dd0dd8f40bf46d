// Stand-in for the game's backend: serves http://127.0.0.1:PORT (first argument, 5080 by default) until killed; reads the operators' and web site's commands on standard input.
using System;
using System.Globalization;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (var server = new Server(port))
            {
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                server.Start();
                Console.WriteLine("Game backend stand-in listening on " + server.BaseUrl);
                new Thread(() => Commands(server.State)) { IsBackground = true }.Start();
                stop.WaitOne();
            }
        }

        static void Commands(State state)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try { Console.WriteLine(Command(state, line)); }
                catch (FormatException e) { Console.WriteLine(e.Message); }
            }
        }

        /// <summary>
        /// A line on standard input, for what the server's operators or its web site do and the game cannot; answers what it did.
        /// </summary>
        public static string Command(State state, string line)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            lock (state.Sync)
            {
                switch (w.Length > 1 ? w[0] : "")
                {
                    case "previous":
                        // A finished challenge of the previous round (the game cannot make one).
                        Club a = state.ClubByEmail(w[1]), b = w.Length > 2 ? state.ClubByEmail(w[2]) : null;
                        if (a == null || b == null) break;
                        Challenge ch = state.CreateChallenge(a, b, true);
                        ch.Countered = w.Length > 3 && w[3] == "countered";
                        return "Previous round challenge " + ch.Id + ": " + a.Name + " " + state.TeamPoints(ch.ChallengerTeam, state.Previous) + " - " + state.TeamPoints(ch.ChallengedTeam, state.Previous) + " " + b.Name;
                    case "version":
                        // The installed version's status, and the latest version's number.
                        state.InstalledVersionStatus = w[1];
                        if (w.Length > 2) state.LatestVersion = w[2];
                        return "Installed version: " + w[1];
                    case "health":
                        if (w.Length < 3) break;
                        state.ModuleStatus[w[1]] = w[2];
                        return "Module " + w[1] + ": " + w[2];
                    case "sqs-lifetime":
                        // How long the queue credentials of the next sign-ins last; the game refreshes its tokens before they end.
                        state.SqsLifetime = TimeSpan.FromSeconds(double.Parse(w[1], CultureInfo.InvariantCulture));
                        return "Queue credentials last " + state.SqsLifetime;
                    case "password":
                        // A password reset on the web site.
                        Account account = state.AccountByEmail(w[1]);
                        if (account == null || w.Length < 3) break;
                        account.Password = State.Encrypt(w[2]);
                        return "Password of " + account.Email + " reset";
                    case "round-ends":
                        state.Current.End = DateTime.Now.AddSeconds(double.Parse(w[1], CultureInfo.InvariantCulture));
                        return "Round " + state.Current.Number + " ends at " + state.Current.End;
                }
                return "Usage: previous <challenger email> <challenged email> [countered] | version <latest|upgradeAvailable|deprecated> [latest number]"
                    + " | health <module> <ok|down|maintenance> | sqs-lifetime <seconds> | password <email> <new password> | round-ends <seconds from now>";
            }
        }
    }
}
