/*
 * Each test drives the MegaDraw scene as a player would, through the Game helpers. A test starts
 * the local draw server and points http_proxy at it, loads the scene and steps frames until the
 * asynchronous HTTP replies land. It acts through typed commands (send, touch, release, drop),
 * then asserts on scene objects, controller fields, PlayerPrefs and the audio history. Post opens
 * a second HTTP client through the same proxy, acting as another player or reading the server's
 * state directly. FakeServer swaps http_proxy for fixed per-path replies or a closed port, and
 * restores it on Dispose; only requests started while it is live reach it. The static server and
 * the environment variable are shared, which is why test parallelization is disabled for the
 * assembly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MegaDraw;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>The drawing game in the start's "MegaDraw" scene against the draw-server stand-in.</summary>
    public class MegaDrawTests
    {
        static MainController Mc => MainController.Instance;
        static SpritePart Tile(int i) => Mc.sprites[i];
        /// <summary>
        /// The colour data of one tile in picture 0, the picture these tests open with
        /// ImageSelectItem_0.
        /// </summary>
        static ColorsInSprite Colors(int tile) => Mc.colorsController.images[0].spritesColors[tile];
        /// <summary>
        /// Blank is transparent black, which a tile texture holds at any pixel nobody has painted
        /// (checked in the picture-select test).
        /// </summary>
        static readonly Color Blue = new Color(0f, 0f, 1f), Red = new Color(1f, 0f, 0f), Blank = new Color(0f, 0f, 0f, 0f);
        /// <summary>The overlay cameras on or off: pixel grid, players, numbers.</summary>
        static string Layers() => string.Concat(new[] { Mc.cam_pixelsGrid, Mc.cam_pixelPlayers, Mc.cam_numbers }.Select(c => c.enabled ? "1" : "0"));

        /// <summary>Frames (with a short sleep for the HTTP replies) until the condition holds.</summary>
        static void Until(Func<bool> condition, double timeout = 15)
        {
            // The timeout is measured in wall-clock time, not frames, because the replies arrive
            // on HTTP threads whatever the frame count.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < timeout, "timed out");
                Game.Frames(1);
                // The sleep gives the request tasks time to finish between frames; without it the
                // loop could spin through thousands of frames before a reply lands.
                Thread.Sleep(2);
            }
        }

        /// <summary>The scene loaded, connected, the picture select shown, then the picture chosen if game.</summary>
        static void Start(bool game = true, bool keepSaves = false)
        {
            // The server must be started and http_proxy set before Load, because WWW picks its
            // client from http_proxy when each request starts.
            Game.Server();
            Game.Load("MegaDraw", keepSaves);
            Until(() => Active("Window_ImageSelect"));
            if (!game) return;
            Game.Do("send ImageSelectItem_0 OnClick");
            Game.Frames(1);
        }

        /// <summary>Two fingers spread (or closed) at the screen centre until the sprite camera passes the size.</summary>
        static void Pinch(float size)
        {
            Camera cam = Mc.cam_sprites;
            // zoomIn is true when the camera is larger than the target; the loop stops once the
            // comparison flips (the size has crossed the target) or after 300 frames.
            bool zoomIn = cam.orthographicSize > size;
            // The second finger starts 100 px below the first to spread outward, or 20000 px away
            // to close inward.
            float d = zoomIn ? 100 : 20000;
            for (int i = 0; i < 300 && zoomIn == cam.orthographicSize > size; i++)
            {
                Game.Do("touch 360 640 360 " + (int)(640 + d));
                Game.Frames(1);
                // The finger gap changes by 60 px times the camera size, clamped to 0.05..5, so
                // the zoom per frame stays even: at size 5 the gap moves 300 px a frame, at 0.1
                // only 6.
                d += (zoomIn ? 60 : -60) * Mathf.Clamp(cam.orthographicSize, 0.05f, 5f);
            }
            Game.Frames(20);
            Game.Do("release");
            Game.Frames(1);
        }

        /// <summary>A tap at a world point of the picture (the sprite camera's view of a 720x1280 screen).</summary>
        static void Tap(float x, float y)
        {
            Camera cam = Mc.cam_sprites;
            Vector3 c = cam.transform.position;
            float half = cam.orthographicSize;
            // A world point maps to a 720x1280 screen centred on (360, 640): the camera's half
            // height (orthographicSize) spans 640 px, and its half width (half * 720 / 1280) spans
            // 360 px. Example: camera at the origin with size 1, point (0.015, 0.015) gives 360 +
            // 0.015 / 0.5625 * 360 = 369.6, shown as 370, and 640 + 0.015 * 640 = 649.6, shown as
            // 650. The invariant format keeps the sign and digits culture-free.
            Game.Do(FormattableString.Invariant($"touch {360 + (x - c.x) / (half * 720 / 1280) * 360:0} {640 + (y - c.y) / half * 640:0}"));
            // Holding for two frames, then releasing, makes the touch a tap.
            Game.Frames(2);
            Game.Do("release");
            Game.Frames(1);
        }

        // ---- another client of the server, through the same proxy ----

        static string Post(string path, string form)
        {
            // The host in the URL is never resolved: the proxy receives every request, as it does
            // for the game's own WWW requests.
            using var http = new HttpClient(new HttpClientHandler { Proxy = new WebProxy("http://127.0.0.1:" + Game.Server().Port) });
            var content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
            // .Result blocks, so the server has fully answered before the test goes on.
            return http.PostAsync("http://draw-server.example" + path, content).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Connecting with id 0 registers a new player. Connecting with an existing id returns that
        /// player's pass, which the first test compares with the stored pass.
        /// </summary>
        static FirstConnectJSON NewPlayer(int id = 0) => JsonUtility.FromJson<FirstConnectJSON>(Post("/DrawServer/Connect.php", "_playerID=" + id));

        static void Paint(FirstConnectJSON p, int tile, int x, int y) =>
            Assert.Equal("ok", Post("/DrawServer/SetPixel.php", $"_playerID={p.playerID}&_pass={p.pass}&_imageIndex=0&_spriteIndex={tile}&_x={x}&_y={y}"));

        static bool PaintedOnServer(int tile, int x, int y)
        {
            // The tile is sent as a four-digit index, e.g. 496 as "0496", and times is left empty.
            string reply = Post("/DrawServer/GetDraw.php", $"_imageIndex=0&sprites={tile:0000}&times=");
            int i = y * 64 + x;
            // After the first '|' and the four characters that follow it, each hex digit holds
            // four pixels of the 64-wide tile, the first pixel in its highest bit. Example: pixel
            // (62, 1) is i = 126, so digit 31 past that point, bit 8 >> 2 = 2.
            return (Convert.ToInt32(reply.Substring(reply.IndexOf('|') + 5 + i / 4, 1), 16) & (8 >> i % 4)) != 0;
        }

        /// <summary>Fixed replies by URL path (null: 404) with the game pointed at them; no function: the server is down.</summary>
        sealed class FakeServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system choose a free port.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// This field initializer runs before the constructor body overwrites http_proxy, so it
            /// saves the previous value for Dispose.
            /// </summary>
            readonly string proxy = Environment.GetEnvironmentVariable("http_proxy");

            public FakeServer(Func<string, string> reply)
            {
                listener.Start();
                Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                // With no reply function, the port is closed at once, so the game's connection is
                // refused, as if the server were down.
                if (reply == null) listener.Stop();
                else new Thread(() => { try { while (true) Answer(listener.AcceptTcpClient(), reply); } catch (Exception) { } }) { IsBackground = true }.Start();
            }

            static void Answer(TcpClient client, Func<string, string> reply)
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string path = new Uri(reader.ReadLine().Split(' ')[1]).AbsolutePath, line;
                    int length = 0;
                    while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15));
                    // The form body is drained before answering; its characters are ASCII, so the
                    // character count matches Content-Length.
                    for (char[] body = new char[length]; length > 0 && reader.Read(body, 0, length) is int n && n > 0;) length -= n;
                    string text = reply(path);
                    // Content-Length counts UTF-8 bytes, not characters, since the replies may
                    // hold non-ASCII text. Connection: close makes the client expect no reuse of
                    // the socket.
                    stream.Write(Encoding.UTF8.GetBytes((text == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Length: "
                        + Encoding.UTF8.GetByteCount(text ?? "") + "\r\nConnection: close\r\n\r\n" + text));
                }
            }

            public void Dispose()
            {
                // Stopping the listener makes the pending AcceptTcpClient throw, which ends the
                // answering thread through its catch.
                listener.Stop();
                // Restores the saved value, or removes the variable if none was set.
                Environment.SetEnvironmentVariable("http_proxy", proxy);
            }
        }

        // ---- one test per job ----

        [Fact]
        public void Connect_IdAndPassStored_LabelsFilled_ReconnectsEvery60s()
        {
            Start(game: false);
            int id = PlayerPrefs.GetInt("MegaDraw_PlayerID");
            Assert.NotEqual(0, id);
            Assert.Equal(NewPlayer(id).pass, PlayerPrefs.GetString("MegaDraw_Pass"));
            // The count labels are expected to read the player id plus 130. One more player, added
            // below, should therefore raise them to id + 131.
            Assert.Equal((id + 130).ToString(), Game.Text("ImageSelect_CountPlayers"));
            Assert.Equal((id + 130).ToString(), Game.Text("Game_CountPlayers"));
            Assert.Matches(@"^\d\d\.\d\d %$", Game.Text("ImageSelect_Progress"));

            NewPlayer();
            // 55 seconds is 1650 frames at 1/30 s, still short of the 60 s reconnect, so the label
            // must not have changed yet.
            Game.Seconds(55);
            Assert.Equal((id + 130).ToString(), Game.Text("Game_CountPlayers"));
            Until(() => Game.Text("Game_CountPlayers") == (id + 131).ToString());
            // Reconnecting reuses the stored id instead of registering again.
            Assert.Equal(id, PlayerPrefs.GetInt("MegaDraw_PlayerID"));
            Assert.True(Active("Window_ImageSelect"));
            AssertNoExceptions();
        }

        [Fact]
        public void PictureSelect_AllTilesLoaded_ChoosingOpensTheGame()
        {
            // Tile 300 is column 300 % 32 = 12 of the 32-wide tile grid, so picture columns
            // 768..831. These lie in the white left half, and the pixel painted before start
            // should load as white.
            Paint(NewPlayer(), 300, 3, 4);
            Start(game: false);
            Assert.All(Mc.sprites, s => Assert.NotEqual("", s.lastUpdateStr));
            Assert.Equal(Color.white, Tile(300).texture.GetPixel(3, 4));
            Assert.Equal(Blank, Tile(300).texture.GetPixel(4, 4));
            Assert.False(Active("Window_Connect") || Active("Window_Game"));

            Game.Do("send ImageSelectItem_0 OnClick");
            Assert.Equal(MainController_State.Game, Mc.state);
            Assert.True(Active("Window_Game") && Active("Window_Palette") && !Active("Window_ImageSelect") && Mc.cam_sprites.gameObject.activeSelf);
            // Slot labels show the colour index plus one, so colour 0 (white) reads "1".
            Assert.Equal("1", Game.Text("PaletteSlot_0_Number"));
            // Picture 0's palette is white, blue, red (see the picture-data test), so colour 1 is
            // blue.
            Assert.Equal(Blue, Game.Get<UI2DSprite>("ColorSelect_1_Color").color);
            Assert.Equal("Skin_3", Game.Get<UI2DSprite>("SkinIcon_3").sprite2D.name);
            Assert.Contains(AudioSource.History, l => l.StartsWith("play Sound_StartGame"));
            AssertNoExceptions();
        }

        [Fact]
        public void TileSync_NearbyTilesPolledWithTimes_FullViewPollsAll()
        {
            Start();
            // Zooming to size 1 enters ShowPlayers, where only the tiles around the view are
            // polled.
            Pinch(1f);
            Assert.Equal(MainController_CameraState.ShowPlayers, Mc.cameraState);
            FirstConnectJSON other = NewPlayer();
            // Tile 528 (row 16, column 16) is next to the view's centre, and tile 100 (row 3,
            // column 4) is far away. Painting both shows which of them the nearby poll reaches.
            Paint(other, 528, 5, 7);
            Paint(other, 100, 5, 7);

            Until(() => Tile(528).texture.GetPixel(5, 7) == Blue);
            // At 1028 characters per tile, the bound allows one to eight of the nine nearby tiles.
            Assert.InRange(Mc.imageUpdater.serverResponse.Length, 1028, 8 * 1028); // not the unchanged of the 9
            // The far tile is not polled while zoomed in, so its pixel stays unpainted.
            Assert.Equal(Blank, Tile(100).texture.GetPixel(5, 7));

            Pinch(5f);
            Assert.Equal(MainController_CameraState.ShowImage, Mc.cameraState);
            // Zoomed out to ShowImage, every tile is polled, so the far paint now arrives.
            Until(() => Tile(100).texture.GetPixel(5, 7) == Color.white);
            AssertNoExceptions();
        }

        [Fact]
        public void PaintPixel_RightColourPaintsAndSends_WrongColourNothing()
        {
            Start();
            Pinch(1f);
            // Two pinches: first into ShowPlayers, then down to size 0.1, which enters
            // ShowNumbers.
            Pinch(0.1f);
            Assert.Equal(MainController_CameraState.ShowNumbers, Mc.cameraState);
            Game.Frames(5);
            // Number keys are tile * 4096 + y * 64 + x. Tile 495 is column 15, so pixel x = 62
            // lies at picture column 15 * 64 + 62 = 1022. That is inside the white half (columns
            // below 1024), so its number is "1".
            int label = Mc.numbersController.FindTextMeshIndex(495 * 4096 + 1 * 64 + 62);
            Assert.Equal("1", Mc.numbersController.textMeshes[label].text);

            Tap(0.015f, 0.015f); // tile 496, pixel (1, 1): blue, colour 0 (white) chosen
            Game.Frames(10);
            // A tap with the wrong colour chosen neither paints the pixel locally nor sends it to
            // the server.
            Assert.False(Colors(496).isPaint[1 * 64 + 1]);
            Assert.False(PaintedOnServer(496, 1, 1));

            Tap(-0.015f, 0.015f); // tile 495, pixel (62, 1): white
            Assert.True(Colors(495).isPaint[1 * 64 + 62]);
            Assert.Equal(Color.white, Tile(495).texture.GetPixel(62, 1));
            // A painted pixel's number is hidden by moving it to z = -10, not by removing it.
            Assert.Equal(-10f, Mc.numbersController.textMeshes[label].transform.position.z);
            Assert.Equal(1f, PlayerPrefs.GetFloat("achieve_level_PaintPixel"));
            // The paint reaches the server asynchronously, so the test polls for it.
            Until(() => PaintedOnServer(495, 62, 1));

            // A pixel another player paints loses its number with the next poll.
            label = Mc.numbersController.FindTextMeshIndex(496 * 4096 + 0 * 64 + 1);
            // The number at (1, 0) of tile 496 must first exist and be visible, so the later
            // change to -10 can only come from the other player's paint.
            Assert.True(label != -1 && Mc.numbersController.textMeshes[label].transform.position.z != -10f);
            Paint(NewPlayer(), 496, 1, 0);
            Until(() => Mc.numbersController.textMeshes[label].transform.position.z == -10f);
            AssertNoExceptions();
        }

        [Fact]
        public void CameraAndLayers_PinchSwitchesLayers_PanInsideEdges_NumbersNearCentre()
        {
            // Tile 31 is row 0, column 31, the corner tile the drag below pans towards.
            Paint(NewPlayer(), 31, 60, 60);
            Start();
            Assert.Equal("000", Layers());
            Game.Do("touch 700 1200");
            // The drag moves 30 px per axis each frame, 600 px in all, from (700, 1200) to (100,
            // 600).
            for (int i = 1; i <= 20; i++)
            {
                Game.Frames(1);
                Game.Do($"touch {700 - 30 * i} {1200 - 30 * i}");
            }
            Game.Do("release");
            Game.Frames(1);
            Vector3 pos = Mc.cam_sprites.transform.position;
            // The camera centre should stop between 9.5 and 10.24 on both axes, inside the
            // picture's edge and not past it.
            Assert.InRange(pos.x, 9.5f, 10.24f);
            Assert.InRange(pos.y, 9.5f, 10.24f);

            Pinch(1f);
            Assert.Equal(MainController_CameraState.ShowPlayers, Mc.cameraState);
            Assert.Equal("010", Layers());
            Assert.Equal(Mc.cam_sprites.orthographicSize, Mc.cam_pixelPlayers.orthographicSize);

            Pinch(0.1f);
            float size = Mc.cam_sprites.orthographicSize;
            Assert.Equal(MainController_CameraState.ShowNumbers, Mc.cameraState);
            // The layer string reads grid, players, numbers: ShowNumbers turns on the grid and the
            // numbers and turns off the player markers.
            Assert.Equal("101", Layers());
            Assert.All(new[] { Mc.cam_pixelsGrid, Mc.cam_pixelPlayers, Mc.cam_numbers }, c => Assert.Equal(size, c.orthographicSize));
            Game.Frames(5);
            NumbersController nc = Mc.numbersController;
            var shown = Enumerable.Range(0, nc.textMeshes.Length).Where(i => nc.indexes[i] >= 0).ToList();
            Assert.NotEmpty(shown);
            Assert.All(shown, i =>
            {
                // Tile 31 is blue, colour 1, so every number shown near the view reads "2".
                Assert.Equal("2", nc.textMeshes[i].text);
                Assert.InRange(nc.textMeshes[i].transform.position.x, pos.x - 0.16f, pos.x + 0.16f);
                Assert.InRange(nc.textMeshes[i].transform.position.y, pos.y - 0.16f, pos.y + 0.16f);
            });
            // The pixel painted before start has no number, while its left neighbour (59, 60)
            // still has one.
            Assert.Equal(-1, nc.FindTextMeshIndex(31 * 4096 + 60 * 64 + 60));
            Assert.NotEqual(-1, nc.FindTextMeshIndex(31 * 4096 + 60 * 64 + 59));

            Pinch(5f);
            Assert.Equal(MainController_CameraState.ShowImage, Mc.cameraState);
            Assert.Equal("000", Layers());
            AssertNoExceptions();
        }

        [Fact]
        public void OtherPlayers_MarkerWithNicknameFlagSkin()
        {
            FirstConnectJSON other = NewPlayer();
            Paint(other, 527, 10, 20);
            Start();
            Pinch(1f);
            PixelPlayerItem marker = null;
            // The marker appears once the players reply arrives. It is found by the nickname the
            // server gives the other player.
            Until(() => (marker = Mc.pixelPlayersController.ppItems.FirstOrDefault(m => m.nickNameLabel.text == "Player" + other.playerID)) != null);
            Assert.Equal("PixelPlayerMarker(Clone)", marker.name);
            Assert.Equal(Tile(527).transform, marker.transform.parent);
            Assert.True(Vector3.Distance(marker.transform.localPosition, new Vector3(-0.22f, -0.11f, -0.01f)) < 1e-4f);
            Assert.Equal("Russia", marker.spriteFlag.sprite.name);
            Assert.Equal("Skin_0", marker.spriteSkin.sprite.name);
            AssertNoExceptions();
        }

        [Fact]
        public void LeaderBoard_OpenedPaused_RanksShown_Closed()
        {
            Paint(NewPlayer(), 200, 1, 1);
            Start();
            Game.Do("send Game_BtnLeaderBoard OnClick");
            // Opening the leader board pauses the game and hides the game window and the sprite
            // camera.
            Assert.Equal(MainController_State.Pause, Mc.state);
            Assert.True(Active("Window_LeaderBoard"));
            Assert.False(Active("Window_Game") || Mc.cam_sprites.gameObject.activeSelf);

            Until(() => Active("LeaderBoardItem_0_Player"));
            // The expected ranking is read straight from the server through the second client.
            LB_PlayerInfo[] top = JsonUtility.FromJson<LeaderBoardData>(Post("/DrawServer/GetLeaderBoard.php", "")).players_info;
            for (int i = 0; i < 10; i++)
            {
                string n = "LeaderBoardItem_" + i;
                // Rows below the number of ranked players show a player; the rest of the ten show
                // the empty row.
                Assert.Equal(i < top.Length, Active(n + "_Player"));
                Assert.Equal(i >= top.Length, Active(n + "_Empty"));
                if (i >= top.Length) continue;
                Assert.Equal((i + 1).ToString(), Game.Text(n + "_Rank"));
                Assert.Equal(top[i].NN, Game.Text(n + "_NickName"));
                Assert.Equal("Russia", Game.Text(n + "_FlagName"));
            }

            Game.Do("send LeaderBoard_BtnClose OnClick");
            Assert.False(Active("Window_LeaderBoard"));
            // Closing the board leads back to the picture select window, not to the game.
            Assert.True(Active("Window_ImageSelect"));
            AssertNoExceptions();
        }

        [Fact]
        public void Palette_TutorialChooseDropLongPress_LockedSlots_KeptPerPicture()
        {
            Start();
            PaletteController pc = Mc.paletteController;
            Assert.True(Active("Tutorial_0"));
            // Slots 4 and up start locked; clicking a locked slot opens no picker, while its lock
            // button buys it.
            Assert.All(pc.paletteItems.Skip(4), p => Assert.Equal(PaletteItemState.Locked, p.state));
            Game.Do("send PaletteSlot_4 OnClick");
            Assert.False(Active("Window_ColorsSelect"));
            Game.Do("send PaletteSlot_4_LockUI OnClick");
            Assert.Equal((PaletteItemState.CanHaveColor, 2000), (pc.paletteItems[4].state, RewardedVideoController.Instance.currency));
            Assert.Equal("Buy colors: 1/1", Game.Get<Achieve>("Achieve_BuyColor").label.text);

            Game.Do("send Palette_BtnOpenSelect OnClick");
            Assert.True(Active("Window_ColorsSelect") && Active("Tutorial_1"));
            Assert.Equal(MainController_State.Pause, Mc.state);
            Game.Do("send ColorSelect_2 OnClick");
            Assert.Equal(2, pc.curColorIndex);
            // The chosen colour 2 goes onto the current slot 0, which now shows "3".
            Assert.Equal("3", Game.Text("PaletteSlot_0_Number"));
            Assert.True(Active("Tutorial_2"));
            Game.Do("send ColorsSelect_BtnClose OnClick");
            // The tutorial object is gone only after a frame has run, so the frame is needed
            // before the Find below.
            Game.Frames(1);
            Assert.Equal(MainController_State.Game, Mc.state);
            Assert.Null(Host.Find("Tutorial_2"));
            Assert.Equal(1, PlayerPrefs.GetInt("PaletteController_TutorialWasShown"));

            Game.Do("drop ColorSelect_1 PaletteSlot_1");
            Assert.Equal(PaletteItemState.HasColor, pc.paletteItems[1].state);
            Assert.Equal(Blue, Game.Get<UI2DSprite>("PaletteSlot_1_Color").color);

            Game.Do("send PaletteSlot_2 Press");
            // The long press opens the picker somewhere between about 0.9 and 1.1 s of frames;
            // earlier it must not.
            Game.Seconds(0.9f);
            Assert.False(Active("Window_ColorsSelect"));
            Game.Seconds(0.2f);
            Assert.True(Active("Window_ColorsSelect"));
            Assert.Same(pc.paletteItems[2], pc.curPaletteItem);
            Game.Do("send ColorSelect_1 OnClick");
            Game.Do("send ColorsSelect_BtnClose OnClick");
            Assert.Equal(1, pc.curColorIndex);
            Assert.Equal(4, AudioSource.History.Count(l => l.StartsWith("play Sound_PaletteOnOff")));
            Assert.Equal(3, AudioSource.History.Count(l => l.StartsWith("play Sound_PaletteChangeColor")));

            Start(keepSaves: true);
            // Saved per picture: slot 0 holds the colour 2 chosen in the tutorial, slot 1 the
            // dropped 1, slot 2 the long-press choice 1. Slot 3 was never set, so it reads -1.
            Assert.Equal(new[] { 2, 1, 1, -1 }, Mc.paletteController.paletteItems.Take(4).Select(p => p.colorIndex));
            Assert.Null(Host.Find("Tutorial_0"));
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(SystemLanguage.Russian, "Нет связи с сервером. Проверьте интернет и попробуйте снова.")]
        [InlineData(SystemLanguage.German, "No connection to the server. Check the internet and try again.")]
        public void Message_InSystemLanguage_ObjectShown_GamePaused(SystemLanguage language, string text)
        {
            Application.systemLanguage = language;
            try
            {
                // With the port closed, the connect request fails, so the fail-connection message
                // appears.
                using (new FakeServer(null))
                {
                    Game.Load("MegaDraw");
                    Until(() => Active("Window_Message"));
                }
            }
            finally { Application.systemLanguage = SystemLanguage.English; }
            // German has no text of its own here and is expected to show the English message.
            Assert.Equal(text, Game.Text("Message_Label"));
            Assert.True(Active("Message_FailConnection"));
            Assert.False(Active("Message_WrongVersionApp") || Active("Message_ServerUpdate") || Active("Window_Connect"));
            Assert.Equal(MainController_State.Pause, Mc.state);
            Assert.False(Mc.cam_sprites.gameObject.activeSelf);
        }

        [Fact]
        public void PictureData_PaletteByUse_TileColourIndices_PaintAllPixels()
        {
            Game.Server();
            Game.Load("MegaDraw");
            ColorsController cc = Mc.colorsController;
            // The palette is ordered by pixel count in the 2048x2048 picture: white 1024 * 2048 =
            // 2,097,152, blue 1024 * 1504 = 1,540,096, red 1024 * 544 = 557,056.
            Assert.Equal(new[] { Color.white, Blue, Red }, cc.images[0].palette);
            Assert.All(Colors(0).colors, c => Assert.Equal(0, c));
            Assert.All(Colors(31).colors, c => Assert.Equal(1, c));
            Assert.All(Colors(1023).colors, c => Assert.Equal(2, c));
            // Tile 752 (row 23, column 16) holds picture rows 512-575: red up to 543, blue above.
            Assert.Equal(Enumerable.Range(0, 4096).Select(i => i < 32 * 64 ? 2 : 1), Colors(752).colors);

            // Painting every pixel of tile 752 should give the same split as its colour indices:
            // red up to row 31, blue from row 32.
            Texture2D texture = cc.PaintAllPixels(new Texture2D(64, 64), 0, 752);
            Assert.Equal(Red, texture.GetPixel(10, 31));
            Assert.Equal(Blue, texture.GetPixel(10, 32));
        }

        // ---- the rules the jobs rest on ----

        static string Reply(int errorCode = 0, string version = "1.0", int startHours = -2, int endHours = -1)
        {
            // Server update times are written relative to the current UTC time. With the defaults
            // (-2 to -1 hours), the update window has already passed.
            string Time(int hours) => DateTime.UtcNow.AddHours(hours).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // The versions are written as bare JSON numbers. With the defaults (error 0, version
            // 1.0, past update window), the game should accept the reply.
            return "{\"errorCode\":" + errorCode + ",\"playerID\":7,\"androidVer\":" + version + ",\"iosVer\":" + version
                + ",\"imagesInfo\":[{\"countPlayers\":5,\"imageProgress\":0.25}],\"serverUpdateStart\":\"" + Time(startHours)
                + "\",\"serverUpdateEnd\":\"" + Time(endHours) + "\",\"pass\":\"p\"}";
        }

        /// <summary>
        /// Each row holds a connect reply, a culture (null keeps the current one), and the message
        /// expected, or null for the picture select. Empty or truncated JSON gives WrongVersionApp,
        /// error 3 gives FailConnection, version 1.1 gives WrongVersionApp. An update window around
        /// now gives ServerUpdate, while one in the future is accepted. ru-RU, whose decimal
        /// separator is a comma, must still accept version 1.0.
        /// </summary>
        public static TheoryData<string, string, string> ConnectReplies => new TheoryData<string, string, string>
        {
            { "", null, "Message_WrongVersionApp" },
            { "{\"errorCode\":", null, "Message_WrongVersionApp" },
            { Reply(errorCode: 3), null, "Message_FailConnection" },
            { Reply(version: "1.1"), null, "Message_WrongVersionApp" },
            { Reply(startHours: -1, endHours: 1), null, "Message_ServerUpdate" },
            { Reply(startHours: 1, endHours: 2), null, null },
            { Reply(), "ru-RU", null },
        };

        [Theory]
        [MemberData(nameof(ConnectReplies))]
        public void MegaDrawConnect_ReplyChecked_MessageOrPictureSelect(string reply, string culture, string message)
        {
            CultureInfo old = CultureInfo.CurrentCulture;
            // The culture is restored in finally so a failing case cannot leave ru-RU set for
            // later tests.
            if (culture != null) CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                using (new FakeServer(path => path == "/DrawServer/Connect.php" ? reply : null))
                {
                    Game.Load("MegaDraw");
                    // FakeServer answers only the connect path; any other path gets a 404.
                    Until(() => Active("Window_Message") || Active("Window_ImageSelect"));
                }
            }
            finally { CultureInfo.CurrentCulture = old; }
            Assert.Equal(message != null, Active("Window_Message"));
            foreach (string m in new[] { "Message_FailConnection", "Message_WrongVersionApp", "Message_ServerUpdate" })
                Assert.Equal(m == message, Active(m));
            // The reply's countPlayers of 5 is expected to show as 135, 130 more.
            if (message == null) Assert.Equal("135", Game.Text("ImageSelect_CountPlayers"));
        }

        [Fact]
        public void MegaDrawConnect_OnIosTheIosVersionIsChecked()
        {
            Application.platform = RuntimePlatform.IPhonePlayer;
            try
            {
                // Only iosVer is raised to 1.1, so the wrong-version message appears only if the
                // iOS value is the one checked.
                using (new FakeServer(path => path == "/DrawServer/Connect.php" ? Reply().Replace("\"iosVer\":1.0", "\"iosVer\":1.1") : null))
                {
                    Game.Load("MegaDraw");
                    Until(() => Active("Window_Message") || Active("Window_ImageSelect"));
                }
            }
            finally { Application.platform = RuntimePlatform.Android; }
            Assert.True(Active("Message_WrongVersionApp"));
        }

        [Fact]
        public void MegaDrawPictureData_ColoursOfEqualCount_BothInThePaletteInTheOrderFound()
        {
            Game.Server();
            Game.Load("MegaDraw");
            ColorsController cc = Mc.colorsController;
            cc.tex = new Texture2D(2048, 2048);
            // The bottom half red, the top half (read first) blue.
            cc.tex.SetPixels(Enumerable.Range(0, 2048 * 2048).Select(i => i < 2048 * 1024 ? Red : Blue).ToArray());
            cc.ParseImageToColorsArrays();
            // Blue and red each fill half the picture. The tie keeps the order found, blue first,
            // and the bottom tile 1023 is then colour 1.
            Assert.Equal(new[] { Blue, Red }, cc.images[0].palette);
            Assert.All(Colors(1023).colors, c => Assert.Equal(1, c));
        }

        [Theory]
        [InlineData(528, "049505270559049605280560049705290561")]
        [InlineData(31, "0030006200310063")]
        [InlineData(992, "0960099209610993")]
        public void MegaDrawImageUpdater_NearbyTilesClippedAtEdges_FourDigitIndices(int centre, string sprites)
        {
            Game.Server();
            Game.Load("MegaDraw");
            Mc.ChangeCameraState(MainController_CameraState.ShowPlayers);
            // The nearby tiles come back column by column, each column from the row above to the
            // row below. Centre 528 gives all nine, from 495 to 561. Corner tiles 31 and 992 keep
            // only the four inside the grid.
            int[] near = Mc.imageUpdater.GetNearestSpritesIndexes(centre);
            Assert.Equal(sprites, Mc.imageUpdater.ArrayIntToString(near));
            // GetTimes gives one '|'-separated entry per tile; for 528, 36 / 4 = 9 entries.
            Assert.Equal(sprites.Length / 4, Mc.imageUpdater.GetTimes(near).Split('|').Length);
        }

        [Fact]
        public void MegaDrawPixelPlayers_BadEntriesSkipped_CappedPerTile()
        {
            Start();
            Pinch(1f);
            string infos = string.Join(",", Enumerable.Range(0, 60).Select(i => "{\"PI\":" + i + ",\"NN\":\"n" + i + "\",\"C\":1,\"S\":2}"));
            // Bad tile entries come first: tile -1, tile 1024 (past the last tile 1023), a null
            // player list and a null entry. They are followed by 60 valid players on tile 496.
            string reply = "{\"pp_datas\":[{\"SI\":-1,\"pp_infos\":[{\"PI\":0}]},{\"SI\":1024,\"pp_infos\":[{\"PI\":0}]},"
                + "{\"SI\":5,\"pp_infos\":null},null,{\"SI\":496,\"pp_infos\":[" + infos + "]}]}";
            using (new FakeServer(path => path == "/MegaDrawServer/GetPlayers.php" ? reply : null))
                Until(() => Mc.pixelPlayersController.ppItems.Count > 0, 5);
            var items = Mc.pixelPlayersController.ppItems;
            // Only the first 50 players of a tile get markers, in reply order, so the last is n49.
            Assert.Equal(50, items.Count);
            Assert.All(items, m => Assert.Equal(Tile(496).transform, m.transform.parent));
            Assert.Equal("n49", items[49].nickNameLabel.text);
            Assert.Equal("USA", items[0].spriteFlag.sprite.name);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void MegaDrawPaletteTutorial_EmptySlotOpensPicker_OneCloseEndsItOnSlot0_NotShownAgain()
        {
            Start();
            Game.Do("send PaletteSlot_1 OnClick");
            Assert.True(Active("Window_ColorsSelect") && Active("Tutorial_1"));
            Assert.Same(Mc.paletteController.paletteItems[1], Mc.paletteController.curPaletteItem);

            Game.Do("send ColorsSelect_BtnClose OnClick");
            Game.Frames(1);
            Assert.True(Host.Find("Tutorial_1") == null && Host.Find("Tutorial_2") == null);
            // Closing the picker on its first tutorial step ends the tutorial (state -1). The
            // current slot goes back to slot 0 with colour 0.
            Assert.Equal(-1, Mc.paletteController.tutorialState);
            Assert.Same(Mc.paletteController.paletteItems[0], Mc.paletteController.curPaletteItem);
            Assert.Equal(0, Mc.paletteController.curColorIndex);
        }

        [Fact]
        public void MegaDrawPalette_SlotWithNoColourSavedForTheNextPictureIsEmpty()
        {
            Start();
            Game.Do("drop ColorSelect_1 PaletteSlot_1");
            // Reusing picture 0's data as picture 1 makes a second picture without a second image
            // file.
            Mc.colorsController.images = new[] { Mc.colorsController.images[0], Mc.colorsController.images[0] };
            Mc.currentImage = 1;
            Mc.paletteController.Initialization();
            Assert.Equal((-1, PaletteItemState.CanHaveColor), (Mc.paletteController.paletteItems[1].colorIndex, Mc.paletteController.paletteItems[1].state));
        }

        [Fact]
        public void BoughtSlots_TiersFromKeyCount_ClaimsUntilNextTier_LastTierCompletes()
        {
            Start();
            Game.Do("send PaletteSlot_4_LockUI OnClick");
            Game.Do("send AchievementsButton OnClick");
            Achieve a = Game.Get<Achieve>("Achieve_BuyColor");
            // 2 keys: tiers 1, 1, 1, 1, 2.
            Assert.Equal(new float[] { 1, 1, 1, 1, 2 }, a.levels);
            for (int i = 0; i < 5; i++) // the fifth tier needs 2: refused
            {
                Game.Do("send Achieve_BuyColor_Get OnClick");
                Game.Frames(1);
            }
            // Each claim pays one more than the one before: four claims give 1 + 2 + 3 + 4 = 10.
            // The fifth tier needs two bought slots, so it pays nothing yet.
            Assert.Equal((1 + 2 + 3 + 4, "Buy colors: 1/2"), (Pet.CustomCurrencyData.Instance.customCurrency, a.label.text));
            Assert.False(Active("Achieve_BuyColor_Get") || Active("AchievementsIndicator"));

            Game.Do("send PaletteSlot_5_LockUI OnClick");
            Game.Frames(1);
            Assert.True(Active("AchievementsIndicator"));
            Game.Do("send Achieve_BuyColor_Get OnClick");
            Game.Frames(1);
            // The second bought slot unlocks the fifth claim, which pays 5, for a total of 15, and
            // completes the achievement.
            Assert.Equal(15, Pet.CustomCurrencyData.Instance.customCurrency);
            Assert.Equal("Buy colors: 2/2", a.label.text);
            Assert.True(a.completeObject.activeSelf);
            Assert.False(a.btnGetParent.activeSelf);
            Assert.All(a.dots, d => Assert.True(d.activeSelf));
            Assert.False(Active("AchievementsIndicator"));
        }
    }
}
