/*
 * Builds the drawing game's scene in code and stops with a logged error when no picture path was
 * given. It builds the shared scene with a "buy colours" achievement, then puts each controller on
 * its own inactive top object collected in roots. It wires the controllers to one another and to
 * the cameras, the 1024 tiles, the number meshes, the player markers, the sounds and the UI
 * windows. ColorsController parses the picture before the palette picker is built, because the
 * picker gets one item per palette colour. At the end the roots are activated in the order they
 * were added, so MainController's object wakes first.
 */
using System.Collections.Generic;
using System.IO;
using MegaDraw;
using UnityEngine;
using B = Example.Build;

namespace Example
{
    /// <summary>
    /// The drawing game's scene as its scene file would hold it: the controllers wired through their
    /// inspector fields, the picture's 1024 tiles, the cameras and the UI windows (placeholder art).
    /// Everything is built inactive and woken in script order: MainController first.
    /// </summary>
    public static class MegaDrawScene
    {
        // The picture: 32x32 tiles of 64x64 pixels at 0.01 units a pixel, centred on the origin.
        const float TileSize = 0.64f, Edge = 10.24f;
        /// <summary>
        /// One flag sprite is made per entry, named after it, so the array's length (10) sets the
        /// length of flagSelectController.flagSprites.
        /// </summary>
        static readonly string[] Countries = { "Russia", "USA", "Germany", "France", "Brazil", "Japan", "India", "China", "Spain", "Italy" };
        /// <summary>
        /// Top objects created inactive by B.Asleep, kept in creation order; the final loop of
        /// Build activates them in that order.
        /// </summary>
        static readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>
        /// Precondition: Scenes.PicturePath names a readable PNG, since File.ReadAllBytes below
        /// throws out of Build if the file is missing.
        /// </summary>
        public static void Build()
        {
            // A null or empty path ends the build here, before SharedScene or any object of this
            // scene is created.
            if (string.IsNullOrEmpty(Scenes.PicturePath))
            {
                Debug.LogError("The MegaDraw scene needs its picture: a 2048x2048 PNG on the command line.");
                return;
            }
            // The palette slots' lock keys (lockitem_30004, lockitem_30005) count for "Buy colors".
            SharedScene.Build(null, new ChangeableAchieveSettings
            {
                _typeAchieve = AchieveManager.TypeAchive.BuyColor,
                playerPrefsKeys = new[] { "lockitem_30004", "lockitem_30005" }
            });
            // Cleared so that the closing activation loop only touches the top objects of this
            // build.
            roots.Clear();

            // The order of these Asleep calls is the activation order: MainController's object
            // wakes first, and the cameras, Picture and UI Root, added later, wake after all the
            // controllers.
            MainController mc = B.Asleep("MainController", roots).AddComponent<MainController>();
            ImageUpdater imageUpdater = B.Asleep("ImageUpdater", roots).AddComponent<ImageUpdater>();
            FirstConnect firstConnect = B.Asleep("FirstConnect", roots).AddComponent<FirstConnect>();
            ColorsController colorsController = B.Asleep("ColorsController", roots).AddComponent<ColorsController>();
            NumbersController numbersController = B.Asleep("NumbersController", roots).AddComponent<NumbersController>();
            PlayerSettings playerSettings = B.Asleep("PlayerSettings", roots).AddComponent<PlayerSettings>();
            MessagesController messagesController = B.Asleep("MessagesController", roots).AddComponent<MessagesController>();
            FlagSelectController flagSelectController = B.Asleep("FlagSelectController", roots).AddComponent<FlagSelectController>();
            SkinsController skinsController = B.Asleep("SkinsController", roots).AddComponent<SkinsController>();
            CameraMoveController cameraMoveController = B.Asleep("CameraMoveController", roots).AddComponent<CameraMoveController>();
            PaletteController paletteController = B.Asleep("PaletteController", roots).AddComponent<PaletteController>();
            SoundsController soundsController = B.Asleep("SoundsController", roots).AddComponent<SoundsController>();
            PixelPlayersController pixelPlayersController = B.Asleep("PixelPlayersController", roots).AddComponent<PixelPlayersController>();
            LeaderBoardController leaderBoardController = B.Asleep("LeaderBoardController", roots).AddComponent<LeaderBoardController>();

            // These references are set while every controller is still inactive, so they are all
            // in place before any controller's scripts wake.
            mc.imageUpdater = imageUpdater;
            mc.firstConnect = firstConnect;
            mc.pixelPlayersController = pixelPlayersController;
            mc.colorsController = colorsController;
            mc.numbersController = numbersController;
            mc.playerSettings = playerSettings;
            mc.messagesController = messagesController;
            mc.flagSelectController = flagSelectController;
            mc.skinsController = skinsController;
            mc.cameraMoveController = cameraMoveController;
            mc.paletteController = paletteController;
            mc.soundsController = soundsController;
            // The starting state agrees with the starting camera size: 18.2 lies in the ShowImage
            // range of 2 to 20.
            mc.cameraState = MainController_CameraState.ShowImage;
            // Index 0 is the only image: colorsController.images,
            // imageUpdater.imagesRenderTextures and mc.imageSelectItems each get exactly one
            // element below.
            mc.currentImage = 0;
            // Inclusive ranges, first match wins: numbers when close, players between, the image far.
            mc.cameraStateSettings = new[]
            {
                new CameraStateSetting { cameraState = MainController_CameraState.ShowNumbers, orthoMin = 0f, orthoMax = 0.15f },
                new CameraStateSetting { cameraState = MainController_CameraState.ShowPlayers, orthoMin = 0.15f, orthoMax = 2f },
                new CameraStateSetting { cameraState = MainController_CameraState.ShowImage, orthoMin = 2f, orthoMax = 20f },
            };

            // ---- cameras: the sprite camera is the main one, the overlay cameras ride on it ----
            GameObject camObject = B.Asleep("Main Camera", roots);
            // The MainCamera tag is what Unity's Camera.main looks up.
            camObject.tag = "MainCamera";
            // At z -10 the camera stands in front of the tiles, which lie at z 0.
            camObject.transform.position = new Vector3(0, 0, -10);
            // 18.2 is just under the controller's _maxSize of 18.3, so the view starts almost
            // fully zoomed out.
            mc.cam_sprites = B.Cam(camObject, 18.2f);
            mc.cam_pixelsGrid = B.Cam(B.Obj("Camera_PixelsGrid", camObject.transform), 18.2f);
            mc.cam_pixelPlayers = B.Cam(B.Obj("Camera_PixelPlayers", camObject.transform), 18.2f);
            mc.cam_numbers = B.Cam(B.Obj("Camera_Numbers", camObject.transform), 18.2f);
            // The three overlay cameras sit at the main camera's own position as its children, so
            // they follow it when it moves.
            foreach (Camera c in new[] { mc.cam_pixelsGrid, mc.cam_pixelPlayers, mc.cam_numbers }) c.transform.localPosition = Vector3.zero;

            // A separate top camera at the same spot, not a child of the main one, so panning does
            // not move it.
            GameObject previewObject = B.Asleep("PreviewCamera", roots);
            previewObject.transform.position = new Vector3(0, 0, -10);
            // Orthographic size is half the view height: 10.24 gives a height of 20.48, which is
            // the picture's full 32 × 0.64 span.
            Camera previewCam = B.Cam(previewObject, Edge);
            // Disabled, so it does not draw to the screen by itself; it is handed to the image
            // updater below.
            previewCam.enabled = false;

            cameraMoveController.mc = mc;
            cameraMoveController.mainCamera = mc.cam_sprites;
            cameraMoveController.PerspectiveZoomSpeed = 0.5f;
            cameraMoveController.OrthoZoomSpeed = 0.1f;
            cameraMoveController.CameraSpeed = 0.06f;
            cameraMoveController._maxSize = 18.3f;
            cameraMoveController._minSize = 0.05f;
            // With the sizes above: (18.3 − 0.05) / 10 + 0.05 = 1.825 + 0.05 = 1.875.
            cameraMoveController._edgeSize = (cameraMoveController._maxSize - cameraMoveController._minSize) / 10f + cameraMoveController._minSize;
            // The limits ±10.24 are the picture's half span, since 32 tiles of 0.64 cover 20.48
            // units centred on the origin.
            cameraMoveController._leftEdge = cameraMoveController._bottomEdge = -Edge;
            cameraMoveController._rightEdge = cameraMoveController._topEdge = Edge;

            // ---- the picture data, parsed by the game's own editor tool ----
            Texture2D picture = new Texture2D(2, 2);
            // The 2x2 texture is only a start; LoadImage resizes it to the PNG's own size.
            picture.LoadImage(File.ReadAllBytes(Scenes.PicturePath));
            // The name is the file name without its extension, for example "picture.png" becomes
            // "picture".
            picture.name = Path.GetFileNameWithoutExtension(Scenes.PicturePath);
            colorsController.mc = mc;
            // A single ImagesColors entry at index 0, matching targetImage 0, receives the parse.
            colorsController.images = new[] { new ImagesColors() };
            colorsController.tex = picture;
            colorsController.targetImage = 0;
            colorsController.ParseImageToColorsArrays();
            // The parsed palette's Count sets how many colour items BuildPalette creates; with
            // zero colours the picker stays empty.
            List<Color> palette = colorsController.images[0].palette;

            // ---- the 1024 tiles, row by row from the top-left ----
            GameObject spritePrefab = B.Prefab("SpritePart");
            // The components are added after the object became a prefab, so by Build.Prefab's rule
            // they do not wake on it; each instance gets its own copies.
            SpritePart partOfPrefab = spritePrefab.AddComponent<SpritePart>();
            // This reference is copied into every instance made from the prefab.
            partOfPrefab.mc = mc;
            partOfPrefab.spriteRenderer = spritePrefab.AddComponent<SpriteRenderer>();
            // The box matches a tile's world size of 0.64, so each tile's collider covers exactly
            // its own square.
            spritePrefab.AddComponent<BoxCollider>().size = new Vector3(TileSize, TileSize, 0.01f);

            // The parent is inactive, so the tile instances created under it stay asleep until the
            // Picture root is activated.
            Transform spritesParent = B.Asleep("Picture", roots).transform;
            mc.spritePrefab = spritePrefab;
            mc.spritesParent = spritesParent;
            // 1024 = 32 × 32; spriteIndex i is stored at mc.sprites[i].
            mc.sprites = new SpritePart[1024];
            for (int i = 0; i < 1024; i++)
            {
                // Instantiate places the copy directly under the inactive parent, so its scripts
                // do not wake yet.
                SpritePart part = Object.Instantiate(spritePrefab, spritesParent).GetComponent<SpritePart>();
                part.name = "SpritePart_" + i;
                part.spriteIndex = i;
                // Column i % 32 and row i / 32 (integer division): i = 0 gives (−15.5 × 0.64, 15.5
                // × 0.64) = (−9.92, 9.92), the top-left tile; i = 1023 gives (9.92, −9.92), the
                // bottom-right.
                part.transform.localPosition = new Vector3((i % 32 - 15.5f) * TileSize, (15.5f - i / 32) * TileSize, 0);
                mc.sprites[i] = part;
            }

            // ---- tile sync ----
            imageUpdater.mc = mc;
            // Update intervals in seconds: a basic interval of 1 and a full one of 5.
            imageUpdater.timeUpdate = 1f;
            imageUpdater.basicTimeUpdate = 1f;
            imageUpdater.fullTimeUpdate = 5f;
            imageUpdater.isGradualyPainting = true;
            imageUpdater.previewCam = previewCam;
            // One 512x512 render texture with a 24-bit depth buffer, for image 0.
            imageUpdater.imagesRenderTextures = new[] { new RenderTexture(512, 512, 24) };
            System.Text.StringBuilder all = new System.Text.StringBuilder();
            // Every tile index is written as four digits, "0000" through "1023", giving 4096
            // characters that list all the tiles.
            for (int i = 0; i < 1024; i++) all.Append(i.ToString("0000"));
            imageUpdater.prepareString_fieldSprite_Full = all.ToString();

            // ---- numbers over unpainted pixels, and the pixel grid of the 3x3 tiles around the centre ----
            numbersController.mc = mc;
            // The number meshes are updated every 0.1 seconds.
            numbersController.timeUpdate = 0.1f;
            Transform numbers = B.Obj("Numbers", numbersController.transform).transform;
            // A fixed pool of 1100 text meshes under the "Numbers" child.
            numbersController.textMeshes = new TextMesh[1100];
            for (int i = 0; i < numbersController.textMeshes.Length; i++)
            {
                numbersController.textMeshes[i] = B.Add<TextMesh>("Number_" + i, numbers);
                numbersController.textMeshes[i].transform.position = new Vector3(0, 0, -10);
            }
            // 64 pixels at 100 pixels per unit gives 0.64 units, the same size as one tile.
            Sprite gridSprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 100f);
            gridSprite.name = "PixelsGrid";
            // Nine grid copies share the one sprite.
            numbersController.pixelsGridSprites = new Transform[9];
            for (int i = 0; i < 9; i++)
            {
                SpriteRenderer grid = B.Add<SpriteRenderer>("PixelsGrid_" + i, numbersController.transform);
                grid.sprite = gridSprite;
                numbersController.pixelsGridSprites[i] = grid.transform;
            }

