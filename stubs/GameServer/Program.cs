// Stands in for the game's server as a program: GameServer [PORT [FOLDER]]. The port defaults to
// the one in GAME_SERVER (the address the game is pointed at), else 3000 as the game does; the folder to a new
// temporary folder.
using System;
using System.Threading;

namespace GameServer {
    public static class Program {
        public static void Main(string[] args) {
            int port = 3000;
            string env = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (args.Length > 0) port = int.Parse(args[0]);
            else if (!string.IsNullOrEmpty(env)) port = new Uri(env).Port;
            Server server = new Server(args.Length > 1 ? args[1] : null);
            server.Start(port);
            Console.WriteLine("GameServer listening on " + server.Url + ", files in " + server.Folder);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
