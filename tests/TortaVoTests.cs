/*
 * Drives the TortaVo paint-by-number game end to end as a user would, and checks the results with
 * xUnit. The static TortaVoGame helper turns each action into Game.Do command strings (a camera
 * image, a message sent to a named object, touches, a release) and advances frames or seconds
 * between them. It then reads results back through named objects, PlayerPrefs and the Host object
 * list. Most test classes begin with Start, which loads the game, imports the 2x3 test photo and
 * accepts it, so they share a saved picture in slot 0. Each test then acts, and many finish by
 * asserting that Host.Exceptions is empty.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using TortaVo;
using UnityEngine;
using Xunit;
using static Tests.Game;
using static Tests.TortaVoGame;

namespace Tests
{
    /// <summary>The picture maker played as a user: a photo on the device camera, slots, buttons, taps.</summary>
    static class TortaVoGame
    {
        /// <summary>
        /// Grey is 128/255 per channel, so it differs from Unity's Color.gray (0.5); the tests
        /// expect Color.gray as the shade a wrongly tapped block turns, so the two must not be
        /// mixed up.
        /// </summary>
        public static readonly Color Grey = new Color(128f / 255f, 128f / 255f, 128f / 255f), Red = new Color(1f, 0f, 0f);
        /// <summary>
        /// Paths of the generated PNGs, filled on first use so each image is written once per
        /// process.
        /// </summary>
        static string photo, colours;

        /// <summary>
        /// These properties call Game.Get or read GameManager.instance on every access and do not
        /// cache, so each call sees whatever the latest Game.Load produced.
        /// </summary>
        public static UIController UI => Game.Get<UIController>("UI");
        public static PictureImporter Importer => Game.Get<PictureImporter>("PictureImporter");
        public static GameManager Manager => GameManager.instance;

        /// <summary>
        /// SetPixels fills from the bottom row up, left to right, so pixels needs w*h entries in
        /// that order. For Photo, the list white, Red / Grey, Red / black, black gives a bottom row
        /// of white and red and a top row of black and black.
        /// </summary>
        static string Png(string name, int w, int h, params Color[] pixels)
        {
            Texture2D t = new Texture2D(w, h);
            t.SetPixels(pixels);
            // CreateTempSubdirectory returns a new unique directory on each call, so a repeated
            // file name never overwrites an earlier image.
            string file = Path.Combine(Directory.CreateTempSubdirectory("tortavo").FullName, name);
            File.WriteAllBytes(file, t.EncodeToPNG());
            return file;
        }

        /// <summary>2x3 pixels, top row first: black black / grey red / white red.</summary>
        public static string Photo => photo ??= Png("photo.png", 2, 3, Color.white, Red, Grey, Red, Color.black, Color.black);

        /// <summary>Columns white, grey, a grey close to it, red, black.</summary>
        public static string Colours => colours ??= Png("colours.png", 5, 1, Color.white, Grey, new Color(115f / 255f, 115f / 255f, 115f / 255f), Red, Color.black);

        /// <summary>Slot 0 clicked, the photo taken and imported (blocks: both ends of the size slider).</summary>
        public static void Take(int blocks = 0, string file = null, int slot = 0)
        {
            // Pinning both ends of the block slider to one value fixes the import size; Start
            // passes 4 to get the 2x3 picture. With 0 the slider is left alone, and the photo
            // imports at 18x32 (see ImportCutsReducesAndShows).
            if (blocks > 0) UI.MinBlocks = UI.MaxBlocks = blocks;
            // The camera image must be set before the slot click opens the camera window, because
            // the take button captures whatever is on screen.
            Game.Do("screen " + (file ?? Photo));
            Game.Do("send GalleryCell" + slot + " OnClick");
            Game.Do("send TakePictureButton OnClick");
            Loaded();
        }

        /// <summary>
        /// The first frame lets the loading window appear. The loop then waits up to 300 frames
        /// while it stays active, and the last frame lets the finished import settle. If loading
        /// outlasts 300 frames it returns without failing, and the caller's asserts report the
        /// problem.
        /// </summary>
        public static void Loaded()
        {
            Game.Frames(1);
            for (int i = 0; i < 300 && Active("LoadingWindow"); i++) Game.Frames(1);
            Game.Frames(1);
        }

        public static void Accept() { Game.Do("send SettingsAcceptButton OnClick"); Game.Frames(1); }

        /// <summary>A device (new unless keepSaves) with the picture of 2x3 blocks accepted in slot 0.</summary>
        public static void Start(bool keepSaves = false)
        {
            Game.Load("TortaVo", keepSaves);
            Take(4);
            Accept();
            Vibration.History.Clear();
        }

        /// <summary>
        /// Loads a fresh device, then writes one int pref; callers must Game.Load again with saves
        /// kept for the game to read it.
        /// </summary>
        public static void Saved(string key, int value) { Game.Load("TortaVo"); PlayerPrefs.SetInt(key, value); }

        public static void Back() { Game.Do("send GameBackButton OnClick"); Game.Frames(2); }

        /// <summary>
        /// Reloads with saves kept and opens slot 0, so the saved picture in that slot is loaded
        /// and shown again.
        /// </summary>
        public static void Reopen()
        {
            Game.Load("TortaVo", true);
            Game.Do("send GalleryCell0 OnClick");
            Loaded();
        }

        /// <summary>
        /// n counts palette entries from 1; PaletteColor1 is the first colour of the imported
        /// palette.
        /// </summary>
        public static void Colour(int n) => Game.Do("send PaletteColor" + n + " OnClick");

        /// <summary>Centres of the unpainted blocks showing that number (their labels), top row first.</summary>
        public static Vector3[] Blocks(int number)
        {
            // Only active NumberLabel objects whose local z is not -15 count. Sorting by
            // descending y and then ascending x orders them top row first, left to right, so
            // Blocks(4)[0] is the top-left black block of the test photo.
            return Host.All.Where(g => g.name == "NumberLabel" && g.activeSelf && g.transform.localPosition.z != -15f
                && g.GetComponent<TextMesh>().text == number.ToString()).Select(g => g.transform.position)
                .OrderByDescending(v => v.y).ThenBy(v => v.x).ToArray();
        }

        /// <summary>A finger on the screen point that the main camera shows the world point at.</summary>
        public static void Press(Vector3 w)
        {
            // Inverts the orthographic projection. The vertical half-extent is orthographicSize
            // and the horizontal one is orthographicSize times the aspect ratio. A world point
            // level with the camera maps to Screen.width / 2, and one orthographicSize above the
            // camera maps to y = Screen.height.
            Camera c = Camera.main;
            Vector3 p = c.transform.position;
            float x = ((w.x - p.x) / (c.orthographicSize * Screen.width / Screen.height) + 1f) / 2f * Screen.width;
            float y = ((w.y - p.y) / c.orthographicSize + 1f) / 2f * Screen.height;
            // InvariantCulture keeps the decimal point a dot, so the touch command parses the same
            // under any culture.
            Game.Do(string.Format(CultureInfo.InvariantCulture, "touch {0} {1}", x, y));
        }

        public static void Release(int frames = 2) { Game.Do("release"); Game.Frames(frames); }

        /// <summary>
        /// One frame between touch and release keeps this short enough to count as a tap.
        /// TouchTooLongForATapTooShortForAHoldPaintsNothing shows that four frames is already too
        /// long.
        /// </summary>
        public static void Tap(Vector3 w) { Press(w); Game.Frames(1); Release(); }

        /// <summary>Held still past the hold time, moved along the path, released.</summary>
        public static void Drag(params Vector3[] path)
        {
            // The 0.35-second hold before the first move is what makes the touch a hold. After
            // that, each later point gets its own frame, so every block on the path is crossed.
            Press(path[0]);
            Game.Seconds(0.35f);
            foreach (Vector3 w in path.Skip(1)) { Press(w); Game.Frames(1); }
            Release();
        }

        public static void PaintAll()
        {
            // Colours 1 to 4 match the four-colour palette of the test photo. Blocks(n) is read
            // once per colour, after selecting it, and each block still unpainted at that point is
            // tapped.
            for (int n = 1; n <= 4; n++)
            {
                Colour(n);
                foreach (Vector3 b in Blocks(n)) Tap(b);
            }
        }

        /// <summary>Two fingers on the middle row, gap px apart, moving apart by step px a frame each.</summary>
        public static void Pinch(int gap, int step, int frames, Action check = null)
        {
            for (int i = 0; i < frames; i++)
            {
                // Finger x positions are 360 minus and plus (gap / 2 + i * step), on screen row
                // 960. With gap 120 and step 3 over 80 frames, frame 0 is at 300 and 420 and frame
                // 79 at 63 and 657. With gap 540 and step -3 over 60 frames, the fingers close
                // from 90 and 630 down to 267 and 453.
                Game.Do("touch " + (360 - gap / 2 - i * step) + " 960 " + (360 + gap / 2 + i * step) + " 960");
                Game.Frames(1);
                // The check runs after every frame, so a bound is verified throughout the gesture
                // and not only at its end.
                check?.Invoke();
            }
            Release();
        }

        public static void Pan(int dx, int dy, int frames)
        {
            // One finger starts at screen point (100, 300) and moves dx, dy each frame; Pan(20,
            // 20, 20) ends at (480, 680).
            for (int i = 0; i < frames; i++) { Game.Do("touch " + (100 + i * dx) + " " + (300 + i * dy)); Game.Frames(1); }
            Release();
        }

        /// <summary>The sheet's colour at a world point: the pixel of the row strip under it.</summary>
        public static Color Pixel(Vector3 w)
        {
            // The strip whose centre is nearest in y stands for the row. The x offset from the
            // strip's left edge, divided by its width, picks the texel column, sampled at the
            // texture's middle row. A point at the strip's centre reads column width / 2.
            SpriteRenderer strip = Strips().OrderBy(s => Math.Abs(s.transform.position.y - w.y)).First().GetComponent<SpriteRenderer>();
            Texture2D t = strip.sprite.texture;
            return t.GetPixel((int)((w.x - strip.transform.position.x + strip.size.x / 2) / strip.size.x * t.width), t.height / 2);
        }

        /// <summary>
        /// Each row of the sheet is drawn by one active EmptySprite, so the count equals the row
        /// count, for example 32 for an 18x32 import.
        /// </summary>
        public static GameObject[] Strips() => Host.All.Where(g => g.name == "EmptySprite" && g.activeSelf).ToArray();
        /// <summary>
        /// With active false, pooled inactive objects are counted too, which
        /// PoolsHandOutGrowAndTakeBack uses to measure pool size.
        /// </summary>
        public static int Count(string name, bool active) => Host.All.Count(g => g.name == name && (!active || g.activeSelf));
        public static PaletteSprite Palette(int n) => Game.Get<PaletteSprite>("PaletteColor" + n);
        public static SequinGalleryCell Cell(int slot) => Game.Get<SequinGalleryCell>("GalleryCell" + slot);
        /// <summary>
        /// Returns the star's sprite name, which the tests compare against EmptyStar and
        /// FilledStar.
        /// </summary>
        public static string Star(int n) => Game.Get<UI2DSprite>("RankStar" + n).sprite2D.name;
        public static string Pref(string key) => PlayerPrefs.GetString(key);
        public static int Int(string key) => PlayerPrefs.GetInt(key);

        /// <summary>
        /// Sends the raw value and returns the value the slider shows afterwards, so any clamp is
        /// visible: before the first size is unlocked, 0.9 comes back as 0.5.
        /// </summary>
        public static string Slider(float value)
        {
            Game.Do("send SizeSliderInput OnInvisibleSliderValueChange " + value.ToString(CultureInfo.InvariantCulture));
            return Game.Get<UISlider>("SizeSlider").value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>One test per job of the picture maker.</summary>
    public class TortaVoJobs
    {
        [Fact]
        public void GallerySlotsLoadChooseDelete()
        {
            Start();
            Colour(4);
            Tap(Blocks(4)[0]);
            Back();
            Game.Load("TortaVo", true);
            SequinGalleryCell cell = Cell(0);
            // One of six blocks painted is 16.67%, and the label shows "16%", so the figure is cut
            // down, not rounded.
            Assert.Equal((GalleryStates.WithSaveNotFinished, "16%", 1280), (cell.state, Text("GalleryCell0Progress"), cell.ImagePreview.sprite2D.texture.height));
            Assert.True(Active("GalleryCell0Progress") && Active("GalleryCell0Delete"));

            Game.Do("send GalleryCell0 OnClick");
            Loaded();
            Assert.True(Active("GameWindow") && Active("PaletteColor4"));
            Assert.Equal(1, Manager.PaintedCounter);
            Back();

            // Deleting must clear the index list, the preview file and all three per-slot prefs;
            // the reload below checks that the empty state persists.
            Game.Do("send GalleryCell0Delete OnClick");
            Game.Frames(1);
            Assert.Equal((GalleryStates.Empty, "{\"Items\":[]}"), (cell.state, Pref("IndexList")));
            Assert.False(File.Exists(Application.persistentDataPath + "/PreviewImages/0.png"));
            Assert.False(PlayerPrefs.HasKey("SequinSave0Length") || PlayerPrefs.HasKey("SequinSave0L0") || PlayerPrefs.HasKey("SequinSave0Counter"));
            Game.Load("TortaVo", true);
            Assert.Equal(GalleryStates.Empty, Cell(0).state);
            Game.Do("send GalleryCell0 OnClick");
            // An empty slot opens the camera, not the game window.
            Assert.True(Active("CameraWindow"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PhotoTakenAndSaved()
        {
            Game.Load("TortaVo");
            Game.Do("screen " + Photo);
            Game.Do("send GalleryCell0 OnClick");
            Assert.True(Active("CameraWindow"));

            // The save buttons write to the device's pictures folder (a fixed path in the game).
            const string pictures = "/mnt/sdcard/Pictures";
            // Existing files are listed first so only the files this test creates are compared and
            // deleted.
            string[] before = Directory.GetFiles(pictures, "*", SearchOption.AllDirectories);
            Game.Do("send SaveDonePictureButton OnClick");
            Game.Frames(2);
            Game.Do("send SavePictureButton OnClick");
            Game.Frames(2);
            // Sorting by path length puts the file saved directly in Pictures before the one in
            // the TortaVo subfolder, which is the order the regex expects.
            string[] made = Directory.GetFiles(pictures, "*", SearchOption.AllDirectories).Except(before).OrderBy(f => f.Length).ToArray();
            // Files are deleted before the asserts so the shared pictures folder is cleaned even
            // when an assert fails.
            foreach (string f in made) File.Delete(f);
            Assert.Matches("^/mnt/sdcard/Pictures/TortaVo_[-0-9]+\\.png /mnt/sdcard/Pictures/TortaVo/TortaVo_[-0-9]+\\.png$", string.Join(" ", made));
            string[] toasts = Host.All.Where(g => g.GetComponent<Toast>() != null).Select(g => g.GetComponent<UILabel>().text).ToArray();
            Assert.Equal(new[] { "Capture image at " + made[0], "Capture image at " + pictures + "/TortaVo" }, toasts);

            Game.Seconds(1.1f);
            Game.Do("send TakePictureButton OnClick");
            Game.Frames(1);
            Texture2D source = Manager.SourceImage;
            Assert.Equal(new[] { Screen.width, Screen.height }, new[] { source.width, source.height });
            // GetPixel counts from the bottom-left. With the photo stretched to the screen, y 100
            // falls in its bottom row (white, red) and y 1200 in its top row (black).
            Assert.Equal(new[] { Color.white, Red, Color.black }, new[] { source.GetPixel(100, 100), source.GetPixel(600, 100), source.GetPixel(600, 1200) });
            Assert.True(Active("SettingsWindow") && Active("LoadingWindow"));
            // The take button's collider stays off while the import runs, blocking a second
            // capture, and is back on within seven frames.
            Assert.False(Game.Get<BoxCollider>("TakePictureButton").enabled);
            Game.Frames(7);
            Assert.True(Game.Get<BoxCollider>("TakePictureButton").enabled);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ImportCutsReducesAndShows()
        {
            Game.Load("TortaVo");
            Take();
            // With the slider left at its defaults, the photo imports at 18x32 blocks and the
            // loading bar ends full.
            Assert.Equal((18, 32, 1f), (Importer.BlockCountX, Importer.BlockCountY, MathF.Round(Game.Get<UI2DSprite>("LoadingBar").fillAmount, 3)));
            Assert.False(Active("LoadingWindow"));
            Assert.True(Active("PaletteGrid") && Active("SettingsWindow"));
            Assert.Equal(new[] { Color.white, Grey, Red, Color.black }, Enumerable.Range(1, 4).Select(n => Palette(n).Color));
            Vector3[] black = Blocks(4);
            // The 576 cells equal 18 x 32. The 198 black blocks are 11 full rows of 18, the top
            // third of 32 rows rounded up.
            Assert.Equal((32, 576, 198, 198), (Strips().Length, Manager.CellsToDraw, Manager.ColorsLeft[3], black.Length));
            Assert.Equal(Color.black, Pixel(black[0]));
            Assert.Equal(Red, Pixel(Blocks(3)[0]));

            Assert.Equal("0.3", Slider(0.3f));
            Game.Do("send SettingsImportButton OnClick");
            Game.Frames(2);
            // After two frames the bar sits between 1% and 50%, which shows the re-import runs
            // across several frames.
            Assert.InRange(Game.Get<UI2DSprite>("LoadingBar").fillAmount, 0.01f, 0.5f);
            Loaded();
            // A slider value of 0.3 gives 15x26 blocks, so 26 strips and 390 cells.
            Assert.Equal((15, 26, 26, 390), (Importer.BlockCountX, Importer.BlockCountY, Strips().Length, Manager.CellsToDraw));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PaintCellsToTheWin()
        {
            Start();
            Colour(4);
            Vector3[] black = Blocks(4);
            // Both black blocks of the 2x3 picture lie in its top row, so one drag across them
            // finishes colour 4.
            Drag(black[0], black[1]);
            Assert.Equal(new[] { Color.black, Color.black }, black.Select(Pixel));
            Assert.True(Palette(4).done.activeSelf && !Palette(4).label.activeSelf);

            Colour(3);
            Vector3 white = Blocks(1)[0];
            // Red is selected while a white block is tapped, so the block turns grey, plays
            // WrongColor and vibrates once with the value 50.
            Tap(white);
            Assert.Equal(Color.gray, Pixel(white));
            Assert.Contains("play WrongColor on SoundController", AudioSource.History);
            Assert.Equal(new long[] { 50 }, Vibration.History);
            Vector3 red = Blocks(3)[0];
            Tap(red);
            // The painted count is now 3: two black blocks and one red.
            Assert.Equal((Red, 3), (Pixel(red), Manager.PaintedCounter));

            Assert.False(Active("WinWindow"));
            PaintAll();
            Assert.True(Active("WinWindow"));
            Assert.Contains("play Win on SoundController", AudioSource.History);
            // All six blocks painted sets the win pref for slot 0 and marks the cell as finished.
            Assert.Equal((6, 1, GalleryStates.WithSaveFinished), (Manager.PaintedCounter, Int("SequinGallery.CurrentCell_IsWin_index_0"), Cell(0).state));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void SaveAutosaveBackAndResume()
        {
            Start();
            // Accepting writes the picture's parameters and index at once, before anything is
            // painted.
            Assert.Contains("\"blockCountX\":2,\"blockCountY\":3,\"cellsToDraw\":6,\"galleryCellIndex\":0", Pref("SequinSaveParameters0"));
            Assert.Equal(("{\"Items\":[0]}", 3, GalleryStates.WithSaveNotFinished), (Pref("IndexList"), Int("SequinSave0Length"), Cell(0).state));
            Assert.True(File.Exists(Application.persistentDataPath + "/PreviewImages/0.png"));

            Colour(4);
            Tap(Blocks(4)[0]);
            // A tap alone does not write the row. SequinSave0L2 holds the top row (rows are keyed
            // from the bottom), and it gains the painted flag only after the five-second wait.
            Assert.DoesNotContain("true", Pref("SequinSave0L2"));
            Game.Seconds(5f);
            Assert.Equal("{\"Items\":[{\"colorID\":3,\"isPainted\":true},{\"colorID\":3,\"isPainted\":false}]}", Pref("SequinSave0L2"));
            Assert.Equal(1, Int("SequinSave0Counter"));

            Colour(2);
            Vector3 grey = Blocks(2)[0];
            Tap(grey);
            // Back saves straight away, so the counter reaches 2 and the label shows 2/6 as "33%"
            // without waiting for the autosave.
            Back();
            Assert.Equal((2, "33%", 0), (Int("SequinSave0Counter"), Text("GalleryCell0Progress"), Strips().Length));

            Reopen();
            Assert.Equal((2, Grey, 1, true), (Manager.PaintedCounter, Pixel(grey), Blocks(4).Length, Palette(2).done.activeSelf));
            // Remaining counts per colour after one black and one grey block: white 1, grey 0, red
            // 2, black 1.
            Assert.Equal(new[] { 1, 0, 2, 1 }, Manager.ColorsLeft);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void FreeHintLightsCountsDownAndSpendsItsItem()
        {
            Start();
            Assert.True(Active("HintReady"));
            Colour(3);
            Game.Do("send HintButton OnClick");
            Game.Frames(2);
            // The free hint also drops the saved hint count to 0 here.
            Assert.Equal(("0", 0), (Text("HintCountLabel"), Int("SequinSaveHints")));
            Assert.True(Active("HintSprite") && Active("HintTimeLabel"));
            Color hint = Importer.HintColor;
            // Every block of the selected colour 3 takes the hint colour, while blocks of other
            // colours keep theirs.
            Assert.All(Blocks(3), b => Assert.Equal(hint, Pixel(b)));
            Assert.NotEqual(hint, Pixel(Blocks(4)[0]));
            Assert.Equal("play HintArrived on SoundController", AudioSource.History.Last());
            Game.Seconds(2f);
            Assert.Equal("117", Text("HintTimeLabel"));

            TimeBasedItem item = Game.Get<TimeBasedItem>("HintTimer");
            Assert.True(item.available);
            Game.Seconds(8.2f);
            Assert.False(item.available);
            Assert.True(Active("HintWait") && !Active("HintReady"));
            // Refused while the item waits: the running hint is not started again.
            Game.Do("send HintButton OnClick");
            Game.Frames(2);
            Assert.InRange(int.Parse(Text("HintTimeLabel")), 108, 110);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void RankPicturesLeftAndSizeLimit()
        {
            Game.Load("TortaVo");
            // Before any picture is made there is no rank, one picture is left to the first edge,
            // and the first size is locked.
            Assert.Equal(new[] { "", "1", "EmptyStar" }, new[] { Text("RankLabel"), Text("PicturesLeftLabel"), Star(1) });
            Assert.True(Active("SizeLock1"));
            Take();
            // The slider is clamped at 0.5 while the first size lock holds.
            Assert.Equal("0.5", Slider(0.9f));

            Accept();
            // Accepting counts one created picture, which reaches the first rank and fills star 1.
            Assert.Equal((1, "Beginner", "2", "FilledStar"), (Int("SequinSavePicturesCreated"), Text("RankLabel"), Text("PicturesLeftLabel"), Star(1)));
            Back();
            Take(slot: 1);
            Assert.True(!Active("SizeLock1") && Active("SizeLock2"));
            // Unlocking the first size raises the slider's limit from 0.5 to 0.6.
            Assert.Equal(("0.5", "0.6", 0.6f), (Slider(0.9f), Slider(0.6f), UI.SizeValue));
        }

        [Fact]
        public void PinchZoomPanAndLabels()
        {
            Game.Load("TortaVo");
            Take();
            Accept();
            Camera camera = Camera.main;
            Transform labels = Game.Find("LabelsSpawner").transform;
            Assert.Equal(4.096f, camera.orthographicSize, 3);
            Assert.Equal(-15f, labels.position.z);
            // At full zoom-out the pan barely moves the camera; the sum of both offsets stays
            // below 0.02.
            Pan(20, 20, 20);
            Assert.InRange(Math.Abs(camera.transform.position.x) + Math.Abs(camera.transform.position.y), 0f, 0.02f);
            Pinch(120, 3, 80, () => Assert.InRange(camera.orthographicSize, 0.12f, 4.096f));
            Assert.InRange(camera.orthographicSize, 0.12f, 0.2f);
            // Zoomed in, the labels move from z -15 to -0.15.
            Assert.Equal(-0.15f, labels.position.z);
            Pan(20, 0, 40);
            // A finger moving right moves the camera left, and the camera stops no further than x
            // = -1.008.
            Assert.InRange(camera.transform.position.x, -1.008f, -0.9f);
            Assert.Equal(0f, camera.transform.position.y);
            // Zooming out pulls the camera back inside the edges that follow the zoom.
            float zoomedX = camera.transform.position.x;
            Pinch(540, -3, 60);
            Assert.True(camera.orthographicSize > 3.5f);
            // After zooming back out, x lies between a quarter of its zoomed value and 0.
            Assert.InRange(camera.transform.position.x, zoomedX / 4, 0f);
            Assert.Equal(-15f, labels.position.z);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void NamedSoundsAndMute()
        {
            Game.Load("TortaVo");
            Game.Do("send SoundButton OnClick");
            // The first click plays Click unmuted, then mutes and stores 1 in SequinSaveSound.
            Assert.True(Active("SoundOffSprite") && Int("SequinSaveSound") == 1);
            Assert.Equal("play Click on SoundController", AudioSource.History.Last());
            Start(true);
            Assert.True(Game.Get<AudioSource>("SoundController").mute);
            // No colour is chosen before this tap, so it is a wrong-colour tap. The sound is
            // logged as muted, and with sound off there is no vibration.
            Tap(Blocks(4)[0]);
            Assert.Equal("play WrongColor on SoundController (muted)", AudioSource.History.Last());
            Assert.Empty(Vibration.History);
            Game.Do("send GameBackButton OnClick");
            Assert.Equal("play Click on SoundController (muted)", AudioSource.History.Last());
            Game.Do("send SoundButton OnClick");
            Assert.False(Active("SoundOffSprite") || Game.Get<AudioSource>("SoundController").mute);
        }

        [Fact]
        public void PoolsHandOutGrowAndTakeBack()
        {
            Game.Load("TortaVo");
            // The pools hold 400 labels and 40 strips before any import.
            Assert.Equal(new[] { 400, 40 }, new[] { Count("NumberLabel", false), Count("EmptySprite", false) });
            Take();
            // 576 cells need 576 labels, so the label pool grows past its 400, while 32 of the 40
            // strips are used.
            Assert.Equal(new[] { 576, 576, 32 }, new[] { Count("NumberLabel", false), Count("NumberLabel", true), Count("EmptySprite", true) });
            Game.Do("send SettingsBackButton OnClick");
            Game.Frames(1);
            // Leaving settings returns every label and strip, leaving none active.
            Assert.Equal(new[] { 0, 0 }, new[] { Count("NumberLabel", true), Count("EmptySprite", true) });
            Take();
            // A second import reuses the grown pool: 576 labels in total and still 40 strips.
            Assert.Equal(new[] { 576, 40, 32 }, new[] { Count("NumberLabel", false), Count("EmptySprite", false), Count("EmptySprite", true) });
        }
    }

    /// <summary>The parser's options and counts, through the importer and directly.</summary>
    public class TortaVoParserRules
    {
        /// <summary>
        /// The Colours image has five columns with two close greys. Without cutting, all five
        /// colours stay. With cutting and keeping, all five are kept even though the count is 2.
        /// With cutting alone, they are reduced to 2. In sequin mode with cutting, the close greys
        /// merge to leave 4, on a 12x46 grid.
        /// </summary>
        [Theory]
        [InlineData(false, false, false, 12, 5, 18, 32)]  // close greys kept apart
        [InlineData(false, true, true, 2, 5, 18, 32)]     // keep colours: every sampled colour, whatever the count
        [InlineData(false, true, false, 2, 2, 18, 32)]    // reduced to the colour count
        [InlineData(true, true, false, 12, 4, 12, 46)]    // sequin: rows doubled, one column less
        public void OptionsGivePaletteAndCounts(bool sequin, bool cut, bool keep, int colours, int palette, int x, int y)
        {
            Game.Load("TortaVo");
            Importer.sequin = sequin;
            Importer.CutCloseColors = cut;
            Importer.SaveColors = keep;
            UI.ColorsCount = colours;
            Take(0, Colours);
            Assert.Equal(new[] { x, y }, new[] { Importer.BlockCountX, Importer.BlockCountY });
            Assert.Equal((palette, palette), (Host.All.Count(g => g.GetComponent<PaletteSprite>() != null), Manager.ColorsLeft.Length));
            // Every cell of an opaque image is counted once in CellsToDraw and once in ColorsLeft,
            // with one strip per row.
            Assert.Equal((x * y, x * y, y), (Manager.CellsToDraw, Manager.ColorsLeft.Sum(), Strips().Length));
            Assert.Empty(Host.Exceptions);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TransparentBlocksAreLeftOut(bool keepColours)
        {
            Game.Load("TortaVo");
            Texture2D image = new Texture2D(4, 4);
            // The first eight pixels are the bottom two rows, so red fills the lower half and
            // clear white the upper half.
            image.SetPixels(Enumerable.Range(0, 16).Select(i => i < 8 ? Red : new Color(1f, 1f, 1f, 0f)).ToArray());
            PictureParser parser = new PictureParser();
            BlockInfo[][] matrix = parser.Parse(image, 1, 1, 12, keepColours, false, 4, 4, 0.025f, true);
            Assert.Equal(new[] { Red }, parser.Palette);
            // matrix[0] is the bottom row. Its red blocks get palette index 0 and are left to
            // paint, while the transparent top row gets -1 and counts as already painted.
            Assert.All(matrix[0], b => Assert.True(b.colorID == 0 && !b.isPainted));
            Assert.All(matrix[3], b => Assert.True(b.colorID == -1 && b.isPainted));
            // Only the eight red blocks are counted for painting.
            Assert.Equal((1, 8, 8), (Manager.ColorsLeft.Length, Manager.ColorsLeft[0], Manager.CellsToDraw));
        }
    }

    /// <summary>Taps, wrong colours, finished colours.</summary>
    public class TortaVoPaintRules
    {
        [Fact]
        public void TouchTooLongForATapTooShortForAHoldPaintsNothing()
        {
            Start();
            Press(Blocks(1)[0]);
            // Four frames held is past a tap but short of the 0.35-second hold, so release paints
            // nothing.
            Game.Frames(4);
            Release(5);
            Assert.Equal((0, 1), (Manager.PaintedCounter, Blocks(1).Length));
        }

        [Fact]
        public void WrongColourGreysForThreeSecondsThenCanBePainted()
        {
            Start();
            Vector3 black = Blocks(4)[0];
            Tap(black);
            Assert.Equal(Color.gray, Pixel(black));
            // The grey shade lasts about three seconds: still grey at 2.8 seconds, white again by
            // 3.1.
            Game.Seconds(2.8f);
            Assert.Equal(Color.gray, Pixel(black));
            Game.Seconds(0.3f);
            Assert.Equal((Color.white, 0), (Pixel(black), Manager.PaintedCounter));
            Colour(4);
            Tap(black);
            Assert.Equal((Color.black, 1), (Pixel(black), Manager.PaintedCounter));
        }

        [Fact]
        public void FinishedColourCannotBeChosenAgain()
        {
            Start();
            Colour(2);
            // Grey has a single block, so one tap finishes colour 2.
            Tap(Blocks(2)[0]);
            Assert.True(Palette(2).done.activeSelf);
            Colour(3);
            // Clicking the finished colour does not select it; colour 3 stays current.
            Colour(2);
            Assert.True(Palette(3).Current.activeSelf && !Palette(2).Current.activeSelf);
        }
    }

    /// <summary>Back, and a finished picture reopened.</summary>
    public class TortaVoSaveRules
    {
        [Fact]
        public void BackSavesChangedRowsAtOnceAndResets()
        {
            Start();
            Tap(Blocks(1)[0]);
            Back();
            Assert.Equal(1, Int("SequinSave0Counter"));
            // The white block is in the bottom row, saved as SequinSave0L0, and back writes it
            // without the five-second wait.
            Assert.Contains("\"colorID\":0,\"isPainted\":true", Pref("SequinSave0L0"));
            Assert.Null(Game.Get<SequinGalleryController>("SequinGallery").CurrentCell);
            Assert.Equal((0, 0), (Host.All.Count(g => g.GetComponent<PaletteSprite>() != null), Manager.CellsToDraw));
            Assert.True(!Active("Sheet") && Active("GalleryWindow"));
        }

        [Fact]
        public void FinishedPictureReopensDoneWithoutPalette()
        {
            Start();
            PaintAll();
            Back();
            Assert.Equal("", Text("GalleryCell0Progress"));
            Reopen();
            Assert.Equal(GalleryStates.WithSaveFinished, Cell(0).state);
            Assert.False(Active("LoadingWindow") || Active("PaletteGrid") || Active("WinWindow"));
            // The reopened finished picture shows all six blocks painted; the world point (0.08,
            // 0.16) falls on a black block.
            Assert.Equal((6, Color.black), (Manager.PaintedCounter, Pixel(new Vector3(0.08f, 0.16f, 0f))));
            Assert.Empty(Host.Exceptions);
        }
    }

    /// <summary>Hint button without hints, colour change, resume and expiry.</summary>
    public class TortaVoHintRules
    {
        [Fact]
        public void FreeHintWaitingNoHintsLeftNothingHappens()
        {
            Game.Load("TortaVo");
            // Storing the current time under the hint item's key makes the free hint wait;
            // Start(true) keeps that pref.
            PlayerPrefs.SetString("TimeBasedItem_TortaVoHint", DateTime.Now.ToBinary().ToString());
            Start(true);
            Game.Do("send HintButton OnClick");
            Game.Frames(2);
            Assert.False(Active("HintSprite") || Active("HintTimeLabel"));
            // With the free hint waiting and no hints saved, the click changes nothing on the
            // sheet.
            Assert.Equal(Color.white, Pixel(Blocks(1)[0]));
        }

        [Fact]
        public void FreeHintWaitingSavedHintSpent_ChangingColourMovesTheHighlight()
        {
            // One saved hint is spent in place of the waiting free one.
            Saved("SequinSaveHints", 1);
            PlayerPrefs.SetString("TimeBasedItem_TortaVoHint", DateTime.Now.ToBinary().ToString());
            Start(true);
            Game.Do("send HintButton OnClick");
            Game.Frames(2);
            Assert.Equal(("0", 0), (Text("HintCountLabel"), Int("SequinSaveHints")));
            Color hint = Importer.HintColor;
            Assert.Equal(hint, Pixel(Blocks(1)[0]));
            Colour(4);
            // Changing colour moves the highlight from the white block to every black block.
            Game.Frames(2);
            Assert.Equal(Color.white, Pixel(Blocks(1)[0]));
            Assert.All(Blocks(4), b => Assert.Equal(hint, Pixel(b)));
        }

        [Fact]
        public void HintResumesFromItsSavedTimeAndEnds()
        {
            Start();
            Game.Do("send HintButton OnClick");
            Game.Seconds(3f);
            Back();
            // Back stores the elapsed hint time, about three seconds.
            Assert.InRange(PlayerPrefs.GetFloat("SequinSaveHintTime"), 2.9f, 3.2f);
            Assert.False(Active("HintSprite"));

            Reopen();
            Assert.True(Active("HintSprite") && Active("HintTimeLabel"));
            // Reopened, the countdown resumes from the saved time and shows 116.
            Assert.Equal("116", Text("HintTimeLabel"));
            Vector3 white = Blocks(1)[0];
            Assert.Equal(Importer.HintColor, Pixel(white));
            Game.Seconds(117f);
            Assert.False(Active("HintSprite") || Active("HintTimeLabel"));
            // When the hint ends, the saved time resets to 0 and the block shows its own colour
            // again.
            Assert.Equal((0f, Color.white), (PlayerPrefs.GetFloat("SequinSaveHintTime"), Pixel(white)));
            Assert.Empty(Host.Exceptions);
        }
    }

    /// <summary>Ranks against the size edges and the size slider's limit.</summary>
    public class TortaVoProgressRules
    {
        [Theory]
        [InlineData(0, "", "1", 0)]
        [InlineData(15, "Legend", "", 5)]
        public void SavedCountGivesRankLocksAndLimit(int made, string rank, string left, int unlocked)
        {
            Saved("SequinSavePicturesCreated", made);
            Game.Load("TortaVo", true);
            Assert.Equal((rank, left), (Text("RankLabel"), Text("PicturesLeftLabel")));
            for (int i = 1; i <= 5; i++)
            {
                Assert.Equal(i > unlocked, Active("SizeLock" + i));
                Assert.Equal(i > unlocked ? "EmptyStar" : "FilledStar", Star(i));
            }
            Take();
            // Each unlocked size raises the limit by 0.1 from 0.5, so five unlocked sizes give
            // "1". Asking at the limit and 0.1 above it both return the limit.
            string limit = (0.5f + unlocked / 10f).ToString(CultureInfo.InvariantCulture);
            Assert.Equal((limit, limit), (Slider(0.5f + unlocked / 10f), Slider(0.6f + unlocked / 10f)));
        }

        [Fact]
        public void CountStopsAtTheLastEdge()
        {
            Saved("SequinSavePicturesCreated", 15);
            Game.Load("TortaVo", true);
            Take(4);
            Accept();
            // The created count stays at 15 past the last edge.
            Assert.Equal((15, "Legend"), (Int("SequinSavePicturesCreated"), Text("RankLabel")));
        }

        [Fact]
        public void PicturesLeftBeforeTheFirstEdge()
        {
            Game.Load("TortaVo");
            // Edges moved later leave one picture to go after the first one, with no rank yet.
            Manager.SizeEdges = new[] { 2, 4, 6, 8, 10 };
            Take(4);
            Accept();
            Assert.Equal(("1", ""), (Text("PicturesLeftLabel"), Text("RankLabel")));
        }

        // Gallery, photo and progress finds
        [Fact]
        public void TwoDoneCapturesInOneSecondAreBothSaved()
        {
            Game.Load("TortaVo");
            Game.Do("send GalleryCell0 OnClick");
            string[] before = Directory.GetFiles("/mnt/sdcard/Pictures");
            while (DateTime.Now.Millisecond > 500) System.Threading.Thread.Sleep(10);
            Game.Do("send SaveDonePictureButton OnClick");
            Game.Frames(2);
            Game.Do("send SaveDonePictureButton OnClick");
            Game.Frames(2);
            string[] made = Directory.GetFiles("/mnt/sdcard/Pictures").Except(before).ToArray();
            foreach (string f in made) File.Delete(f);
            // Exactly two new files must appear, one per click.
            Assert.Equal(2, made.Length);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void FirstSavesCountDownTheEmptySlots()
        {
            Start();
            Game.Load("TortaVo", true);
            Take(4, slot: 1);
            Accept();
            // After slots 0 and 1 are saved, SequinSaveEmpty holds 4.
            Assert.Equal(4, Int("SequinSaveEmpty"));
        }

        [Fact]
        public void PicturesLeftReportedOnceAtStart()
        {
            var left = new System.Collections.Generic.List<int>();
            // The handler is removed in finally so loads in other tests cannot add to this list; a
            // single load must report once, with 1 left.
            GameManager.GameProgressAction record = left.Add;
            GameManager.OnProgressUpdated += record;
            try { Game.Load("TortaVo"); } finally { GameManager.OnProgressUpdated -= record; }
            Assert.Equal(new[] { 1 }, left);
        }

        [Fact]
        public void DeletingASlotLoadedFinishedShowsItEmpty()
        {
            Start();
            PaintAll();
            Back();
            Game.Load("TortaVo", true);
            // The delete is sent on a slot loaded in its finished state.
            Game.Do("send GalleryCell0Delete OnClick");
            Game.Frames(1);
            Assert.True(Active("GalleryCell0Preview") && !Active("GalleryCell0Image"));
            Assert.True(Cell(0).ImagePreview.sprite2D.texture != null);
        }

        // Importer finds
        [Fact]
        public void SheetReachesHalfABlockPastTheStrips()
        {
            Game.Load("TortaVo");
            Take();
            float strip = Strips()[0].GetComponent<SpriteRenderer>().size.x;
            // The sheet is wider than a strip by FixedBlockWidth / 200, compared to four decimal
            // places.
            Assert.Equal(Importer.FixedBlockWidth / 200f, Game.Get<SpriteRenderer>("Sheet").size.x - strip, 4);
        }

        [Fact]
        public void TransparentPixelsLikeOpaqueOnesStayEmpty()
        {
            Game.Load("TortaVo");
            Texture2D image = new Texture2D(4, 4);
            image.SetPixels(Enumerable.Range(0, 16).Select(i => i < 4 ? Color.black : i < 8 ? Color.white : new Color(0f, 0f, 0f, 0f)).ToArray());
            // Unlike TransparentBlocksAreLeftOut, the last argument is false here; the upper two
            // rows are clear black.
            BlockInfo[][] matrix = new PictureParser().Parse(image, 1, 1, 2, false, false, 4, 4, 0.025f, false);
            Assert.All(matrix[3], b => Assert.Equal(-1, b.colorID));
            // Only the eight opaque cells are counted, so the transparent row is left out just as
            // opaque empties would be.
            Assert.Equal(8, Manager.CellsToDraw);
        }

        [Fact]
        public void BackWhileASavedPictureLoadsReturnsToTheGallery()
        {
            Start();
            Back();
            Game.Do("send GalleryCell0 OnClick");
            // Back is sent right after the slot click, before the saved picture finishes loading.
            Game.Do("send GameBackButton OnClick");
            Assert.True(Active("GalleryWindow") && !Active("LoadingWindow"));
            Assert.Null(Game.Get<SequinGalleryController>("SequinGallery").CurrentCell);
        }
    }
}