            // ---- flags and skins (blank placeholder art named as the real sprites would be) ----
            flagSelectController.flagSprites = new Sprite[Countries.Length];
            // The blank sprites carry the country names.
            for (int i = 0; i < Countries.Length; i++) flagSelectController.flagSprites[i] = B.BlankSprite(Countries[i]);
            // Six skins; skinIcons is sized from this length further down, so this line must come
            // first.
            skinsController.skinSprites = new Sprite[6];
            for (int i = 0; i < skinsController.skinSprites.Length; i++) skinsController.skinSprites[i] = B.BlankSprite("Skin_" + i);

            // ---- other players' markers ----
            GameObject ppPrefab = B.Prefab("PixelPlayerMarker");
            // The marker component goes on the prefab after MakePrefab, as with the tile prefab.
            PixelPlayerItem marker = ppPrefab.AddComponent<PixelPlayerItem>();
            // A small negative z, toward the cameras standing at z −10.
            marker.offset = new Vector3(0, 0, -0.01f);
            marker.nickNameLabel = B.Add<TextMesh>("Marker_NickName", ppPrefab.transform);
            marker.spriteFlag = B.Add<SpriteRenderer>("Marker_Flag", ppPrefab.transform);
            marker.spriteSkin = B.Add<SpriteRenderer>("Marker_Skin", ppPrefab.transform);
            // The marker prefab and its settings reach the controller through the fields below.
            pixelPlayersController.mc = mc;
            pixelPlayersController.ppPrefab = ppPrefab;
            pixelPlayersController.timeUpdate = 1f;
            pixelPlayersController.maxItemPerSprite = 50;

