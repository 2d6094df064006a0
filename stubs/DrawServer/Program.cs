// Stand-in for the drawing game's server — not the real server; see README.md.
using System;
using System.Threading;

namespace DrawServer
{
    public static class Program
    {
        // DrawServer [PORT] [--version V] [--update-start "yyyy-MM-dd HH:mm:ss"] [--update-end "..."]
        public static void Main(string[] args)
        {
            Server server = new Server { Log = Console.Out };
            int port = 8085;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--version") server.Version = args[++i];
                else if (args[i] == "--update-start") server.UpdateStart = args[++i];
                else if (args[i] == "--update-end") server.UpdateEnd = args[++i];
                else port = int.Parse(args[i]);
            }
            server.Start(port);
            Console.WriteLine("DrawServer stand-in on 127.0.0.1:" + server.Port + " (game: http_proxy=http://127.0.0.1:" + server.Port
                + "), version " + server.Version + ", update window " + server.UpdateStart + " .. " + server.UpdateEnd);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
