// Stand-in for the drawing game's server — not the real server; see README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace DrawServer
{
    /// <summary>
    /// Answers the game's requests (sent through it as an HTTP proxy, so the request line holds an
    /// absolute URL) on 127.0.0.1, routing by the URL path only. State lives in memory.
    /// </summary>
    public class Server
    {
        const int Tiles = 1024, TileSize = 64, TilePixels = TileSize * TileSize;
        const string TimeFormat = "MM/dd/yyyy HH:mm:ss";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // Settings: the app version both platforms expect ("1.0" matches the game's default), and the
        // maintenance window ("yyyy-MM-dd HH:mm:ss", UTC; by default in the past).
        static readonly decimal Version = decimal.Parse(Environment.GetEnvironmentVariable("DRAWSERVER_VERSION") ?? "1.0", Inv);
        static readonly string UpdateStart = Environment.GetEnvironmentVariable("DRAWSERVER_UPDATE_START") ?? "2000-01-01 00:00:00";
        static readonly string UpdateEnd = Environment.GetEnvironmentVariable("DRAWSERVER_UPDATE_END") ?? "2000-01-01 00:00:00";
        public TextWriter Log;

        public int Port { get; private set; }

        class Player
        {
            public int ID, Pixels;
            public int C = 0, S = 0; // flag and skin: the game never sends them
            public string Pass, NN;
            public int Image = -1, Sprite = -1, X, Y;
        }

        class Image
        {
            public bool[][] painted = Enumerable.Range(0, Tiles).Select(i => new bool[TilePixels]).ToArray();
            public DateTime[] changed = new DateTime[Tiles];
            public int count;
        }

        readonly object gate = new object();
        readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
        readonly Dictionary<int, Image> images = new Dictionary<int, Image>();
        int nextId = 1;
        TcpListener listener;

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port; see Port).</summary>
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Handle(client));
            }
        }

        // Minimal HTTP/1.1: request line, headers, a Content-Length body; one reply, then close.
        void Handle(TcpClient client)
        {
            using (client)
            using (Stream stream = new BufferedStream(client.GetStream()))
            {
                string[] lines = ReadHead(stream).Split("\r\n");
                string[] requestLine = lines[0].Split(' ');
                int length = 0;
                foreach (string line in lines.Skip(1))
                {
                    int colon = line.IndexOf(':');
                    if (colon >= 0 && line.Substring(0, colon).Trim().ToLowerInvariant() == "content-length") length = int.Parse(line.Substring(colon + 1), Inv);
                }
                byte[] body = new byte[length];
                stream.ReadExactly(body);

                string target = requestLine[1];
                string type = "text/plain", reply;
                lock (gate)
                    reply = Route(new Uri(target).AbsolutePath, ParseForm(Encoding.UTF8.GetString(body)), ref type);
                Log?.WriteLine(requestLine[0] + " " + target + " -> " + (reply.Length > 120 ? reply.Substring(0, 120) + "..." : reply));

                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                Write(stream, "HTTP/1.1 200 OK\r\nContent-Type: " + type + "; charset=utf-8\r\nContent-Length: "
                    + bytes.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
        }

        static string ReadHead(Stream stream)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                sb.Append((char)b);
                if (sb.Length >= 4 && sb[sb.Length - 1] == '\n' && sb.ToString(sb.Length - 4, 4) == "\r\n\r\n")
                    return sb.ToString(0, sb.Length - 4);
            }
            throw new IOException("connection closed before the end of the headers");
        }

        static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] field = pair.Split('=', 2);
                form[WebUtility.UrlDecode(field[0])] = WebUtility.UrlDecode(field[1]);
            }
            return form;
        }

        string Route(string path, Dictionary<string, string> form, ref string type)
        {
            switch (path)
            {
                case "/DrawServer/Connect.php": type = "application/json"; return Connect(form);
                case "/DrawServer/GetDraw.php": return GetDraw(form);
                case "/DrawServer/SetPixel.php": return SetPixel(form);
                case "/MegaDrawServer/GetPlayers.php": type = "application/json"; return GetPlayers(form);
                case "/DrawServer/GetLeaderBoard.php": type = "application/json"; return GetLeaderBoard();
                default: throw new ArgumentException("no route " + path);
            }
        }

        static bool Int(Dictionary<string, string> form, string name, out int value)
        {
            return int.TryParse(form[name], NumberStyles.Integer, Inv, out value);
        }

        Image ImageAt(int index)
        {
            Image image;
            if (!images.TryGetValue(index, out image)) images[index] = image = new Image();
            return image;
        }

        // Connect.php (_playerID): a new player for 0 or an unknown id; FirstConnectJSON.
        string Connect(Dictionary<string, string> form)
        {
            int id;
            Int(form, "_playerID", out id);
            Player p;
            if (!players.TryGetValue(id, out p))
            {
                p = new Player { ID = nextId++, Pass = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant() };
                p.NN = "Player" + p.ID;
                players[p.ID] = p;
            }
            return JsonSerializer.Serialize(new
            {
                errorCode = 0,
                playerID = p.ID,
                androidVer = Version,
                iosVer = Version,
                // Image 0 only: all players, and the painted share of its 1024*4096 pixels.
                imagesInfo = new[] { new { countPlayers = players.Count, imageProgress = Math.Round((decimal)ImageAt(0).count / (Tiles * TilePixels), 6) } },
                serverUpdateStart = UpdateStart,
                serverUpdateEnd = UpdateEnd,
                pass = p.Pass,
            });
        }

        // GetDraw.php (_imageIndex, sprites = 4-digit tile indices, times = each tile's last
        // update text joined by '|'): "MM/dd/yyyy HH:mm:ss|" (UTC now), then for each asked tile
        // changed since its time (every tile whose time is empty or unreadable) its 4-digit index
        // and 1024 hex characters (lower case). Character k holds the flags f0..f3 of pixels
        // 4k..4k+3 (pixel index y*64+x, y from the bottom) as f0<<3 | f1<<2 | f2<<1 | f3: the
        // first pixel is the most significant bit. No separator between tiles.
        string GetDraw(Dictionary<string, string> form)
        {
            int index;
            Int(form, "_imageIndex", out index);
            Image image = ImageAt(index);
            string sprites = form["sprites"];
            string[] times = form["times"].Split('|');
            StringBuilder sb = new StringBuilder(DateTime.UtcNow.ToString(TimeFormat, Inv)).Append('|');
            for (int i = 0; i + 4 <= sprites.Length; i += 4)
            {
                int tile = int.Parse(sprites.Substring(i, 4), Inv);
                DateTime since;
                // Whole seconds, as the client's time: a tile changed in that same second is sent again.
                DateTime changed = image.changed[tile].AddTicks(-(image.changed[tile].Ticks % TimeSpan.TicksPerSecond));
                if (i / 4 < times.Length && DateTime.TryParseExact(times[i / 4], TimeFormat, Inv, DateTimeStyles.None, out since) && changed < since) continue;
                sb.Append(tile.ToString("D4", Inv));
                bool[] f = image.painted[tile];
                for (int k = 0; k < TilePixels; k += 4)
                    sb.Append("0123456789abcdef"[(f[k] ? 8 : 0) | (f[k + 1] ? 4 : 0) | (f[k + 2] ? 2 : 0) | (f[k + 3] ? 1 : 0)]);
            }
            return sb.ToString();
        }

        // SetPixel.php (_playerID, _pass, _imageIndex, _spriteIndex, _x, _y; x from the left, y
        // from the bottom of the tile): "ok", or "error" for an unknown player, a wrong password
        // or a pixel outside the picture. Counts the pixel if it was not painted yet.
        string SetPixel(Dictionary<string, string> form)
        {
            int id, index, sprite, x, y;
            Player p;
            if (!Int(form, "_playerID", out id) || !players.TryGetValue(id, out p) || p.Pass != form["_pass"]
                || !Int(form, "_imageIndex", out index) || !Int(form, "_spriteIndex", out sprite) || !Int(form, "_x", out x) || !Int(form, "_y", out y)
                || index < 0 || sprite < 0 || sprite >= Tiles || x < 0 || x >= TileSize || y < 0 || y >= TileSize)
                return "error";
            Image image = ImageAt(index);
            if (!image.painted[sprite][y * TileSize + x])
            {
                image.painted[sprite][y * TileSize + x] = true;
                image.changed[sprite] = DateTime.UtcNow;
                image.count++;
                p.Pixels++;
            }
            p.Image = index; p.Sprite = sprite; p.X = x; p.Y = y;
            return "ok";
        }

        // GetPlayers.php (_imageIndex, sprites): PPDatas of the players whose last pixel lies in
        // those tiles. PI counts rows from the top of the tile, as PixelPlayerItem places it.
        string GetPlayers(Dictionary<string, string> form)
        {
            int index;
            Int(form, "_imageIndex", out index);
            string sprites = form["sprites"];
            HashSet<int> asked = new HashSet<int>();
            for (int i = 0; i + 4 <= sprites.Length; i += 4) asked.Add(int.Parse(sprites.Substring(i, 4), Inv));
            var pp_datas = players.Values.Where(p => p.Image == index && asked.Contains(p.Sprite))
                .GroupBy(p => p.Sprite).OrderBy(g => g.Key)
                .Select(g => new { SI = g.Key, pp_infos = g.OrderBy(p => p.ID).Select(p => new { PI = (TileSize - 1 - p.Y) * TileSize + p.X, p.NN, p.C, p.S }).ToArray() })
                .ToArray();
            return JsonSerializer.Serialize(new { pp_datas });
        }

        // GetLeaderBoard.php: LeaderBoardData, the first 100 players by pixels painted; R = rank (1 up).
        string GetLeaderBoard()
        {
            var players_info = players.Values.Where(p => p.Pixels > 0).OrderByDescending(p => p.Pixels).ThenBy(p => p.ID).Take(100)
                .Select((p, i) => new { p.ID, p.NN, p.C, p.S, R = i + 1 }).ToArray();
            return JsonSerializer.Serialize(new { players_info });
        }
    }
}