            // ---- sounds ----
            soundsController.startGame = Sound("Sound_StartGame", soundsController.transform);
            soundsController.paletteOnOff = Sound("Sound_PaletteOnOff", soundsController.transform);
            soundsController.paletteChangeColor = Sound("Sound_PaletteChangeColor", soundsController.transform);

            // ---- UI: its own camera far from the picture; the windows are open in the scene, Start closes them ----
            Transform ui = B.Asleep("UI Root", roots).transform;
            // The UI camera sits at local z −10 under UI Root, so it follows the root when the
            // root is moved aside at the end.
            GameObject uiCamObject = B.Obj("UI Camera", ui);
            uiCamObject.transform.localPosition = new Vector3(0, 0, -10);
            // UICamera.currentCamera is set before the UICamera component is added.
            UICamera.currentCamera = B.Cam(uiCamObject, 1f);
            uiCamObject.AddComponent<UICamera>();

            mc.window_Connect = B.Obj("Window_Connect", ui);
            // The connect window's only content is its status label.
            B.Label("Connect_Label", mc.window_Connect.transform, "Connecting to the server...");

            // The image select window holds one item, for image 0.
            mc.window_imageSelect = B.Obj("Window_ImageSelect", ui);
            ImageSelectItem imageItem = B.Add<ImageSelectItem>("ImageSelectItem_0", mc.window_imageSelect.transform);
            imageItem.mc = mc;
            imageItem.imageIndex = 0;
            imageItem.countPlayersLabel = B.Label("ImageSelect_CountPlayers", imageItem.transform);
            imageItem.imageProgressLabel = B.Label("ImageSelect_Progress", imageItem.transform);
            // The item's own ClickButton calls SelectThisImage on the item itself, with no
            // argument.
            imageItem.gameObject.AddComponent<ClickButton>().Set(imageItem, "SelectThisImage");
            // The same OpenLeaderBoard method is wired from both the image select window and the
            // game window.
            B.Button("ImageSelect_BtnLeaderBoard", mc.window_imageSelect.transform, leaderBoardController, "OpenLeaderBoard");
            mc.imageSelectItems = new[] { imageItem };

