using UnityEngine;

namespace TortaVo
{
    /// <summary>
    /// The picture maker's UI hub. Button handlers raise the static events the game hears; the
    /// game's events switch the windows (gallery, camera, settings, game, loading, win) and fill
    /// the labels.
    /// </summary>
    public class UIController : MonoBehaviour
    {
        public delegate void ButtonAction();
        public delegate void SettingsAction(bool isBackButton);
        public delegate void PreviewAction(Texture2D preview);
        public delegate void ValueAction(int value);
        public delegate void HintAction(float time);
        public delegate void SoundAction(string name);

        public static event ButtonAction OnTakePictureButtonClicked;
        public static event SettingsAction OnSetSettingsImportButtonClicked;
        public static event SettingsAction OnSetSettingsBackButtonClicked;
        public static event PreviewAction OnSetSettingsPreview;
        public static event ButtonAction OnSetSettingsAcceptButtonClicked;
        public static event ButtonAction OnGameBackCuttonClicked;
        public static event ValueAction OnGalleryButtonDeleteClicked;
        public static event HintAction OnGameHintModeOn;
        /// <summary>
        /// Raised with isSoundOff: 0 sound on, 1 off.
        /// </summary>
        public static event ValueAction OnVolumeChange;
        public static event SoundAction OnPlaySound;

        [Header("Windows")]
        public GameObject GalleryWindow;
        public GameObject CameraWindow;
        public GameObject SettingsWindow;
        public GameObject GameWindow;
        public GameObject LoadingWindow;
        public GameObject WinWindow;

        /// <summary>
        /// Blocks at the size slider's ends; the slider value picks between them.
        /// </summary>
        [Header("Picture settings")]
        public int MinBlocks = 100;
        public int MaxBlocks = 1000;
        public float SizeValue = 0.5f;
        public int ColorsCount = 12;

        [Header("UI")]
        public UI2DSprite LoadingBar;
        public UILabel RankLabel;
        public UILabel PicturesLeftLabel;
        public UILabel HintCountLabel;
        /// <summary>
        /// Shown while the hint mode runs.
        /// </summary>
        public GameObject HintSprite;
        public GameObject SoundOffSprite;
        public AudioSource SoundSource;
        /// <summary>
        /// The free hint, once per period (HintTimer spends it once the hint has shown).
        /// </summary>
        public TimeBasedItem HintItem;

        private UISettingsData _settings;

        private void OnEnable()
        {
            SequinGalleryCell.OnGalleryCellClicked += _onGalleryCellClicked;
            SequinGalleryCell.OnGalleryDeleteButtonClicked += _onGalleryDeleteClicked;
            GameScript_Photo.OnPictureTaken += _onPictureTaken;
            SizeSelectController.OnVisibleValueChange += _setSizeValue;
            GameManager.OnGameWin += _onGameWin;
            GameManager.OnSetProgressBar += _setProgressBar;
            GameManager.OnEdgeUpdated += _setRank;
            GameManager.OnProgressUpdated += _setPicturesLeft;
            PictureImporter.OnImageCreated += _hideLoading;
            PictureImporter.OnImageLoaded += _hideLoading;
            PictureImporter.OnHintSet += _showHint;
            PictureImporter.OnHintReset += _hideHint;
        }

        private void OnDisable()
        {
            SequinGalleryCell.OnGalleryCellClicked -= _onGalleryCellClicked;
            SequinGalleryCell.OnGalleryDeleteButtonClicked -= _onGalleryDeleteClicked;
            GameScript_Photo.OnPictureTaken -= _onPictureTaken;
            SizeSelectController.OnVisibleValueChange -= _setSizeValue;
            GameManager.OnGameWin -= _onGameWin;
            GameManager.OnSetProgressBar -= _setProgressBar;
            GameManager.OnEdgeUpdated -= _setRank;
            GameManager.OnProgressUpdated -= _setPicturesLeft;
            PictureImporter.OnImageCreated -= _hideLoading;
            PictureImporter.OnImageLoaded -= _hideLoading;
            PictureImporter.OnHintSet -= _showHint;
            PictureImporter.OnHintReset -= _hideHint;
        }

        private void Start()
        {
            _settings = GameManager.instance.GetSettingsData();
            _applySettings();
            _showWindow(GalleryWindow);
        }

        #region Buttons
        public void OnTakePictureButton()
        {
            if (OnTakePictureButtonClicked != null)
                OnTakePictureButtonClicked();
        }

        /// <summary>
        /// Imports the picture again with the current size (the current cell is kept).
        /// </summary>
        public void OnSettingsImportButton()
        {
            if (OnSetSettingsImportButtonClicked != null)
                OnSetSettingsImportButtonClicked(false);
            _importPicture();
        }

