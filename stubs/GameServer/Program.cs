// Stand-in for the game's backend: serves http://127.0.0.1:PORT (first argument, 5080 by default) until killed.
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
                stop.WaitOne();
            }
        }
    }
}