            mc.window_Game = B.Obj("Window_Game", ui);
            firstConnect.mc = mc;
            // The player count is refreshed every 60 seconds.
            firstConnect.timeUpdate = 60f;
            // The game window's player count label is held by FirstConnect.
            firstConnect.countPlayers2 = B.Label("Game_CountPlayers", mc.window_Game.transform);
            B.Button("Game_BtnLeaderBoard", mc.window_Game.transform, leaderBoardController, "OpenLeaderBoard");
            B.Button("Game_BtnRate", mc.window_Game.transform, mc, "TryShowRateDialog");

            // The message window is built in BuildMessages; it needs UI Root as its parent.
            BuildMessages(mc, messagesController, ui);

            mc.window_skins = B.Obj("Window_Skins", ui);
            // One icon per skin sprite, so there are six icons.
            skinsController.skinIcons = new UI2DSprite[skinsController.skinSprites.Length];
            for (int i = 0; i < skinsController.skinIcons.Length; i++)
                skinsController.skinIcons[i] = B.Add<UI2DSprite>("SkinIcon_" + i, mc.window_skins.transform);

            // Both windows must exist before BuildPalette, which parents objects into each of
            // them.
            mc.window_colorsSelect = B.Obj("Window_ColorsSelect", ui);
            mc.window_Palette = B.Obj("Window_Palette", ui);
            BuildPalette(mc, paletteController, palette.Count);

