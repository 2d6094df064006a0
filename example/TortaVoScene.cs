using System.Collections.Generic;
using System.Reflection;
using TortaVo;
using UnityEngine;
using B = Example.Build;

namespace Example
{
    /// <summary>
    /// The picture maker's scene (src/TortaVo), built as the engine's scene file would: the managers
    /// at the root (always active), the game sheet in the world, the UI windows under "UI".
    /// Its buttons call the UIController's handlers: `send TakePictureButton OnClick` and so on.
    /// </summary>
    public static class TortaVoScene
    {
        /// <summary>Managers are built inactive, wired, then woken in this order.</summary>
        static readonly List<GameObject> toWake = new List<GameObject>();

        public static void Build()
        {
            toWake.Clear();
            Host.SetLayerName(SequinLayer, "Sequin");

            // Cameras: the game camera looks at the sheet; the UI camera sits apart from it.
            GameObject cameraObject = B.Asleep("MainCamera", toWake);
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0, 0, -10);
            Camera mainCamera = B.Cam(cameraObject, 5);
            CameraController cameraController = cameraObject.AddComponent<CameraController>();
            cameraController.mainCamera = mainCamera;
            cameraController.OrthoZoomSpeed = 0.3f;
            cameraController.PerspectiveZoomSpeed = 0.1f;
            cameraController.CameraSpeed = 0.1f;

            GameObject uiCameraObject = B.Obj("UICamera");
            uiCameraObject.transform.position = new Vector3(UIOffset, 0, -10);
            UICamera.currentCamera = B.Cam(uiCameraObject, 1);

            // World: the sheet behind the strips, the strips' parent and the number labels' parent.
            SpriteRenderer sheet = B.Add<SpriteRenderer>("Sheet");
            sheet.sprite = B.BlankSprite("SheetSprite");
            sheet.gameObject.SetActive(false);
            Transform spawner = B.Obj("Spawner").transform;
            Transform labelsSpawner = B.Obj("LabelsSpawner").transform;

            // Pools: the picture's row strips and the number labels.
            GameObject stripPrefab = B.Prefab("EmptySprite");
            stripPrefab.tag = "Sequin";
            stripPrefab.layer = SequinLayer;
            stripPrefab.AddComponent<SpriteRenderer>();
            stripPrefab.AddComponent<BoxCollider>();
            stripPrefab.AddComponent<SpriteCell>();
            stripPrefab.AddComponent<PoolableObject>();

            GameObject labelPrefab = B.Prefab("NumberLabel");
            labelPrefab.AddComponent<TextMesh>();
            labelPrefab.AddComponent<PoolableObject>();

