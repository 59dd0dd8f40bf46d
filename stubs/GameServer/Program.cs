// Stand-in for the game's backend: serves http://127.0.0.1:PORT (first argument, 5080 by default) until killed; reads seeding commands on standard input.
using System;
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

        /// <summary>
        /// Lines on standard input: "previous &lt;challenger email&gt; &lt;challenged email&gt; [countered]" records a
        /// finished challenge of the previous round (the game cannot make one), as tests do with State.CreateChallenge.
        /// </summary>
        static void Commands(State state)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                lock (state.Sync)
                {
                    Club a = w.Length > 2 && w[0] == "previous" ? state.ClubByEmail(w[1]) : null, b = a == null ? null : state.ClubByEmail(w[2]);
                    if (b == null)
                    {
                        Console.WriteLine("Usage: previous <challenger email> <challenged email> [countered]");
                        continue;
                    }
                    Challenge ch = state.CreateChallenge(a, b, true);
                    ch.Countered = w.Length > 3 && w[3] == "countered";
                    Console.WriteLine("Previous round challenge " + ch.Id + ": " + a.Name + " " + state.TeamPoints(ch.ChallengerTeam, state.Previous) + " - " + state.TeamPoints(ch.ChallengedTeam, state.Previous) + " " + b.Name);
                }
            }
        }
    }
}