            // Its rows are added to ppItems below.
            mc.window_leaderBoard = B.Obj("Window_LeaderBoard", ui);
            // The leaderboard controller gets its MainController reference here, before its rows
            // are made.
            leaderBoardController.mc = mc;
            // Only a close button is built inside the window; the open buttons are in the other
            // windows.
            B.Button("LeaderBoard_BtnClose", mc.window_leaderBoard.transform, leaderBoardController, "CloseLeaderBoard");
            // Ten rows, each built in the empty state by LeaderBoardRow.
            for (int i = 0; i < 10; i++)
                leaderBoardController.ppItems.Add(LeaderBoardRow(mc, i));

            // Moved aside once built, so that no UI collider lies over the picture.
            ui.position = new Vector3(1000, 0, 0);

            // Script order: MainController wakes first (after the shared RewardedVideoController).
            foreach (GameObject root in roots) root.SetActive(true);
        }

        /// <summary>
        /// Builds the message window and its texts. preparedMessages, objects and captions are
        /// parallel: entry i of each belongs to the same message.
        /// </summary>
        static void BuildMessages(MainController mc, MessagesController messagesController, Transform ui)
        {
            // The message window is parented to UI Root.
            mc.window_message = B.Obj("Window_Message", ui);
            messagesController.mc = mc;
            // The label shows the message text.
            messagesController.messageLabel = B.Label("Message_Label", mc.window_message.transform);
            // In the order of MessagesController_PreparedMessage.
            messagesController.preparedMessages = new[]
            {
                new MessagesController_Texts { russian = "Нет связи с сервером. Проверьте интернет и попробуйте снова.", english = "No connection to the server. Check the internet and try again." },
                new MessagesController_Texts { russian = "Вышла новая версия игры. Пожалуйста, обновите приложение.", english = "A new version of the game is out. Please update the app." },
                new MessagesController_Texts { russian = "Сервер обновляется. Пожалуйста, зайдите позже.", english = "The server is being updated. Please come back later." },
            };
            // Each message's own picture (a caption here), shown with it.
            string[] objects = { "Message_FailConnection", "Message_WrongVersionApp", "Message_ServerUpdate" };
            // Three captions for three objects, the same count as preparedMessages.
            string[] captions = { "[no connection]", "[update the app]", "[server maintenance]" };
            // Sized from objects, so it has one entry per prepared message.
            messagesController.preparedMessagesObjects = new GameObject[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                // Each object is a label carrying its caption.
                messagesController.preparedMessagesObjects[i] = B.Label(objects[i], mc.window_message.transform, captions[i]).gameObject;
                // Each object starts hidden, so only the message being shown needs to be
                // activated.
                messagesController.preparedMessagesObjects[i].SetActive(false);
            }
        }