            GameObject pools = B.Asleep("PoolSetup", toWake);
            PoolSetup poolSetup = pools.AddComponent<PoolSetup>();
            typeof(PoolSetup).GetField("pools", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(poolSetup, new[]
            {
                Pool(stripPrefab, 40),
                Pool(labelPrefab, 400),
            });

            // UI root, far from the sheet so that UI rays and game rays never meet.
            ui = B.Obj("UI").transform;
            UIController uiController = ui.gameObject.AddComponent<UIController>();
            ui.position = new Vector3(UIOffset, 0, 0);
            Sprite emptyCellSprite = B.BlankSprite("EmptyCellSprite");
            Sprite emptyStar = B.BlankSprite("EmptyStar");
            Sprite filledStar = B.BlankSprite("FilledStar");

            // Gallery window: the save slots, the rank stars, rank and sound labels.
            GameObject galleryWindow = B.Obj("GalleryWindow", ui);
            UIScrollView galleryScrollView = B.Add<UIScrollView>("GalleryScrollView", galleryWindow.transform);
            UIGrid galleryGrid = B.Add<UIGrid>("GalleryGrid", galleryScrollView.transform);
            List<GameObject> cells = new List<GameObject>();
            for (int i = 0; i < GalleryCells; i++)
                cells.Add(GalleryCell(B.Obj("GalleryCell" + i, galleryGrid.transform), i, emptyCellSprite));
            GameObject cellPrefab = GalleryCell(B.Prefab("GalleryCell"), 0, emptyCellSprite);
            GameObject[] rankStars = new GameObject[SizeEdges.Length];
            for (int i = 0; i < rankStars.Length; i++)
            {
                UI2DSprite star = B.Add<UI2DSprite>("RankStar" + (i + 1), galleryWindow.transform);
                star.sprite2D = emptyStar;
                rankStars[i] = star.gameObject;
            }
            UILabel rankLabel = B.Label("RankLabel", galleryWindow.transform);
            UILabel picturesLeftLabel = B.Label("PicturesLeftLabel", galleryWindow.transform);
            GameObject soundOff = B.Obj("SoundOffSprite", galleryWindow.transform);
            UIButton("SoundButton", galleryWindow.transform, "OnSoundButton");

            // Camera window: what is hidden while the screen is captured: the capture and save buttons.
            GameObject cameraWindow = B.Obj("CameraWindow", ui);
            GameObject cameraButtons = B.Obj("CameraButtons", cameraWindow.transform);
            GameObject takePictureButton = UIButton("TakePictureButton", cameraButtons.transform, "OnTakePictureButton");
            takePictureButton.AddComponent<BoxCollider>();
            UIButton("CameraBackButton", cameraButtons.transform, "OnSettingsBackButton");
            GameObject toastContainer = B.Obj("ToastContainer", ui);

            // Settings window: the size slider and the locks on its sizes.
            GameObject settingsWindow = B.Obj("SettingsWindow", ui);
            UISlider sizeSlider = B.Add<UISlider>("SizeSlider", settingsWindow.transform);
            sizeSlider.value = 0.5f;
            UISlider sizeSliderInput = B.Add<UISlider>("SizeSliderInput", settingsWindow.transform);
            sizeSliderInput.value = 0.5f;
            GameObject[] sizeLocks = new GameObject[SizeEdges.Length];
            for (int i = 0; i < sizeLocks.Length; i++)
                sizeLocks[i] = B.Obj("SizeLock" + (i + 1), settingsWindow.transform);
            UIButton("SettingsImportButton", settingsWindow.transform, "OnSettingsImportButton");
            UIButton("SettingsAcceptButton", settingsWindow.transform, "OnSettingsAcceptButton");
            UIButton("SettingsBackButton", settingsWindow.transform, "OnSettingsBackButton");

            // Game window: palette, hint button state and the hint's countdown.
            GameObject gameWindow = B.Obj("GameWindow", ui);
            UIScrollView paletteScrollView = B.Add<UIScrollView>("PaletteScrollView", gameWindow.transform);
            UIGrid paletteGrid = B.Add<UIGrid>("PaletteGrid", paletteScrollView.transform);
            paletteGrid.gameObject.SetActive(false);
            UILabel hintCountLabel = B.Label("HintCountLabel", gameWindow.transform);
            UILabel hintTimeLabel = B.Label("HintTimeLabel", gameWindow.transform);
            hintTimeLabel.gameObject.SetActive(false);
            GameObject hintSprite = B.Obj("HintSprite", gameWindow.transform);
            hintSprite.SetActive(false);
            UIButton("GameBackButton", gameWindow.transform, "OnGameBackButton");
            UIButton("HintButton", gameWindow.transform, "OnHintButton");
            GameObject hintReady = B.Obj("HintReady", gameWindow.transform);
            GameObject hintWait = B.Obj("HintWait", gameWindow.transform);
            UILabel hintWaitLabel = B.Label("HintWaitLabel", hintWait.transform);

            GameObject loadingWindow = B.Obj("LoadingWindow", ui);
            UI2DSprite loadingBar = B.Add<UI2DSprite>("LoadingBar", loadingWindow.transform);
            GameObject winWindow = B.Obj("WinWindow", ui);
            B.Label("WinLabel", winWindow.transform, "Picture done!");
            UIButton("WinBackButton", winWindow.transform, "OnGameBackButton");

            // The palette entry the importer spawns per colour.
            GameObject paletteSpritePrefab = B.Prefab("PaletteSprite");
            paletteSpritePrefab.AddComponent<UI2DSprite>();
            paletteSpritePrefab.AddComponent<UIDragScrollView>();
            PaletteSprite paletteSprite = paletteSpritePrefab.AddComponent<PaletteSprite>();
            paletteSprite.Current = B.Obj("Current", paletteSpritePrefab.transform);
            paletteSprite.Current.SetActive(false);
            paletteSprite.label = B.Label("Number", paletteSpritePrefab.transform).gameObject;
            paletteSprite.done = B.Obj("Done", paletteSpritePrefab.transform);
            paletteSprite.done.SetActive(false);
            paletteSpritePrefab.AddComponent<NamedByIndex>();

            GameObject gridPrefab = B.Prefab("Grid");
            gridPrefab.AddComponent<SpriteRenderer>().sprite = B.BlankSprite("GridSprite");

            GameObject toastPrefab = B.Prefab("Toast");
            toastPrefab.AddComponent<UILabel>();
            toastPrefab.AddComponent<Toast>();

            Texture2D mask = new Texture2D(BlockPixels, BlockPixels);

            // Managers.
            PaletteController paletteController = B.Asleep("PaletteController", toWake).AddComponent<PaletteController>();

            PictureImporter importer = B.Asleep("PictureImporter", toWake).AddComponent<PictureImporter>();
            importer.SaveColors = false;
            importer.sequin = false;
            importer.CutCloseColors = true;
            importer.Paint = false;
            importer.ShowTextMeshes = false;
            importer.FixedBlockWidth = BlockPixels;
            importer.FixedBlockHeight = BlockPixels;
            importer.blocksInView = 10;
            importer.HintTimeLabel = hintTimeLabel;
            importer.SheetBackground = sheet;
            importer.Spawner = spawner;
            importer.PaletteSpawner = paletteGrid;
            importer.PaletteSpritePrefab = paletteSpritePrefab;
            importer.PaletteScrollView = paletteScrollView;
            importer.Mask = mask;
            importer.GridPrefab = gridPrefab;
            importer.PaletteController = paletteController;
            importer.LabelsSpawner = labelsSpawner;
            importer.TextMeshPrefabName = labelPrefab.name;
            importer.FontCoeff = 1;
            importer.CamController = cameraController;
            importer.HintLength = 120;
            importer.HintColor = new Color(1f, 0.9f, 0.3f);

            SequinGalleryController gallery = B.Asleep("SequinGallery", toWake).AddComponent<SequinGalleryController>();
            gallery.StartEmptyCellsCount = GalleryCells;
            gallery.GalleryGrid = galleryGrid;
            gallery.GalleryScrollView = galleryScrollView;
            gallery.GalleryCellPrefab = cellPrefab;
            gallery.FinishedSprite = B.BlankSprite("FinishedSprite");
            gallery.NotFinishedSprite = B.BlankSprite("NotFinishedSprite");
            gallery.EmptyCellSprite = emptyCellSprite;
            gallery.LockedCellSprite = B.BlankSprite("LockedCellSprite");
            gallery.GalleryItems = cells;
            gallery.GalleryLimit = GalleryCells;
            gallery.LockItemsIndexesStart = GalleryCells;

            GameManager gameManager = B.Asleep("GameManager", toWake).AddComponent<GameManager>();
            gameManager.Importer = importer;
            gameManager.SequinGallery = gallery;
            gameManager.SizeEdges = SizeEdges;
            gameManager.EdgesTitles = new[] { "Beginner", "Amateur", "Artist", "Master", "Legend" };

            GameScript_Photo photo = B.Asleep("Photo", toWake).AddComponent<GameScript_Photo>();
            photo.captureSound = B.Clip("Capture");
            photo.toastPrefab = toastPrefab;
            photo.switchoffObjects = new[] { cameraButtons };
            photo.btnTakePicture = takePictureButton;
            photo.productName = "TortaVo";
            B.Button("SaveDonePictureButton", cameraButtons.transform, photo, "CaptureDonePicture");

            TakePicture savePicture = B.Asleep("SavePicture", toWake).AddComponent<TakePicture>();
            savePicture.switchoffObjects = new[] { cameraButtons };
            savePicture.toastPrefab = toastPrefab;
            savePicture.toastContainer = toastContainer;
            savePicture.productName = "TortaVo";
            B.Button("SavePictureButton", cameraButtons.transform, savePicture, "CapturePicture");

            SizeSelectController sizeSelect = B.Asleep("SizeSelect", toWake).AddComponent<SizeSelectController>();
            sizeSelect.SettingsLocks = sizeLocks;
            sizeSelect.MainMenuLocks = rankStars;
            sizeSelect.EmptyStar = emptyStar;
            sizeSelect.FilledStar = filledStar;
            sizeSelect.VisibleSlider = sizeSlider;
            sizeSelect.InvisibleSlider = sizeSliderInput;
            sizeSliderInput.gameObject.AddComponent<ClickButton>().Set(sizeSelect, "OnInvisibleSliderValueChange");

            // The hint's timed item: its state shows on the hint button; a running hint spends it.
            GameObject hintTimerObject = B.Asleep("HintTimer", toWake);
            TimeBasedItem hintItem = hintTimerObject.AddComponent<TimeBasedItem>();
            hintItem.itemName = "TortaVoHint";
            hintItem.period = 300;
            hintItem.rewardType = TypeOfReward.Free;
            hintItem.availableObjects = new[] { hintReady };
            hintItem.unavailableObjects = new[] { hintWait };
            hintItem.timeLeftLabel = hintWaitLabel;
            HintTimer hintTimer = hintTimerObject.AddComponent<HintTimer>();
            hintTimer.HintSprite = hintSprite;
            hintTimer.HintLifetime = 10;

            GameObject soundObject = B.Asleep("SoundController", toWake);
            SoundController sound = soundObject.AddComponent<SoundController>();
            sound.Source = soundObject.AddComponent<AudioSource>();
            sound.NamesArray = new[] { "Win", "WrongColor", "HintArrived", "Click" };
            sound.SoundsArray = new AudioClip[sound.NamesArray.Length];
            for (int i = 0; i < sound.NamesArray.Length; i++)
                sound.SoundsArray[i] = B.Clip(sound.NamesArray[i]);

            TortaVo.SceneManager windows = B.Asleep("TortaVoSceneManager", toWake).AddComponent<TortaVo.SceneManager>();
            windows.MainMenu = galleryWindow;
            windows.GameWindow = gameWindow;
            windows.CameraWindow = cameraWindow;
            windows.LoadingWindow = loadingWindow;

            ui.gameObject.SetActive(false);
            toWake.Add(ui.gameObject);
            uiController.GalleryWindow = galleryWindow;
            uiController.CameraWindow = cameraWindow;
            uiController.SettingsWindow = settingsWindow;
            uiController.GameWindow = gameWindow;
            uiController.LoadingWindow = loadingWindow;
            uiController.WinWindow = winWindow;
            uiController.MinBlocks = 100;
            uiController.MaxBlocks = 1000;
            uiController.SizeValue = sizeSlider.value;
            uiController.ColorsCount = 12;
            uiController.LoadingBar = loadingBar;
            uiController.RankLabel = rankLabel;
            uiController.PicturesLeftLabel = picturesLeftLabel;
            uiController.HintCountLabel = hintCountLabel;
            uiController.HintSprite = hintSprite;
            uiController.SoundOffSprite = soundOff;
            uiController.SoundSource = sound.Source;
            uiController.HintItem = hintItem;

            foreach (GameObject go in toWake)
                go.SetActive(true);
            toWake.Clear();
        }

