/*
 * Coordinates a game session: it turns drawing, import and UI button events into a painted-cell
 * count, a loading-bar value and the current gallery cell's saved state, and it stores everything
 * through a SaveController built in Awake. A picture starts fresh through LoadImage, or from
 * storage through LoadPictureFromSave, which restores the counters before the importer coroutine
 * runs. PaintedCellsCounter detects the win, SaveFullImageData and SaveMatrixRows write full or
 * partial progress, and the reset handlers clear per-picture state when the player leaves.
 * Accepted saves count toward progression tiers, which _updateGameProgress broadcasts and stores.
 */
using System.Collections.Generic;
using UnityEngine;


namespace TortaVo
{
    public class GameManager : MonoBehaviour
    {
        public Texture2D SourceImage;
        public PictureImporter Importer;
        public SequinGalleryController SequinGallery;
        public int CellsToDraw;
        /// <summary>
        /// The picture is won when this reaches CellsToDraw; both are zeroed in Start and in the
        /// reset handlers.
        /// </summary>
        public int PaintedCounter;
        /// <summary>
        /// Serialized to JSON with PaintedCounter on every save, and restored by
        /// LoadPictureFromSave.
        /// </summary>
        public int[] ColorsLeft;
        public float ProgressBarValue;
        private SaveController _saveController;

        /// <summary>
        /// Picture counts for each tier, read from last to first by _updateGameProgress and paired
        /// by index with EdgesTitles; the last entry caps PicturesCreated.
        /// </summary>
        public int[] SizeEdges;
        public string[] EdgesTitles;

        public GameProgressData ProgressData;

        public delegate void GameAction(SequinGalleryCell cell, int source);
        public static event GameAction OnGameWin;

        public delegate void SoundAction(string name);
        public static event SoundAction OnWinSound;

        public delegate void ProgresssBarChange(float val);
        public static event ProgresssBarChange OnSetProgressBar;

        public delegate void GameProgressAction(int val);
        public static event GameProgressAction OnEdgePassed;
        public static event GameProgressAction OnProgressUpdated;

        public delegate void StringUpdateAction(string str);
        public static event StringUpdateAction OnEdgeUpdated;

        [ContextMenu("ClearPlayerPrefs")]
        public void ClearPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
        }

        public static GameManager instance = null;
        /// <summary>
        /// The save controller is built and its index list loaded here, so every save or load call
        /// needs Awake to have run; stored progress is read right after.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance == this)
            {
                Destroy(gameObject);
            }

            _saveController = new SaveController();
            _saveController.LoadGalleryIndexList();