        /// <summary>The palette bar (6 slots, the last 2 locked for currency), the colour picker and the tutorial.</summary>
        static void BuildPalette(MainController mc, PaletteController paletteController, int colorCount)
        {
            // The bar is the palette window itself, so slots, bar collider and open button all
            // live under window_Palette.
            Transform bar = mc.window_Palette.transform;
            // The palette controller gets its MainController reference here.
            paletteController.mc = mc;
            // Drags that start on the bar do not pan the picture.
            GameObject barCollider = B.Obj("PaletteBar", bar);
            // The "2D_UI" tag marks this collider as part of the UI.
            barCollider.tag = "2D_UI";
            barCollider.transform.localPosition = new Vector3(0, -0.85f, 0);
            // The collider box measures 1.2 by 0.3 and sits at local y −0.85.
            barCollider.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.3f, 0.01f);
            // Only the open button is kept in a field; the close button below is built without
            // being stored.
            paletteController.btnOpenSelect = B.Button("Palette_BtnOpenSelect", bar, paletteController, "OpenColorsSelect");
            B.Button("ColorsSelect_BtnClose", mc.window_colorsSelect.transform, paletteController, "CloseColorsSelect");

            // Six slots, with indexes 0 to 5.
            paletteController.paletteItems = new PaletteItem[6];
            for (int i = 0; i < paletteController.paletteItems.Length; i++)
            {
                string n = "PaletteSlot_" + i;
                PaletteItem slot = B.Add<PaletteItem>(n, bar);
                slot.mc = mc;
                slot.paletteIndex = i;
                // −1 lies outside the palette indexes 0 to Count − 1, so a new slot points at no
                // colour.
                slot.colorIndex = -1;
                slot.justBasicColor = new Color(0.8f, 0.8f, 0.8f);
                // A one-second hold opens the picker.
                slot.timeToOpenPalette = 1f;
                slot.colorSpriteUI = B.Add<UI2DSprite>(n + "_Color", slot.transform);
                slot.colorIndexLabelUI = B.Label(n + "_Number", slot.transform);
                slot.iconPlus = B.Obj(n + "_Plus", slot.transform);
                slot.iconSelected = B.Obj(n + "_Selected", slot.transform);
                slot.gameObject.AddComponent<DragDropSurface_PaletteItem>().paletteItem = slot;
                // Its event trigger: held down, the long press opens the picker.
                ClickButton trigger = slot.gameObject.AddComponent<ClickButton>().Set(slot, null);
                trigger.pressMethod = "Press";
                trigger.releaseMethod = "Release";
                // Slots 4 and 5 get a lock. Their itemIndex values 30004 and 30005 match the keys
                // "lockitem_30004" and "lockitem_30005" given to the achievement at the top of
                // Build.
                if (i >= 4)
                {
                    LockItem lockItem = B.Add<LockItem>(n + "_Lock", slot.transform);
                    lockItem.typeLock = TypeOfLock.Shop;
                    lockItem.useGlobalLock = false;
                    lockItem.lockOnStart = true;
                    lockItem.itemIndex = 30000 + i;
                    // The price here and the "1000" on the price label are separate values, so a
                    // change to one needs the other as well.
                    lockItem.price = 1000;
                    lockItem.categoryName = "PaletteSlots";
                    lockItem.localLockUI = B.Button(n + "_LockUI", slot.transform, lockItem, "ShowLockDialog");
                    lockItem.priceLabel = B.Label(n + "_Price", B.Obj(n + "_PriceTag", lockItem.localLockUI.transform).transform, "1000");
                    slot.lockitem = lockItem;
                }
                paletteController.paletteItems[i] = slot;
            }