        /// <summary>
        /// Back from the settings or the camera: the picture and the current cell are dropped.
        /// </summary>
        public void OnSettingsBackButton()
        {
            if (OnSetSettingsBackButtonClicked != null)
                OnSetSettingsBackButtonClicked(true);
            _showWindow(GalleryWindow);
        }

        /// <summary>
        /// The preview is written first: the save reads it back for the gallery cell.
        /// </summary>
        public void OnSettingsAcceptButton()
        {
            if (OnSetSettingsPreview != null)
            {
                Texture2D source = GameManager.instance.SourceImage;
                Texture2D preview = new Texture2D(source.width, source.height);
                preview.SetPixels(source.GetPixels());
                preview.Apply();
                OnSetSettingsPreview(preview);
            }
            if (OnSetSettingsAcceptButtonClicked != null)
                OnSetSettingsAcceptButtonClicked();
            _showWindow(GameWindow);
        }

        /// <summary>
        /// Back from the game (also the win window's button): the picture is saved and reset.
        /// </summary>
        public void OnGameBackButton()
        {
            if (OnGameBackCuttonClicked != null)
                OnGameBackCuttonClicked();
            _showWindow(GalleryWindow);
        }

        /// <summary>
        /// The free hint while its item is available, else a saved hint if one is left.
        /// </summary>
        public void OnHintButton()
        {
            if (HintItem.available || _settings.hintCount > 0)
            {
                if (!HintItem.available)
                {
                    _settings.hintCount--;
                    GameManager.instance.SetSettingsData(_settings);
                    _applySettings();
                }
                _showHint();
                if (OnGameHintModeOn != null)
                    OnGameHintModeOn(0);
            }
        }

        public void OnSoundButton()
        {
            _settings.isSoundOff = _settings.isSoundOff == 0 ? 1 : 0;
            GameManager.instance.SetSettingsData(_settings);
            _applySettings();
        }

        public void PlaySound(string soundName)
        {
            if (OnPlaySound != null)
                OnPlaySound(soundName);
        }
        #endregion

        private void _applySettings()
        {
            HintCountLabel.text = _settings.hintCount.ToString();
            SoundOffSprite.SetActive(_settings.isSoundOff != 0);
            SoundSource.mute = _settings.isSoundOff != 0;
            if (OnVolumeChange != null)
                OnVolumeChange(_settings.isSoundOff);
        }

        private void _showWindow(GameObject window)
        {
            GalleryWindow.SetActive(window == GalleryWindow);
            CameraWindow.SetActive(window == CameraWindow);
            SettingsWindow.SetActive(false);
            GameWindow.SetActive(window == GameWindow);
            LoadingWindow.SetActive(false);
            WinWindow.SetActive(false);
        }

        private void _importPicture()
        {
            LoadingBar.fillAmount = 0f;
            LoadingWindow.SetActive(true);
            GameManager.instance.LoadImage(Mathf.FloorToInt(Mathf.Lerp(MinBlocks, MaxBlocks, SizeValue)), ColorsCount);
        }

        /// <summary>
        /// A saved cell loads its picture; an empty one opens the camera.
        /// </summary>
        private void _onGalleryCellClicked(SequinGalleryCell cell)
        {
            if (cell.state == GalleryStates.WithSaveNotFinished || cell.state == GalleryStates.WithSaveFinished)
            {
                _showWindow(GameWindow);
                LoadingBar.fillAmount = 0f;
                LoadingWindow.SetActive(true);
                GameManager.instance.LoadPictureFromSave(cell.index, cell.state == GalleryStates.WithSaveFinished);
            }
            else if (cell.state == GalleryStates.Empty)
            {
                _showWindow(CameraWindow);
            }
        }

        private void _onGalleryDeleteClicked(SequinGalleryCell cell)
        {
            if (OnGalleryButtonDeleteClicked != null)
                OnGalleryButtonDeleteClicked(cell.index);
        }

        /// <summary>
        /// The settings lie over the game window, whose palette the import fills.
        /// </summary>
        private void _onPictureTaken()
        {
            _showWindow(GameWindow);
            SettingsWindow.SetActive(true);
            _importPicture();
        }

        private void _setSizeValue(float val)
        {
            SizeValue = val;
        }

        private void _onGameWin(SequinGalleryCell cell, int source)
        {
            WinWindow.SetActive(true);
        }

        private void _setProgressBar(float val)
        {
            LoadingBar.fillAmount = val;
        }

        private void _setRank(string title)
        {
            RankLabel.text = title;
        }

        /// <summary>
        /// -1 means the last rank is reached.
        /// </summary>
        private void _setPicturesLeft(int left)
        {
            PicturesLeftLabel.text = left < 0 ? string.Empty : left.ToString();
        }

        private void _hideLoading()
        {
            LoadingWindow.SetActive(false);
        }

        private void _showHint()
        {
            HintSprite.SetActive(true);
        }

        private void _hideHint()
        {
            HintSprite.SetActive(false);
        }
    }
}