            ProgressData = GetGameProgressData();
        }

        private void OnEnable()
        {
            // Each SpriteCell draw counts as one painted cell, and each importer or cutter part
            // adds to the loading bar.
            SpriteCell.OnDraw += PaintedCellsCounter;
            PictureImporter.OnLoadPart += GenerateLoadBarValue;
            Cutter.OnCutPart += GenerateLoadBarValue;

            UIController.OnGalleryButtonDeleteClicked += DeleteImage;
            // Leaving a game saves its rows. The settings back and import buttons only reset, and
            // the back button also drops the current cell.
            UIController.OnGameBackCuttonClicked += _resetGameSettingsAndSave;
            UIController.OnSetSettingsAcceptButtonClicked += SaveFullImageData;
            UIController.OnSetSettingsBackButtonClicked += _resetGameSettings;
            UIController.OnSetSettingsImportButtonClicked += _resetGameSettings;
        }

        private void OnDisable()
        {
            SpriteCell.OnDraw -= PaintedCellsCounter;
            PictureImporter.OnLoadPart -= GenerateLoadBarValue;
            Cutter.OnCutPart -= GenerateLoadBarValue;

            UIController.OnGalleryButtonDeleteClicked -= DeleteImage;
            UIController.OnGameBackCuttonClicked -= _resetGameSettingsAndSave;
            UIController.OnSetSettingsAcceptButtonClicked -= SaveFullImageData;
            UIController.OnSetSettingsBackButtonClicked -= _resetGameSettings;
            UIController.OnSetSettingsImportButtonClicked -= _resetGameSettings;
        }

        // Start is called before the first frame update
        void Start()
        {
            // Counters start at zero, and the stored progress tier is broadcast so listeners can
            // show it from the first frame.
            PaintedCounter = 0;
            CellsToDraw = 0;

            _updateGameProgress();
        }

        private void OnApplicationQuit()
        {
        }

        /// <summary>
        /// Each draw adds one. The win runs only on the step where the count equals CellsToDraw, so
        /// later draws don't repeat it. On a win, a PlayerPrefs flag keyed by the current cell
        /// index is set to 1, OnGameWin gets the cell with source 2 and OnWinSound gets "Win", then
        /// the cell is marked saved and finished.
        /// </summary>
        public void PaintedCellsCounter()
        {
            PaintedCounter++;

            if (PaintedCounter == CellsToDraw)
            {
                PlayerPrefs.SetInt("SequinGallery.CurrentCell_IsWin_index_" + SequinGallery.CurrentCell.index, 1);
                Debug.Log("Win");

                if (OnGameWin != null)
                {
                    OnGameWin(SequinGallery.CurrentCell, 2);
                }

                if (OnWinSound != null)
                {
                    OnWinSound("Win");
                }

                SequinGallery.UpdateCurrentGalleryCell(GalleryStates.WithSaveFinished);
            }
        }
        
        public UI2DSprite GetCurrentImagePreview()
        {
            if(SequinGallery.CurrentCell != null)
                return SequinGallery.CurrentCell.ImagePreview;
            return null;
        }

        public void LoadImage(int blockCount, int colorsCount)
        {
            StartCoroutine(Importer.ImportEnumerator(SourceImage, blockCount, colorsCount));
        }

        /// <summary>
        /// Clears per-picture state without saving; the current cell is kept unless the back button
        /// triggered the reset.
        /// </summary>
        void _resetGameSettings(bool isBackButton)
        {
            Importer.ResetImporter();
            if (isBackButton)
                SequinGallery.CurrentCell = null;

            ProgressBarValue = 0f;
            PaintedCounter = 0;
            CellsToDraw = 0;
            ColorsLeft = null;
        }

        /// <summary>
        /// Hints are reset only for an unfinished picture. Changed rows are saved and the gallery
        /// cell's state is set while CurrentCell is still assigned, and only then is the importer
        /// reset and the cell cleared.
        /// </summary>
        void _resetGameSettingsAndSave()
        {
            if(instance.CellsToDraw != instance.PaintedCounter)
            {
                Importer.ResetHint();
            }

            Importer.SaveChangedRows();

            if (CellsToDraw == PaintedCounter)
            {
                SequinGallery.UpdateCurrentGalleryCell(GalleryStates.WithSaveFinished);
            }
            else
            {
                SequinGallery.UpdateCurrentGalleryCell(GalleryStates.WithSaveNotFinished);
            }

            Importer.ResetImporter();  
            SequinGallery.CurrentCell = null;
            
            ProgressBarValue = 0f;
            PaintedCounter = 0;
            CellsToDraw = 0;
            ColorsLeft = null;
        }

        /// <summary>
        /// Adds a partial amount to the running bar value and broadcasts the total; only the reset
        /// handlers set it back to 0.
        /// </summary>
        public void GenerateLoadBarValue(float val)
        {
            ProgressBarValue += val;
            if (OnSetProgressBar != null)
            {
                OnSetProgressBar(ProgressBarValue);
            }
        }

        /// <summary>
        /// Returns the SaveController's own list object, not a copy, so it reflects later saves and
        /// deletions.
        /// </summary>
        public List<int> GetIndexList()
        {
            return _saveController.GetGalleryIndexList();
        }

        public GalleryParameters GetGalleryParameters()
        {
            return _saveController.LoadGalleryParameters();
        }

        public void SetGalleryParameters()
        {
            _saveController.SaveGallerySizeParameters(SequinGallery.GetParameters());
        }

        public GallerySizeParameters GetGallerySizeParametersFromLoad()
        {
            return _saveController.LoadGallerySizeParameters();
        }

        public void DeleteImage(int index)
        {
            SequinGallery.DeleteCell(index);
            _saveController.DeleteImage(index);
        }

        /// <summary>
        /// Does nothing without a current cell or when CellsToDraw is 0. ColorCanvasWhite runs
        /// before the palette and matrix are read; then the full image, its row count and the index
        /// list are written, followed by the counters. The gallery state changes only if the cell
        /// wasn't already saved. Each accepted save raises PicturesCreated until it reaches the
        /// last SizeEdges value.
        /// </summary>
        public void SaveFullImageData()
        {
            if (SequinGallery.CurrentCell != null && CellsToDraw != 0)
            {
                Importer.ColorCanvasWhite();
                SequinParameters save = new SequinParameters(Importer.GetPaletteInJSON(), Importer.sequin, Importer.BlockCountX, Importer.BlockCountY, CellsToDraw, SequinGallery.CurrentCell.index);
                PaintedData paintedData = new PaintedData(JSONHelper.ToJson(ColorsLeft), PaintedCounter);

                string[] matrix = Importer.ConvertMatrixToJSON();
                _saveController.SaveImage(save, matrix);
           
             
                _saveController.SavePaintedData(paintedData, save.galleryCellIndex);

                if (SequinGallery.CurrentCell.state != GalleryStates.WithSaveFinished && SequinGallery.CurrentCell.state != GalleryStates.WithSaveNotFinished)
                {
                    if (save.cellsToDraw == PaintedCounter)
                    {
                        SequinGallery.UpdateCurrentGalleryCell(GalleryStates.WithSaveFinished);
                    }
                    else
                    {
                        SequinGallery.UpdateCurrentGalleryCell(GalleryStates.WithSaveNotFinished);
                    }
                }

                if(ProgressData.PicturesCreated < SizeEdges[SizeEdges.Length-1])
                {
                    ProgressData.PicturesCreated++;
                    _updateGameProgress();
                }

                SetGalleryParameters();
            }
        }
        /// <summary>
        /// Walks the tiers from the highest down and acts on the first one reached. OnEdgePassed
        /// gets its 1-based number, OnEdgeUpdated its title, and OnProgressUpdated the pictures
        /// left to the next tier, or -1 at the top. Example with SizeEdges {1, 5, 10} and 6
        /// pictures: 10 fails and 5 passes, giving tier 2, EdgesTitles[1] and 10 - 6 = 4. Nothing
        /// is stored when SizeEdges is null.
        /// </summary>
        private void _updateGameProgress()
        {
            if(SizeEdges != null)
            {
                for (int i = SizeEdges.Length - 1; i >= 0; i--)
                {
                    if (ProgressData.PicturesCreated >= SizeEdges[i])
                    {
                        if (OnEdgePassed != null)
                        {
                            OnEdgePassed(i + 1);
                        }
                        if (OnEdgeUpdated != null)
                        {
                            OnEdgeUpdated(EdgesTitles[i]);
                        }
                        if (i + 1 < SizeEdges.Length)
                        {
                            if (OnProgressUpdated != null)
                            {
                                OnProgressUpdated(SizeEdges[i + 1] - ProgressData.PicturesCreated);
                            }
                        }
                        if(i + 1 >= SizeEdges.Length)
                        {
                            if (OnProgressUpdated != null)
                            {
                                OnProgressUpdated(-1);
                            }
                        }
                        break;
                    }
                    // Below the first threshold, the pictures left until it are reported once.
                    if (i == 0 && OnProgressUpdated != null)
                    {
                        OnProgressUpdated(SizeEdges[0] - ProgressData.PicturesCreated);
                    }
                }
                SetGameProgressData(ProgressData);
            }
        }

        /// <summary>
        /// Writes only the given rows, plus the counters for the current cell; without a current
        /// cell nothing is saved.
        /// </summary>
        public void SaveMatrixRows(Dictionary<int, string> rows)
        {
            if (SequinGallery.CurrentCell != null)
            {
                _saveController.SaveMatrixRows(rows, SequinGallery.CurrentCell.index);
                PaintedData paintedData = new PaintedData(JSONHelper.ToJson(ColorsLeft), PaintedCounter);
                _saveController.SavePaintedData(paintedData, SequinGallery.CurrentCell.index);
            }
        }

        public SequinParameters LoadSequinParameters(int index)
        {
            return _saveController.LoadParameters(index);
        }

        /// <summary>
        /// Counters are restored before the import coroutine starts, so the win check continues
        /// from the saved count.
        /// </summary>
        public void LoadPictureFromSave(int index, bool isWin)
        {
            string[] matrix = _saveController.LoadMatrix(index);
            SequinParameters save = _saveController.LoadParameters(index);
            PaintedData paintedData = _saveController.LoadPaintedData(index);

            ColorsLeft = JSONHelper.FromJson<int>(paintedData.colorsLeft);
            PaintedCounter = paintedData.paintedCounter;
            CellsToDraw = save.cellsToDraw;

            StartCoroutine(Importer.ImportFromSave(matrix, save.palette, save.blockCountX, save.blockCountY, save.sequin, isWin));
        }

        public void SetSettingsData(UISettingsData data)
        {
            _saveController.SaveUIData(data);
        }

        public UISettingsData GetSettingsData()
        {
            return _saveController.LoadUIData();
        }

        public GameProgressData GetGameProgressData()
        {
            return _saveController.LoadGameProgressData();
        }

        public void SetGameProgressData(GameProgressData data)
        {
            _saveController.SaveGameProgressData(data);
        }

        public float GetHintTime()
        {
            return _saveController.LoadHintTime();
        }

        public void SetHintTime(float time)
        {
            _saveController.SaveHintTime(time);
        }

        /// <summary>
        /// Shows an interstitial ad only when the AdMob instance exists.
        /// </summary>
        public void ShowIntBanner()
        {
            Debug.Log("TryShowInt");
            if (AdMob.Instance)
                AdMob.Instance.ShowInterstitialBanner();
        }
    }
}