        const int GalleryCells = 6;
        const int SequinLayer = 8;
        const int BlockPixels = 16;
        const float UIOffset = 10000f;
        static readonly int[] SizeEdges = { 1, 3, 6, 10, 15 };

        static PoolManager.PoolPart Pool(GameObject prefab, int count)
        {
            PoolManager.PoolPart part = new PoolManager.PoolPart();
            part.name = prefab.name;
            part.prefab = prefab.GetComponent<PoolableObject>();
            part.count = count;
            return part;
        }

        /// <summary>The UI root, whose UIController the buttons call; each click first plays the UI's click sound.</summary>
        static Transform ui;

        static GameObject UIButton(string name, Transform parent, string method)
        {
            GameObject go = B.Button(name, parent, ui.GetComponent<UIController>(), "PlaySound", "Click");
            go.AddComponent<ClickButton>().Set(ui.GetComponent<UIController>(), method);
            return go;
        }

        static GameObject GalleryCell(GameObject go, int index, Sprite emptySprite)
        {
            string name = go.name;
            SequinGalleryCell cell = go.AddComponent<SequinGalleryCell>();
            go.AddComponent<ClickButton>().Set(cell, "OnCellClick");
            cell.index = index;
            cell.state = GalleryStates.Empty;
            cell.DeleteButton = B.Button(name + "Delete", go.transform, cell, "OnDeleteButtonClick");
            cell.DeleteButton.SetActive(false);
            cell.EmptyPhotoSprite = B.Obj(name + "EmptyPhoto", go.transform);
            cell.ImagePreview = B.Add<UI2DSprite>(name + "Preview", go.transform);
            cell.ImagePreview.sprite2D = emptySprite;
            cell.ProgressLabel = B.Label(name + "Progress", go.transform);
            cell.ProgressLabel.gameObject.SetActive(false);
            cell.realImageSprite = B.Add<UI2DSprite>(name + "Image", go.transform).gameObject;
            cell.realImageSprite.SetActive(false);
            return go;
        }

        /// <summary>
        /// Host side only: names a spawned palette entry after its colour number (PaletteColor1...),
        /// so that `send PaletteColorN OnClick` can pick it.
        /// </summary>
        class NamedByIndex : MonoBehaviour
        {
            void Start()
            {
                name = "PaletteColor" + (GetComponent<PaletteSprite>().index + 1);
            }
        }
    }
}
