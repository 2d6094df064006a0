/*
 * Acts as the scene-wide hub for the drawing screen. Awake publishes the component through the
 * static Instance and fills the request headers, and Start puts the app into the connect state and
 * applies the initial camera state. ChangeState and OpenWindow decide which single window is
 * visible. The camera-move and zoom events from cameraMoveController feed CameraWasMoved and
 * OrthoZoomWasChanged, which pick the sprite part under the screen centre and the overlay cameras
 * that suit the current zoom. While numbers are shown, those handlers pass the part and its
 * neighbours to numbersController so the labels follow the view.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MegaDraw
{
    public class MainController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; PixelPlayerItem reads it in its own Awake, so anything that reads it
        /// before this Awake has run gets null.
        /// </summary>
        public static MainController Instance;

        [Header("State")]
        public MainController_State state;

        [Header("Controllers")]
        public ImageUpdater imageUpdater;
        public FirstConnect firstConnect;
        public PixelPlayersController pixelPlayersController;
        public ColorsController colorsController;
        public NumbersController numbersController;
        public PlayerSettings playerSettings;
        public MessagesController messagesController;
        public FlagSelectController flagSelectController;
        public SkinsController skinsController;
        public CameraMoveController cameraMoveController;
        public PaletteController paletteController;
        public SoundsController soundsController;

        [Header("Windows")]
        public GameObject window_imageSelect;
        public GameObject window_Game;
        public GameObject window_Connect;
        public GameObject window_message;
        public GameObject window_skins;
        public GameObject window_colorsSelect;
        public GameObject window_leaderBoard;
        public GameObject window_Palette;

        [Header("CameraState")]
        public MainController_CameraState cameraState;
        public CameraStateSetting[] cameraStateSettings;

        [Header("Cameras")]
        public Camera cam_sprites;
        public Camera cam_pixelsGrid;
        public Camera cam_pixelPlayers;
        public Camera cam_numbers;

        [Header("Sprites")]
        public SpritePart[] sprites;

        [Header("Image Select Items")]
        public ImageSelectItem[] imageSelectItems;

        [Header("Info")]
        public int currentImage;
        /// <summary>
        /// -1 means no part has been picked yet; CameraWasMoved sets it from the raycast hit.
        /// </summary>
        public int currentSpritePartIndex = -1;

        private Ray ray;
        private RaycastHit hit;

        public GameObject spritePrefab;
        public Transform spritesParent;
        public UIGrid spritesGrid;

        /// <summary>
        /// Pause and every other state count as not in game, which also turns cam_sprites off in
        /// ChangeState.
        /// </summary>
        public bool isGame { get { return state == MainController_State.Game; } }

        /// <summary>
        /// Backed by PlayerPrefs so it survives restarts; reads 0 when nothing was ever stored.
        /// </summary>
        public int playerID
        {
            get
            {
                return PlayerPrefs.GetInt("MegaDraw_PlayerID", 0);
            }
            set
            {
                PlayerPrefs.SetInt("MegaDraw_PlayerID", value);
            }
        }
        /// <summary>
        /// The setter ignores null or empty values, so assigning an empty string keeps the stored
        /// password instead of clearing it.
        /// </summary>
        public string pass
        {
            get
            {
                return PlayerPrefs.GetString("MegaDraw_Pass", string.Empty);
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    PlayerPrefs.SetString("MegaDraw_Pass", value);
                }
            }
        }

        /// <summary>
        /// Passed as the headers of the WWW request in PixelPlayersController; Awake fills in the
        /// User-Agent entry.
        /// </summary>
        public Dictionary<string, string> headers_fix503 = new Dictionary<string, string>();

        void Awake()
        {
            Instance = this;

            headers_fix503["User-Agent"] = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/55.0.2883.87 Safari/537.36";
        }

        void OnEnable()
        {
            // Subscribed in OnEnable and removed in OnDisable so a disabled controller gets no
            // camera events; cameraMoveController must be assigned before the component is
            // enabled.
            cameraMoveController.OnChangeOrthoZoom += OrthoZoomWasChanged;
            cameraMoveController.OnCameraMove += CameraWasMoved;
        }
        void OnDisable()
        {
            cameraMoveController.OnChangeOrthoZoom -= OrthoZoomWasChanged;
            cameraMoveController.OnCameraMove -= CameraWasMoved;
        }

        void Start()
        {
            // The camera state is forced with isIgnoreSimilarity true because the value passed is
            // cameraState itself, so without it ChangeCameraState would return at once and set no
            // cameras.
            ChangeState(MainController_State.ConnectToServer);
            ChangeCameraState(cameraState, true);

            // One centre raycast sets currentSpritePartIndex before the camera has moved at all.
            CameraWasMoved();

            if (RewardedVideoController.Instance != null)
            {
                RewardedVideoController.Instance.currencyLabel.color = Color.white;
                RewardedVideoController.Instance.currencyLabel.transform.parent.GetComponent<UI2DSprite>().enabled = true;
            }
        }

        /// <summary>
        /// currentImage must be set before the palette initialisation, which reads
        /// colorsController.images[mc.currentImage] and per-image PlayerPrefs keys.
        /// </summary>
        public void OpenGame(int _imageIndex)
        {
            currentImage = _imageIndex;

            paletteController.Initialization();
            skinsController.Initializtion();

            ChangeState(MainController_State.Game);
            soundsController.startGame.Play();

            firstConnect.UpdateLabels();
        }

        /// <summary>
        /// With _isCheckWindows true, a switch to ImageSelect or Game is dropped while the
        /// colour-select, skins or message window is open, so those windows stay in place.
        /// </summary>
        public void ChangeState(MainController_State _state, bool _isCheckWindows = false)
        {
            if (_isCheckWindows)
            {
                if (_state == MainController_State.ImageSelect || _state == MainController_State.Game)
                {
                    if (window_colorsSelect.activeSelf || window_skins.activeSelf || window_message.activeSelf)
                    {
                        return;
                    }
                }
            }

            state = _state;

            // cam_sprites renders only in Game; any other state, including Pause, turns it off.
            cam_sprites.gameObject.SetActive(isGame);

            switch (state)
            {
                case MainController_State.ConnectToServer:
                    OpenWindow(window_Connect);

                    firstConnect.Connect(false);

                    break;
                case MainController_State.ImageSelect:
                    // ImageSelect opens no window in this method; it only starts
                    // imageUpdater.LoadAllImages as a coroutine on this component, so it stops if
                    // this object is deactivated.
                    StartCoroutine(imageUpdater.LoadAllImages());

                    break;
                case MainController_State.Game:
                    OpenWindow(window_Game);

                    break;
                case MainController_State.Pause:

                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// The text is set before the window opens, and the switch to Pause then hides cam_sprites.
        /// </summary>
        public void ShowMessage(MessagesController_PreparedMessage _mes)
        {
            messagesController.SetMessage(_mes);
            OpenWindow(window_message);
            ChangeState(MainController_State.Pause);
        }

        /// <summary>
        /// window_Palette is not in this list; OpenWindow sets it separately.
        /// </summary>
        public void CloseAllWindows()
        {
            window_imageSelect.SetActive(false);
            window_Game.SetActive(false);
            window_Connect.SetActive(false);
            window_message.SetActive(false);
            window_skins.SetActive(false);
            window_colorsSelect.SetActive(false);
            window_leaderBoard.SetActive(false);
        }

        public void OpenWindow(GameObject _window)
        {
            CloseAllWindows();
            _window.SetActive(true);

            // The palette stays visible only next to the game and colour-select windows; for
            // example, opening window_message hides it.
            if (_window == window_Game || _window == window_colorsSelect)
            {
                window_Palette.SetActive(true);
            }
            else
            {
                window_Palette.SetActive(false);
            }
        }

        /// <summary>
        /// Unless isIgnoreSimilarity is true, passing the current value does nothing. Numbers are
        /// refreshed here only on the forced path, because CameraWasMoved refreshes them itself
        /// after the normal path.
        /// </summary>
        public void SetCurrentSpritePartIndex(int _value, bool isIgnoreSimilarity = false)
        {
            if (!isIgnoreSimilarity && _value == currentSpritePartIndex)
            {
                return;
            }

            currentSpritePartIndex = _value;

            if (isIgnoreSimilarity && cameraState == MainController_CameraState.ShowNumbers)
            {
                numbersController.UpdateNumbers(imageUpdater.GetNearestSpritesIndexes(currentSpritePartIndex));
            }
        }

        void CameraWasMoved()
        {
            // Casts from the exact screen centre of cam_sprites up to 1000 units; a hit on an
            // object without SpritePart changes nothing.
            ray = cam_sprites.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
            if (Physics.Raycast(ray, out hit, 1000))
            {
                SpritePart _sp = hit.collider.gameObject.GetComponent<SpritePart>();
                if (_sp != null)
                {
                    SetCurrentSpritePartIndex(_sp.spriteIndex);

                    if (cameraState == MainController_CameraState.ShowNumbers)
                    {
                        numbersController.UpdateNumbers(imageUpdater.GetNearestSpritesIndexes(currentSpritePartIndex));
                    }
                }
            }
        }

        void OrthoZoomWasChanged(float _orthoSize)
        {
            // Takes the first entry whose inclusive orthoMin..orthoMax range contains the size, so
            // overlapping ranges resolve in array order; with ranges 0-1 and 1-3, a size of
            // exactly 1 picks the first. A size outside every range leaves the camera state as it
            // was.
            for (int i = 0; i < cameraStateSettings.Length; i++)
            {
                if (_orthoSize >= cameraStateSettings[i].orthoMin && _orthoSize <= cameraStateSettings[i].orthoMax)
                {
                    ChangeCameraState(cameraStateSettings[i].cameraState);
                    break;
                }
            }

            // The grid, player and number cameras take the reported zoom on every change, whether
            // or not the camera state changed.
            cam_numbers.orthographicSize = _orthoSize;
            cam_pixelsGrid.orthographicSize = _orthoSize;
            cam_pixelPlayers.orthographicSize = _orthoSize;

            if (cameraState == MainController_CameraState.ShowNumbers)
            {
                numbersController.UpdateNumbers(imageUpdater.GetNearestSpritesIndexes(currentSpritePartIndex));
            }
        }

        public void ChangeCameraState(MainController_CameraState _cameraState, bool isIgnoreSimilarity = false)
        {
            if (!isIgnoreSimilarity && cameraState == _cameraState)
            {
                return;
            }

            cameraState = _cameraState;

            switch (cameraState)
            {
                case MainController_CameraState.ShowImage:
                    cam_pixelsGrid.enabled = false;
                    cam_pixelPlayers.enabled = false;
                    cam_numbers.enabled = false;
                    break;
                case MainController_CameraState.ShowPlayers:
                    cam_pixelsGrid.enabled = false;
                    cam_pixelPlayers.enabled = true;
                    cam_numbers.enabled = false;
                    break;
                case MainController_CameraState.ShowNumbers:
                    cam_pixelsGrid.enabled = true;
                    cam_pixelPlayers.enabled = false;
                    cam_numbers.enabled = true;
                    break;
                default:
                    break;
            }

            // Re-applies the current part with isIgnoreSimilarity true so that entering
            // ShowNumbers asks for labels for the nearby parts straight away.
            SetCurrentSpritePartIndex(currentSpritePartIndex, true);
            imageUpdater.CheckTimeUpdate();
        }

        public void TryShowRateDialog()
        {
            if (RateDialog.Instance != null)
            {
                RateDialog.Instance.TryShowDialog();
            }
        }

        /// <summary>
        /// Does nothing when no AdMob instance exists; the log line is written either way.
        /// </summary>
        public void ShowIntBanner()
        {
            Debug.Log("TryShowInt");
            if (AdMob.Instance)
            {
                AdMob.Instance.ShowInterstitialBanner();
            }
        }

        /// <summary>
        /// Runs from the component's inspector context menu; DeleteAll also clears the player ID,
        /// password, palette choices and tutorial flag that these classes store.
        /// </summary>
        [ContextMenu("ClearPlayerPrefs")]
        public void ClearPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
        }

    }
}