            // The picker's items, one a colour of the picture, made from its prefab as the editor tool would.
            GameObject itemPrefab = B.Prefab("ColorSelectItem");
            ColorSelectItem prefabItem = itemPrefab.AddComponent<ColorSelectItem>();
            prefabItem.mc = mc;
            prefabItem.colorSpriteUI = B.Add<UI2DSprite>("Color", itemPrefab.transform);
            prefabItem.colorIndexLabelUI = B.Label("Number", itemPrefab.transform);
            DragDropItem_ColorSelectItem drag = itemPrefab.AddComponent<DragDropItem_ColorSelectItem>();
            drag.colorSelectItem = prefabItem;
            // The item is cloned when dragged.
            drag.cloneOnDrag = true;
            paletteController.colorItemPrefab = itemPrefab;
            paletteController.colorsItemsParent = B.Obj("ColorsGrid", mc.window_colorsSelect.transform).transform;
            paletteController.colorSelectItems = new ColorSelectItem[colorCount];
            // One picker item per palette colour, in palette order.
            for (int i = 0; i < colorCount; i++)
            {
                ColorSelectItem item = Object.Instantiate(itemPrefab, paletteController.colorsItemsParent).GetComponent<ColorSelectItem>();
                item.name = "ColorSelect_" + i;
                // The two children get index-bearing names too, so no two copies share a name.
                item.colorSpriteUI.name = "ColorSelect_" + i + "_Color";
                item.colorIndexLabelUI.name = "ColorSelect_" + i + "_Number";
                paletteController.colorSelectItems[i] = item;
            }

            // Tutorial: open the picker, put a colour into the slot, close the picker.
            paletteController.tutorialObjects = new[]
            {
                B.Hidden("Tutorial_0", bar, "Open the colours"),
                B.Hidden("Tutorial_1", mc.window_colorsSelect.transform, "Choose a colour for the slot"),
                B.Hidden("Tutorial_2", mc.window_colorsSelect.transform, "Close the colours and paint"),
            };
        }

        /// <summary>
        /// Row i is built under the leaderboard window with its player part hidden and its type set
        /// to EmptySpace, so every row starts as an empty space.
        /// </summary>
        static LeaderBoardItem LeaderBoardRow(MainController mc, int i)
        {
            string n = "LeaderBoardItem_" + i;
            LeaderBoardItem item = B.Add<LeaderBoardItem>(n, mc.window_leaderBoard.transform);
            item.mc = mc;
            item.playerUI = B.Obj(n + "_Player", item.transform);
            item.rankUI = B.Label(n + "_Rank", item.playerUI.transform);
            item.nickNameLabelUI = B.Label(n + "_NickName", item.playerUI.transform);
            item.flagName = B.Label(n + "_FlagName", item.playerUI.transform);
            item.flagSprite = B.Add<UI2DSprite>(n + "_Flag", item.playerUI.transform);
            item.emptySpaceUI = B.Obj(n + "_Empty", item.transform);
            item.playerUI.SetActive(false);
            item.type = LeaderBoardItem_Type.EmptySpace;
            return item;
        }

        /// <summary>
        /// The clip is mono and has 4410 samples at 44100 Hz, so it lasts 0.1 seconds.
        /// </summary>
        static AudioSource Sound(string name, Transform parent)
        {
            AudioSource source = B.Add<AudioSource>(name, parent);
            source.clip = AudioClip.Create(name, 4410, 1, 44100, false);
            return source;
        }
    }
}
