// Stand-in for the drawing game's server — not the real server; see README.md.
using System;
using System.Threading;

namespace DrawServer
{
    public static class Program
    {
        // DrawServer [PORT]
        public static void Main(string[] args)
        {
            Server server = new Server { Log = Console.Out };
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 8085);
            Console.WriteLine("DrawServer stand-in on 127.0.0.1:" + server.Port + " (game: http_proxy=http://127.0.0.1:" + server.Port + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
