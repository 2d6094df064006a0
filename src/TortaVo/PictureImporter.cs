/*
 * Builds a paint-by-number picture from a texture or from saved data, and turns touches on it into
 * coloring. ImportEnumerator sizes a grid of blocks from the image's aspect ratio, has Cutter
 * create one sprite strip per row and PictureParser compute a palette and a per-cell info matrix,
 * then spawns palette buttons and number labels and paints every row. ImportFromSave rebuilds the
 * same state from JSON rows and a JSON palette. Both set camera zoom limits and edges from the
 * strip sizes and report progress in steps through OnLoadPart. Update converts taps and holds into
 * raycasts that call SpriteCell.Tap, hides the labels of cells that took the right color and
 * queues their rows, which are saved every five seconds and again in ResetImporter. A hint mode
 * highlights the unpainted cells of the current palette color until its timer reaches HintLength.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using AssemblyCSharp;

namespace TortaVo
{
    /// <summary>
    /// A MonoBehaviour that owns the strips, labels, palette buttons and parser of the current
    /// picture; ResetImporter releases all of them before another picture is imported.
    /// </summary>
    public class PictureImporter : MonoBehaviour
    {
        /// <summary>
        /// Signatures of the static events declared below; LoadPicture carries a fraction of the
        /// load progress, SequinAction a hold or tap state, SoundAction the name of a sound.
        /// </summary>
        public delegate void LoadPicture( float val );
        public delegate void PaletteAction();
        public delegate void LoadProgress();
        public delegate void ResetSettings();
        public delegate void SequinAction( bool state );
        public delegate void SoundAction( string name );

        /// <summary>
        /// Save colors
        /// </summary>
        public bool SaveColors;
        /// <summary>
        /// Sequin or not
        /// </summary>
        public bool sequin;
        /// <summary>
        /// Cut close colors in picture or not
        /// </summary>
        public bool CutCloseColors;
        /// <summary>
        /// If true, paintSprite else sequin param
        /// </summary>
        public bool Paint;
        /// <summary>
        /// Show text meshes ot not
        /// </summary>
        public bool ShowTextMeshes;
        /// <summary>
        /// Count of blocks for UI
        /// </summary>
        public int blocks;
        /// <summary>
        /// Fixed block width
        /// </summary>
        public int FixedBlockWidth;
        /// <summary>
        /// Fixed block height
        /// </summary>
        public int FixedBlockHeight;
        /// <summary>
        /// Blocks count to fit in view with zoom
        /// </summary>
        public float blocksInView;
        /// <summary>
        /// Count of colors for UI
        /// </summary>
        public int ColorsCount;
        /// <summary>
        /// Timer label in the hint state
        /// </summary>
        public UILabel HintTimeLabel;
        /// <summary>
        /// Sheet background
        /// </summary>
        public SpriteRenderer SheetBackground;
        /// <summary>
        /// Sprite spawner
        /// </summary>
        public Transform Spawner;
        /// <summary>
        /// Palette spawner
        /// </summary>
        public UIGrid PaletteSpawner;
        /// <summary>
        /// Palette spite prefab
        /// </summary>
        public GameObject PaletteSpritePrefab;
        /// <summary>
        /// Palette scroll view
        /// </summary>
        public UIScrollView PaletteScrollView;
        /// <summary>
        /// Sequin image
        /// </summary>
        public Texture2D Mask;
        /// <summary>
        /// Grid prefab
        /// </summary>
        public GameObject GridPrefab;
        /// <summary>
        /// Palette controller
        /// </summary>
        public PaletteController PaletteController;
        /// <summary>
        /// Text meshes spawner
        /// </summary>        
        public Transform LabelsSpawner;
        /// <summary>
        /// TextMesh prefab name
        /// </summary>
        public string TextMeshPrefabName;
        /// <summary>
        /// Coefficient for the Text scale
        /// </summary>
        public float FontCoeff;
        /// <summary>
        /// Camera controller
        /// </summary>
        public CameraController CamController;
        /// <summary>
        /// Length of one hint state
        /// </summary>
        public float HintLength = 10f;
        /// <summary>
        /// Hint color
        /// </summary>
        public Color HintColor;

        /// <summary>
        /// Blocks count in X, calculated from block count ans ratio
        /// </summary>
        public int BlockCountX;
        /// <summary>
        /// Blocks count in Y, calculated from block count ans ratio
        /// </summary>
        public int BlockCountY;

        /// <summary>
        /// block height in pixels calculated from block count
        /// </summary>
        private int _blockHeight;
        /// <summary>
        /// block width in pixels calculated from block count
        /// </summary>
        private int _blockWidth;
        /// <summary>
        /// cutter instance
        /// </summary>
        private Cutter _cutter;
        /// <summary>
        /// parser instance
        /// </summary>
        private PictureParser _parser;
        /// <summary>
        /// Sprite array for further processing
        /// </summary>
        private SpriteRenderer[] _sprites;
        /// <summary>
        /// Grid instance
        /// </summary>
        private GameObject _currentGrid;
        /// <summary>
        /// Sprite gameobjects
        /// </summary>
        private GameObject[] _spriteObjects;
        /// <summary>
        /// colors array for the picture
        /// </summary>
        private Color[] _palette;
        /// <summary>
        /// prefabs of the palette;
        /// </summary>
        private GameObject[] _paletteSprites;
        /// <summary>
        /// spawned text mehses
        /// </summary>
        private GameObject[][] _labels;
        /// <summary>
        /// Touch bookkeeping for Update: _lastTouchTime adds up the seconds a single touch or the
        /// mouse button has been down and is compared with _oneTouchTime for a tap and _holdTime
        /// for a hold, both set in OnEnable.
        /// </summary>
        private float _lastTouchTime;
        private float _oneTouchTime;
        private float _holdTime;
        private bool _hold;
        private int _lastTouchCount;
        /// <summary>
        /// Rays through the latest touch position from the main camera and the UI camera; Update
        /// stores them each frame and OnGameFieldClick casts them after the touch ends.
        /// </summary>
        private Ray _lastRay;
        private Ray _lastUIRay;
        /// <summary>
        /// Vector3.zero means no position has been stored yet; Update stores the first position of
        /// a touch and the hold sampling moves it on every frame.
        /// </summary>
        private Vector3 _lastTouchPosition;

        /// <summary>
        /// How many points the hold sampling in Update takes along the path between two frames.
        /// </summary>
        private int _swipeSplit;
        /// <summary>
        /// World-space bounds of the picture, computed after import and passed to
        /// CamController.SetEdges.
        /// </summary>
        private float _leftEdge;
        private float _rightEdge;
        private float _topEdge;
        private float _bottomEdge;
        /// <summary>
        /// Tracks whether EnableLabels last showed the labels, so ResetImporter hides them only
        /// when needed.
        /// </summary>
        private bool _areLabelsShown;

        /// <summary>
        /// List of changed rows for save
        /// </summary>
        /// 
        private List<int> _changedRowIndexesList;
        /// <summary>
        /// The delay for saving timer
        /// </summary>
        /// 
        private float _saveTimer;
        /// <summary>
        /// _hintTimer counts elapsed hint seconds upward, starting from the value given to
        /// _setStateToHint, and the hint ends when it reaches HintLength.
        /// </summary>
        private float _hintTimer;
        private float _hintAppearenceTimer;
        /// <summary>
        /// Seconds between autosaves of the queued changed rows.
        /// </summary>
        private float _saveFrequency = 5f;
        /// <summary>
        /// is hint on or no;
        /// </summary>
        private bool _isHintState;        
        /// <summary>
        /// Index of the last highlighted color
        /// </summary>
        private int _lastHintColorIndex;
        /// <summary>
        /// last changed cell GameObject
        /// </summary>          
        private GameObject _lastTouchedObject;
        /// <summary>
        /// last checked cell GameObject
        /// </summary>        
        private GameObject _lastCheckObject;
        /// <summary>
        /// Index of the last colored cell
        /// </summary>        
        private int _lastColoredCell;

        /// <summary>
        /// Set by _setVolume: true when the received value is 0; it decides whether a wrong color
        /// also vibrates.
        /// </summary>
        private bool _isVolumeOn;

        /// <summary>
        /// The events are static, so subscribers hear them from any PictureImporter without holding
        /// a reference to it.
        /// </summary>
        public static event SequinAction OnHold; // вызывается при зажатии
        public static event ResetSettings OnReset;
        public static event ResetSettings OnHintReset;
        public static event ResetSettings OnHintSet;
        public static event LoadPicture OnLoadPart;
        public static event PaletteAction OnColorDone;
        public static event LoadProgress OnImageCreated;
        public static event LoadProgress OnImageLoaded;
        public static event SoundAction OnSoundPlay;
        public static event SoundAction OnWrongColor;
        public static event SequinAction OnSequinTap; // вызывается при тапе по пайетке
        
        /// <summary>
        /// Sets the touch thresholds (0.15 s for a tap, 0.2 s for a hold), clears the hint state
        /// and tells listeners through OnHintReset, then subscribes to camera, cell, palette, UI
        /// and drag events.
        /// </summary>
        void OnEnable()
        {
            _oneTouchTime = 0.15f;
            _lastTouchTime = 0f;
            _lastTouchCount = 0;
            // -2 marks that no hint highlight has been drawn; _highlightCoroutine skips cancelling
            // while it holds this value.
            _lastHintColorIndex = -2;
            _hold = false;
            _holdTime = 0.2f;
            _swipeSplit = 10;
            _lastTouchPosition = Vector3.zero;

            _isHintState = false;
            if (OnHintReset != null)
                OnHintReset();

            // The subscriptions are paired with OnDisable.
            CameraController.OnSizeEdgePassed += new CameraController.ShowText(this.EnableLabels);
            SpriteCell.OnColorFinished += new SpriteCell.FinishedColorAction(_disableFinishedPaletteColorByID);
            TortaVo.PaletteController.OnCurrentColorChange += new PaletteController.ChangeColor(this.HighlightColor);
            UIController.OnGameHintModeOn += new UIController.HintAction(_setStateToHint);
            UIController.OnVolumeChange += _setVolume;
            PaletteSprite.ChangeDragState += SetDrag;
            // Created here so taps can queue rows even before an import replaces the list.
            _changedRowIndexesList = new List<int>();

        }

        /// <summary>
        /// Removing a newly built delegate works because delegate equality compares the target and
        /// the method, so each line undoes the matching subscription in OnEnable.
        /// </summary>
        void OnDisable()
        {
            CameraController.OnSizeEdgePassed -= new CameraController.ShowText(this.EnableLabels);
            SpriteCell.OnColorFinished -= new SpriteCell.FinishedColorAction(_disableFinishedPaletteColorByID);
            TortaVo.PaletteController.OnCurrentColorChange -= new PaletteController.ChangeColor(this.HighlightColor);
            UIController.OnGameHintModeOn -= new UIController.HintAction(_setStateToHint);
            UIController.OnVolumeChange -= _setVolume;
            PaletteSprite.ChangeDragState -= SetDrag;
        }
        /// <summary>
        /// Import image IEnumerator
        /// </summary>
        /// <param name="image"></param>
        public IEnumerator ImportEnumerator(Texture2D image, int blockCountUI, int colorCount)
        {
            if (image.width <= FixedBlockWidth || image.height <= FixedBlockHeight) yield return null;

            // Block and color counts come from the UI and replace the inspector values for this
            // import.
            blocks = blockCountUI;
            ColorsCount = colorCount;


            // Sets BlockCountX, BlockCountY and the pixel block sizes; the arrays below are sized
            // from them.
            _calculateBlockSizes( image );
            // One pooled object per row; in sequin mode BlockCountY has already been doubled by
            // _calculateBlockSizes.
            _spriteObjects = new GameObject[BlockCountY];
            for ( int i = 0; i < BlockCountY; i++ )
            {
                _spriteObjects[i] = PoolManager.GetObject("EmptySprite", Vector3.zero, Quaternion.identity);
            }
            _cutter = new Cutter();

            //Spawn Sprites
            _currentGrid = Instantiate( GridPrefab, Spawner );
            // Cutter receives BlockCountX before the sequin decrement below; its strips become
            // _sprites, one per row.
            yield return StartCoroutine( _cutter.CutIEnumerator( _spriteObjects, Spawner, sequin, _currentGrid, FixedBlockWidth, FixedBlockHeight, BlockCountX, BlockCountY, SheetBackground ) );
            _sprites = _cutter.HorizontalSprites;

            // The part of the progress bar still empty; the steps below hand out shares of it.
            float remainingLoad = 1f - GameManager.instance.ProgressBarValue;
            yield return new WaitForSeconds( 0.01f );

            // From here on, parsing, labels and painting use one column fewer than the cutter got
            // in sequin mode.
            if ( sequin )
                BlockCountX -= 1;

            //Start parse Sprites
            _parser = new PictureParser();            
            // Parse fills Palette and PictureInfoMatrix, which the palette, labels, painting,
            // hints and saves all read.
            _parser.Parse( image, _blockHeight, _blockWidth, ColorsCount, SaveColors, sequin, BlockCountX, BlockCountY, 0.025f, CutCloseColors );            
            yield return new WaitForSeconds(0.01f);

            _palette = _parser.Palette;
            PaletteSpawner.gameObject.SetActive(true);
            SpawnPalette();
            // Palette creation accounts for a fifth of the remaining progress.
            if (OnLoadPart != null)
                OnLoadPart(remainingLoad / 5f);

            yield return new WaitForSeconds(0.01f);
            //Спавн текста
            yield return StartCoroutine(SpawnLabels(remainingLoad * 1.8f / 5f));

            yield return new WaitForSeconds(0.01f);

            #region Инициализация границ карты и минимального зума в контроллере камеры


            // Sequin pictures are bounded by half a strip width on each side and half the total
            // strip height above and below the origin; other pictures use 0.7 of the width and 0.8
            // of the total height, which gives wider bounds.
            if (sequin)
            { 
                _leftEdge = _sprites[0].transform.position.x - (_sprites[0].size.x/2f);
                _rightEdge = _sprites[0].transform.position.x + (_sprites[0].size.x/2f);
                _topEdge = _sprites.Length * _sprites[0].size.y / 2f;
                _bottomEdge = -_sprites.Length * _sprites[0].size.y / 2f;
            }
            else
            {
                _leftEdge = _sprites[0].transform.position.x - (_sprites[0].size.x*0.7f);
                _rightEdge = _sprites[0].transform.position.x + (_sprites[0].size.x*0.7f);
                _topEdge = _sprites.Length * _sprites[0].size.y *0.8f;
                _bottomEdge = -_sprites.Length * _sprites[0].size.y *0.8f;
            }
            // The closest zoom is the smaller of strip height and block width times blocksInView;
            // for example with blocksInView 5, strip height 0.2 and block width 0.3 it is min(1.0,
            // 1.5) = 1.0.
            CamController.SetMinOrthoSize(Mathf.Min(_cutter.GetSpriteHeightInCoordinates() * blocksInView,
                                                    _cutter.GetBlockWidthInCoordinates() * blocksInView));
            // The farthest zoom is the larger of all strips stacked (strip height times row count)
            // and one strip's width.
            CamController.SetMaxOrthoSize(Mathf.Max(_cutter.GetSpriteHeightInCoordinates()* _sprites.Length,
                                                    _cutter.GetSpriteWidthInCoordinates()));

            CamController.SetEdges(_leftEdge, _rightEdge, _topEdge, _bottomEdge, sequin);
            #endregion

            // Read again so the row painting shares out what is left after the palette and label
            // steps.
            remainingLoad = 1f - GameManager.instance.ProgressBarValue;
            // rowsPerStep is one tenth of the row count, so progress is reported and a frame yielded
            // at most ten times. With 45 rows, rowsPerStep = 4 and this happens at rows 4, 8, 12 and
            // so on to 40. With fewer than 10 rows rowsPerStep is 0 and the yield happens on every row.
            int rowsPerStep = _sprites.Length / 10;
            int counter=1;

            //Rendering sprites
            if (Paint)
            {
                // The painted counter starts at zero before PaintSprite runs over the rows.
                GameManager.instance.PaintedCounter = 0;
                for (int i = 0; i < _sprites.Length; i++)
                {
                    // Strips and matrix rows run in opposite order: strip i uses matrix row
                    // Length-1-i, so with 20 rows strip 0 gets row 19.
                    _sprites[i].GetComponent<SpriteCell>().PaintSprite(_parser, FixedBlockWidth, Mask, ref _parser.PictureInfoMatrix[_sprites.Length - 1 - i], Paint, BlockCountX);
                    // Reports a tenth of the remaining progress and yields a frame each time i
                    // passes the next multiple of rowsPerStep, for at most ten steps.
                    if (i >= rowsPerStep * counter && counter <= 10)
                    {
                        if (OnLoadPart != null)
                            OnLoadPart(remainingLoad / 10f);
                        ++counter;
                        yield return new WaitForSeconds(0.01f);
                    }
                }
            }
            else
            {
                for (int i = 0; i < _sprites.Length; i++)
                {
                    // Painting from the settings path uses PaintSpriteOnSettings with the same
                    // reversed row mapping.
                    _sprites[i].GetComponent<SpriteCell>().PaintSpriteOnSettings(FixedBlockWidth, Mask, _parser.PictureInfoMatrix[_sprites.Length - 1 - i], _parser, BlockCountX);
                    if (i >= rowsPerStep * counter && counter <= 10)
                    {
                        if (OnLoadPart != null)
                            OnLoadPart(remainingLoad / 10f);
                        ++counter;
                        yield return new WaitForSeconds(0.01f);
                    }
                } 
            }

            // The autosave starts with a zero timer and an empty queue of changed rows.
            _saveTimer = 0f;
            _changedRowIndexesList = new List<int>();

            if (ShowTextMeshes)
                EnableLabels(true);


            Debug.Log(GameManager.instance.CellsToDraw);
            Debug.Log(GameManager.instance.PaintedCounter);

            // A non-zero stored hint time means a hint was running when last saved, so it resumes
            // with that elapsed time.
            float hintTime = GameManager.instance.GetHintTime();

            if (hintTime != 0)
            {
                //hint
                _setStateToHint(hintTime);
                if (OnHintSet != null)
                    OnHintSet();
            }

            if (OnImageCreated != null)
                OnImageCreated();
            yield break;
        }

        /// <summary>
        /// Rebuilds a picture from saved JSON: matrix holds one string per matrix row, pal the
        /// palette, x the column count used by the parser and y the row count. In sequin mode the
        /// cutter gets x+1 columns, matching the one-column decrement ImportEnumerator applies
        /// after cutting.
        /// </summary>
        public IEnumerator ImportFromSave(string[] matrix, string pal, int x, int y, bool seq, bool isWin)
        {
            BlockCountX = x;
            BlockCountY = y;
            sequin = seq;

            _currentGrid = Instantiate(GridPrefab, Spawner);

            _spriteObjects = new GameObject[BlockCountY];
            for (int i = 0; i < BlockCountY; i++)
            {
                _spriteObjects[i] = PoolManager.GetObject("EmptySprite", Vector3.zero, Quaternion.identity);
            }

            _cutter = new Cutter();

            if (sequin)
                yield return StartCoroutine(_cutter.CutIEnumerator(_spriteObjects, Spawner, sequin, _currentGrid, FixedBlockWidth, FixedBlockHeight, BlockCountX+1, BlockCountY, SheetBackground));
            else
                yield return StartCoroutine(_cutter.CutIEnumerator(_spriteObjects, Spawner, sequin, _currentGrid, FixedBlockWidth, FixedBlockHeight, BlockCountX, BlockCountY, SheetBackground));
            float remainingLoad = 1f - GameManager.instance.ProgressBarValue;

            _sprites = _cutter.HorizontalSprites;
            _parser = new PictureParser();
            // The matrix gets y rows, each decoded from its own saved string, so matrix must hold
            // at least y entries.
            _parser.PictureInfoMatrix = new BlockInfo[y][];

            for(int i=0;i<y;i++)
            {
                _parser.PictureInfoMatrix[i] = JSONHelper.FromJson<BlockInfo>(matrix[i]);
            }
            // The decoded palette is given to the parser too, since painting reads it through
            // _parser.
            _palette = JSONHelper.FromJson<Color>(pal);
            _parser.Palette = _palette;

            if (OnLoadPart != null)
                OnLoadPart(remainingLoad / 5f);
            ColorsCount = _palette != null ? _palette.Length : 0;

            // A won picture keeps the palette hidden, but the buttons are still spawned.
            if (!isWin)
                PaletteSpawner.gameObject.SetActive(true);
            else
                PaletteSpawner.gameObject.SetActive(false);
            SpawnPalette();
            yield return new WaitForSeconds(0.01f);
            // Labels get a fifth of the remaining progress.
            yield return StartCoroutine(SpawnLabels(remainingLoad / 5f));


            yield return new WaitForSeconds(0.01f);

            #region Инициализация границ карты и минимального зума в контроллере камеры
            if (sequin)
            {
                _leftEdge = _sprites[0].transform.position.x - (_sprites[0].size.x / 2f);
                _rightEdge = _sprites[0].transform.position.x + (_sprites[0].size.x / 2f);
                _topEdge = _sprites.Length * _sprites[0].size.y / 2f;
                _bottomEdge = -_sprites.Length * _sprites[0].size.y / 2f;
            }
            else
            {
                // When loading a saved non-sequin picture the bounds use a full strip width and
                // the full total height, instead of the 0.7 and 0.8 factors used in
                // ImportEnumerator.
                _leftEdge = _sprites[0].transform.position.x - (_sprites[0].size.x);
                _rightEdge = _sprites[0].transform.position.x + (_sprites[0].size.x);
                _topEdge = _sprites.Length * _sprites[0].size.y;
                _bottomEdge = -_sprites.Length * _sprites[0].size.y;
            }
            CamController.SetMinOrthoSize(Mathf.Min(_cutter.GetSpriteHeightInCoordinates() * blocksInView,
                                                    _cutter.GetBlockWidthInCoordinates() * blocksInView));
            CamController.SetMaxOrthoSize(Mathf.Max(_cutter.GetSpriteHeightInCoordinates() * _sprites.Length,
                                                    _cutter.GetSpriteWidthInCoordinates()));

            CamController.SetEdges(_leftEdge, _rightEdge, _topEdge, _bottomEdge, sequin);
            #endregion           

            // The paint path here runs all rows in one frame with no progress steps.
            if (Paint)
            {
                GameManager.instance.PaintedCounter = 0;
                for (int i = 0; i < _sprites.Length; i++)
                {
                    _sprites[i].GetComponent<SpriteCell>().PaintSprite(_parser, FixedBlockWidth, Mask, ref _parser.PictureInfoMatrix[_sprites.Length - 1 - i], Paint, BlockCountX);
                }
            }
            else
            {
                remainingLoad = 1f - GameManager.instance.ProgressBarValue;
                int rowsPerStep = _sprites.Length / 10;
                int counter = 1;

                for (int i = 0; i < _sprites.Length; i++)
                {

                    // PaintLoadedSprite repaints a row from its saved cell info, in the same
                    // reversed row order, with the same ten-step progress as ImportEnumerator.
                    _sprites[i].GetComponent<SpriteCell>().PaintLoadedSprite(_parser, FixedBlockWidth, Mask, ref _parser.PictureInfoMatrix[_sprites.Length - 1 - i], Paint, BlockCountX);
                    if (i >= rowsPerStep * counter && counter <= 10)
                    {
                        if (OnLoadPart != null)
                            OnLoadPart(remainingLoad / 10f);
                        ++counter;
                        yield return new WaitForSeconds(0.01f);
                    }
                }

                // After the loaded rows are painted, colors whose GameManager count of cells left
                // is 0 are marked done in the palette.
                _disableFinishedColors();
            }
            _saveTimer = 0f;
            _changedRowIndexesList = new List<int>();

            if (ShowTextMeshes)
                EnableLabels(true);

            if (OnImageLoaded != null)
                OnImageLoaded();

            Debug.Log(GameManager.instance.CellsToDraw);
            Debug.Log(GameManager.instance.PaintedCounter);

            // A won picture never resumes a hint.
            if (!isWin)
            {
                float hintTime = GameManager.instance.GetHintTime();

                if (hintTime != 0)
                {
                    //hint
                    _setStateToHint(hintTime);
                    if (OnHintSet != null)
                        OnHintSet();
                }
            }

            yield break;
        }
        #region Color Operators
        /// <summary>
        /// Fits the requested block count to the image shape. For a 600x400 image and 600 blocks
        /// without sequin: aspect 1.5, BlockCountY = ceil(sqrt(600/1.5)) = 20, BlockCountX =
        /// ceil(1.5*20) = 30, and blocks are 20x20 pixels. With sequin the divisor doubles:
        /// BlockCountY = ceil(sqrt(200)) = 15, BlockCountX = ceil(22.5) = 23, blocks 26x26 pixels,
        /// and BlockCountY then becomes 30.
        /// </summary>
        private void _calculateBlockSizes( Texture2D image )
        {
            //Count blocks we need to fill blocks
            float aspectRatio = ( float ) image.width / image.height;            

            if (sequin)
            {
                BlockCountY = Mathf.CeilToInt(Mathf.Sqrt(blocks / (aspectRatio * 2)));
                BlockCountX = Mathf.CeilToInt(aspectRatio * BlockCountY);
            }
            else
            {
                BlockCountY = Mathf.CeilToInt(Mathf.Sqrt(blocks / (aspectRatio * 1)));
                BlockCountX = Mathf.CeilToInt(aspectRatio * BlockCountY);

            }

            // image.width / BlockCountX is integer division, so the pixel sizes are already
            // truncated before FloorToInt.
            _blockWidth = Mathf.FloorToInt( image.width / BlockCountX );
            _blockHeight = Mathf.FloorToInt( image.height / BlockCountY );

            if (sequin)
                BlockCountY *= 2;
        }

        /// <summary>
        /// Color the whole picture with white - used to fix the flashing effect when something moves
        /// </summary>
        public void ColorCanvasWhite()
        {
            for ( int i = 0; i < _sprites.Length; i++ )
            {
                _sprites[i].GetComponent<SpriteCell>().PaintSpriteWithColor( Color.white, FixedBlockWidth, Mask, _parser.PictureInfoMatrix[_sprites.Length - 1 - i], BlockCountX );
            }
        }

        /// <summary>
        /// Disable Done(Win) columns if needed
        /// </summary>
        private void _disableFinishedColors()
        {
            // Walks GameManager's per-color counts of cells left by index, which must match the
            // palette button order; a count of 0 shows the done mark and hides the number.
            for ( int i = 0; i < GameManager.instance.ColorsLeft.Length; i++ )
            {
                if ( _paletteSprites[i] != null && GameManager.instance.ColorsLeft[i] == 0 )
                {
                    _paletteSprites[i].GetComponent<PaletteSprite>().done.SetActive( true );
                    _paletteSprites[i].GetComponent<PaletteSprite>().label.SetActive( false );
                }
            }
        }

        /// <summary>
        /// Disable Done(Win) column in palette
        /// </summary>
        /// <param name="colorID">id of color to disable</param>
        private void _disableFinishedPaletteColorByID( int colorID )
        {
            if ( _paletteSprites[colorID].GetComponent<PaletteSprite>() != null )
            {
                _paletteSprites[colorID].GetComponent<PaletteSprite>().done.SetActive( true );
                _paletteSprites[colorID].GetComponent<PaletteSprite>().label.SetActive( false );
            }
        }
        #endregion       
        /// <summary>
        /// Spawn pitch palette
        /// </summary>
        private void SpawnPalette()
        {            
            // Spawns one button per palette color, sets its color and index and numbers it i+1,
            // the same 1-based numbers SpawnLabels writes on cells (colorID + 1).
            PaletteSpawner.enabled = true;
            _paletteSprites = new GameObject[_palette.Length];
            for ( int i = 0; i < _paletteSprites.Length; i++ )
            {
                _paletteSprites[i] = Instantiate( PaletteSpritePrefab, PaletteSpawner.transform );
                _paletteSprites[i].GetComponent<UI2DSprite>().color = _palette[i];
                _paletteSprites[i].GetComponent<UIDragScrollView>().scrollView = PaletteScrollView;
                _paletteSprites[i].GetComponent<PaletteSprite>().Color = _palette[i];
                _paletteSprites[i].GetComponent<PaletteSprite>().index = i;
                // The number label is searched among inactive children too, and its depth puts it
                // above the button sprite.
                _paletteSprites[i].GetComponentInChildren<UILabel>(true).text = ( i + 1 ).ToString();
                _paletteSprites[i].GetComponentInChildren<UILabel>(true).depth = 100;
            }
            // With an empty palette no current color is set.
            if (_paletteSprites.Length!=0)
            this.PaletteController.SetCurrentColor( _paletteSprites[0].GetComponent<PaletteSprite>() );
        }

        /// <summary>
        /// Creates one pooled text label per cell position, row by row, parented to LabelsSpawner.
        /// Label row i belongs to strip i and to matrix row BlockCountY-1-i; a cell shows colorID +
        /// 1, or nothing when its colorID is -1 or it is already painted. The labels end hidden
        /// until EnableLabels(true) is called.
        /// </summary>
        private IEnumerator SpawnLabels( float loadShare )
        {
            _labels = new GameObject[BlockCountY][];

            int rowsPerStep = BlockCountY / 10;
            float step = loadShare / 10f;
            int counter = 1;

            for ( int i = 0; i < BlockCountY; i++ )
            {
                Vector3[] positions = _sprites[i].GetComponent<SpriteCell>().GetCellsPositions( FixedBlockWidth, BlockCountX,sequin );
                // The row array is sized by BlockCountX while the loop fills as many entries as
                // the strip reports positions.
                _labels[i] = new GameObject[BlockCountX];
                for ( int j = 0; j < positions.Length; j++ )
                {
                    _labels[i][j] = PoolManager.GetObject( TextMeshPrefabName, Vector3.zero, Quaternion.identity );

                    TextMesh textMesh = _labels[i][j].GetComponent<TextMesh>();
                    _labels[i][j].transform.SetParent( LabelsSpawner );
                    textMesh.color = Color.black;
                    _labels[i][j].transform.position = positions[j];

                    if ( ( (_parser.PictureInfoMatrix[BlockCountY - i - 1][j]).colorID != -1 )
                        && ( !_parser.PictureInfoMatrix[BlockCountY - i - 1][j].isPainted ) )
                    {
                        textMesh.text = ( _parser.PictureInfoMatrix[BlockCountY - i - 1][j].colorID + 1 ).ToString();
                    }
                    else
                        textMesh.text = string.Empty;
                }

                // Same ten-step progress scheme as the row painting, each step adding a tenth of
                // loadShare.
                if (i >= rowsPerStep*counter && counter <= 10)
                {
                    if (OnLoadPart != null)
                        OnLoadPart(step);
                    ++counter;
                    yield return new WaitForSeconds(0.01f);
                }
            }
            EnableLabels( false );
        }

        /// <summary>
        /// Shows or hides all labels at once by moving their parent on the z axis, to -0.15 to show
        /// and -15 to hide, instead of toggling each object. A tapped cell's label is hidden the
        /// same way by moving it alone to local z -15.
        /// </summary>
        public void EnableLabels( bool show )
        {
            Vector3 labelPos = LabelsSpawner.transform.position;
            if ( show )
            {
                LabelsSpawner.transform.position = new Vector3( labelPos.x, labelPos.y, -0.15f );
                _areLabelsShown = true;
            }
            else
            {
                LabelsSpawner.transform.position = new Vector3( labelPos.x, labelPos.y, -15f );
                _areLabelsShown = false;
            }
        }

        #region Material Operators
        /// <summary>
        /// Get info matrix as JSON string
        /// </summary>
        /// <returns></returns>
        public string GetInfoMatrixInJSON()
        {
            string json = "{\"Items\" : [";
            for( int i = 0; i < _parser.PictureInfoMatrix.Length; i++ )
            {
                for( int j = 0; j < _parser.PictureInfoMatrix[i].Length; j++ )
                {
                    if( i == _parser.PictureInfoMatrix.Length -1 && j == _parser.PictureInfoMatrix[i].Length -1)
                        json += JsonUtility.ToJson( _parser.PictureInfoMatrix[i][j] );
                    else
                        json += JsonUtility.ToJson( _parser.PictureInfoMatrix[i][j] ) + ",";
                }
            }
            json += "]}";
            return json;
        }
        /// <summary>
        /// One JSON string per matrix row, the form ImportFromSave decodes row by row.
        /// </summary>
        public string[] ConvertMatrixToJSON()
        {
            string[] result = new string[_parser.PictureInfoMatrix.Length];
            for(int i=0; i< result.Length; i++)
            {
                result[i] = JSONHelper.ToJson(_parser.PictureInfoMatrix[i]);
            }
            return result;
        }
        /// <summary>
        /// Get palette as JSON string
        /// </summary>
        /// <returns></returns>
        public string GetPaletteInJSON()
        {
            return JSONHelper.ToJson( _palette );
        }
        #endregion

        /// <summary>
        /// Destroy current image and refresh posible data
        /// </summary>
        public void ResetImporter()
        {
            SaveChangedRows();
            if (_areLabelsShown)
                EnableLabels(false);
            // The spawner goes back to the shown depth so the next picture's labels start from a
            // known position.
            LabelsSpawner.position = new Vector3(0f, 0f, -0.15f);
            _lastTouchTime = 0f;
            _lastTouchCount = 0;
            _hold = false;
            _lastTouchPosition = Vector3.zero;
            // A null queue stops Update's autosave and hint timer until the next import creates a
            // new list.
            _changedRowIndexesList = null;

            //sheet background reset
            SheetBackground.gameObject.SetActive( false );
            // Listeners hear OnReset after the background is hidden and before the objects are
            // released.
            if ( OnReset != null )
                OnReset();

            //sprites reset
            if ( _sprites != null )
            {
                for ( int i = 0; i < _sprites.Length; i++ )
                {
                    _sprites[i] = null;

                }
                _sprites = null;
            }

            //labels reset
            if ( _labels != null )
            {
                for ( int i = 0; i < _labels.Length; i++ )
                {
                    if ( _labels[i] != null )
                    {
                        for ( int j = 0; j < _labels[i].Length; j++ )
                        {
                            // Labels go back to the pool with their local position reset, undoing
                            // the z offset of hidden labels.
                            _labels[i][j].GetComponent<PoolableObject>().ReturnToPool();
                            _labels[i][j].transform.localPosition = new Vector3(0f,0f,0f);
                        }
                    }
                    _labels[i] = null;
                }
            }

            //palette reset
            if ( _paletteSprites != null )
            {
                for ( int i = 0; i < _paletteSprites.Length; i++ )
                {
                    // Palette buttons are instantiated, not pooled, so they are destroyed.
                    Destroy( _paletteSprites[i] );
                }
            }

            if ( _spriteObjects != null )
            {
                for ( int i = 0; i < _spriteObjects.Length; i++ )
                {
                    // Sprite textures are created per picture and are destroyed explicitly before
                    // the objects go back to the pool, since pooling alone does not free them. A strip
                    // that a load still under way has not cut yet has no sprite.
                    if ( _spriteObjects[i].GetComponent<SpriteRenderer>().sprite != null && _spriteObjects[i].GetComponent<SpriteRenderer>().sprite.texture != null )
                        Destroy( _spriteObjects[i].GetComponent<SpriteRenderer>().sprite.texture );
                    _spriteObjects[i].GetComponent<SpriteRenderer>().sprite = null;
                    _spriteObjects[i].GetComponent<PoolableObject>().ReturnToPool();
                }
            }
            _spriteObjects = null;

            //cutter reset
            if ( _cutter != null )
                Destroy( _cutter.emptyTexture );
            // The cutter's empty texture is destroyed before the reference is dropped.
            _cutter = null;

            _palette = null;

            // The parser clears its own parameters before the reference is dropped.
            if ( _parser != null )
                _parser.ResetParametres();
            _parser = null;

            if ( _currentGrid != null )
            {
                Destroy( _currentGrid );
            }
        }

        /// <summary>
        /// Writes the JSON of each queued row, keyed by its matrix row index, to GameManager in one
        /// call. It does nothing without a parser, without a queue or with an empty queue, and it
        /// leaves the queue as it is; callers clear it. Rows are queued only when not already
        /// present, so the dictionary never gets a duplicate key.
        /// </summary>
        public void SaveChangedRows()
        {
            if ( _parser != null && _changedRowIndexesList != null )
            {
                if ( _changedRowIndexesList.Count != 0 )
                {
                    Dictionary<int, string> forSave = new Dictionary<int, string>();
                    foreach ( int row in _changedRowIndexesList )
                    {
                        forSave.Add( row, JSONHelper.ToJson( _parser.PictureInfoMatrix[row] ) );
                    }
                    GameManager.instance.SaveMatrixRows( forSave );
                }
            }
        }

        /// <summary>
        /// Resamples source into a new mipmapped texture of the target size by bilinear sampling.
        /// Pixel px maps to u = (px mod width)/width and v = row/height; for a 4-wide target px 5
        /// gives u = 0.25 and v = 0.25, since 5/4 is integer division and gives row 1.
        /// </summary>
        private Texture2D _scaleTexture( Texture2D source, int targetWidth, int targetHeight )
        {
            Texture2D result = new Texture2D( targetWidth, targetHeight, source.format, true );
            Color[] rpixels = result.GetPixels( 0 );
            float incX = (1.0f / targetWidth);
            float incY = (1.0f / targetHeight);
            for ( int px = 0; px < rpixels.Length; px++ )
            {
                rpixels[px] = source.GetPixelBilinear( incX * ( (float)px % targetWidth ), incY * Mathf.Floor( px / targetWidth ) );
            }
            result.SetPixels( rpixels, 0 );
            result.Apply();
            return result;
        }

        private void _setVolume(int vol)
        {
            _isVolumeOn = vol == 0?true:false;
        }
        #region Hint

        /// <summary>
        /// While true, Update ignores all input; set through PaletteSprite.ChangeDragState and the
        /// public setters.
        /// </summary>
        private bool _isDrag;

        /// <summary>
        /// external drag setter
        /// </summary>
        /// <param name="state"></param>
        /// 
        public void SetDrag(bool state)
        {
            _isDrag = state;
        }
        /// <summary>
        /// Start drag
        /// </summary>
        /// 
        public void StartDrag()
        {
            _isDrag = true;
        }
        /// <summary>
        /// Stop drag
        /// </summary>
        /// 
        public void StopDrag()
        {
            _isDrag = false;
        }
        /// <summary>
        /// Hint - set state to highlight mode
        /// </summary>
        private void _setStateToHint(float time)
        {
            _isHintState = true;
            Debug.Log("HINT SET, TIME: "+time);
            _hintTimer = time;
            HintTimeLabel.gameObject.SetActive( true );
            HighlightColor();
        }

        /// <summary>
        /// Reset Hint mode
        /// </summary>
        public void ResetHint()
        {
            _isHintState = false;
            GameManager.instance.SetHintTime(_hintTimer);
            if (OnHintReset != null)
                OnHintReset();
            _hintTimer = 0;
            CancelHighlight();
            HintTimeLabel.gameObject.SetActive( false );
        }

        /// <summary>
        /// Highlightt cells with color corresponding to the current palette color
        /// </summary>
        public void HighlightColor()
        {
            if ( _isHintState )
                StartCoroutine( _highlightCoroutine() );
        }

        /// <summary>
        /// Removes the previous color's highlight first unless none was drawn (-2); with no current
        /// color (negative index) nothing is drawn. Each unpainted cell of the current color gets
        /// HintColor on its block and the palette color on its label, and each strip texture is
        /// uploaded once after its row.
        /// </summary>
        private IEnumerator _highlightCoroutine()
        {
            if ( _lastHintColorIndex != -2 )
                yield return StartCoroutine(_cancelHighlightCorountine());
            int colorID = PaletteController.GetCurrentColorIndex();
            if ( colorID < 0 ) yield break;

            for ( int i = 0; i < BlockCountY; i++ )
            {
                SpriteCell cell = _sprites[i].GetComponent<SpriteCell>();
                Vector3[] positions = cell.GetCellsPositions( FixedBlockWidth, BlockCountX,sequin );
                for ( int j = 0; j < positions.Length; j++ )
                {
                    //Если цвет совпадает с текущим - подсветка
                    if (_parser.PictureInfoMatrix[BlockCountY - i - 1][j].colorID == colorID
                        && ( !_parser.PictureInfoMatrix[BlockCountY - i - 1][j].isPainted ) ) //Если не закрашено
                    {
                        _labels[i][j].GetComponent<TextMesh>().color = _palette[colorID];
                        cell.SetColorToBlock( j, FixedBlockWidth, HintColor, Mask, false );
                    }
                }
                _sprites[i].sprite.texture.Apply();
            }
            _lastHintColorIndex = colorID;
        }

        /// <summary>
        /// Set all uncolored cells to default colors
        /// </summary>
        public void CancelHighlight()
        {
            StartCoroutine( _cancelHighlightCorountine() );
        }

        /// <summary>
        /// Undoes the highlight for _lastHintColorIndex on unpainted cells only: labels back to
        /// black and blocks back to white, one texture upload per strip. It leaves
        /// _lastHintColorIndex unchanged.
        /// </summary>
        private IEnumerator _cancelHighlightCorountine()
        {
            int colorID = _lastHintColorIndex;
            if ( colorID < 0 ) yield break;

            for ( int i = 0; i < BlockCountY; i++ )
            {
                SpriteCell cell = _sprites[i].GetComponent<SpriteCell>();
                Vector3[] positions = cell.GetCellsPositions( FixedBlockWidth, BlockCountX,sequin );
                for ( int j = 0; j < positions.Length; j++ )
                {
                    if ( _parser.PictureInfoMatrix[BlockCountY - i - 1][j].colorID == colorID
                        && ( !_parser.PictureInfoMatrix[BlockCountY - i - 1][j].isPainted ) ) //Если не закрашено
                    {
                        _labels[i][j].GetComponent<TextMesh>().color = Color.black;
                        cell.SetColorToBlock( j, FixedBlockWidth, Color.white, Mask, false );
                    }
                }

                _sprites[i].sprite.texture.Apply();
            }
        }

        /// <summary>
        /// Saves the changed rows at once and resets the autosave timer
        /// </summary>
        private void _flushChangedRows()
        {
            SaveChangedRows();
            _changedRowIndexesList.Clear();
            _saveTimer = 0f;
        }
        #endregion

        /// <summary>
        /// Проверка луча и тап по объекту
        /// </summary>
        /// <param name="position">position or the mouse or touch</param>
        private void RaycastCheck(Vector3 position )
        {
            Ray ray;
            RaycastHit hit;
            int layerMask = LayerMask.GetMask( "Sequin" );

            ray = Camera.main.ScreenPointToRay( position );

            if ( Physics.Raycast( ray, out hit, 1000f, layerMask ) && hit.collider.tag == "Sequin" )
            {
                int spriteIndex = hit.collider.gameObject.GetComponent<SpriteCell>().SpriteIndex;
                // Without a current color a hit does nothing.
                if ( this.PaletteController.GetCurrentColor() != null )
                {
                    // A strip recorded after a wrong color in this frame is skipped by the
                    // remaining samples.
                    if ( hit.collider.gameObject != _lastTouchedObject )
                    {
                        int labelIndex = hit.collider.gameObject.GetComponent<SpriteCell>().Tap( hit.point, FixedBlockWidth, Mask, this.PaletteController.GetCurrentColor().Color, PaletteController.GetCurrentColorIndex(),ref _parser.PictureInfoMatrix[spriteIndex] );
                        if ( labelIndex >= 0 )
                        {
                            // Matrix row spriteIndex maps to label row Length-spriteIndex-1, so
                            // with 20 rows spriteIndex 0 hides a label in row 19.
                            _labels[_sprites.Length - spriteIndex - 1][labelIndex].transform.localPosition = new Vector3( 0, 0, -15 );
                            if ( !_changedRowIndexesList.Contains( spriteIndex ) )
                                _changedRowIndexesList.Add( spriteIndex );
                        }
                        else if ( labelIndex == -1 )
                        {
                            // Wrong-color sound and vibration fire once per strip per hold; Update
                            // clears _lastCheckObject when the hold ends.
                            if ( hit.collider.gameObject != _lastCheckObject )
                            {
                                if ( OnWrongColor != null )
                                    OnWrongColor( "WrongColor" );
                                if (_isVolumeOn)
                                    Vibration.Vibrate(50);
                                _lastCheckObject = hit.collider.gameObject;
                            }

                            //last touched cells--------------------
                            _lastTouchedObject = hit.collider.gameObject;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a single tap and the first touch of a hold using the rays stored by Update. Any
        /// hit on an object tagged 2D_UI cancels the tap, and unlike RaycastCheck every wrong color
        /// gives sound and vibration.
        /// </summary>
        private void OnGameFieldClick()
        {
            RaycastHit hit;
            RaycastHit uiHit;
            int layerMask = LayerMask.GetMask("Sequin");

            if (Physics.Raycast(_lastUIRay, out uiHit, 1000f) && uiHit.collider.tag == "2D_UI")
                return;
            if (Physics.Raycast(_lastRay, out hit, 1000f, layerMask) && hit.collider.tag == "Sequin")
            {

                int spriteIndex = hit.collider.gameObject.GetComponent<SpriteCell>().SpriteIndex;
                if (this.PaletteController.GetCurrentColor() != null)
                {
                    {
                        int labelIndex = hit.collider.gameObject.GetComponent<SpriteCell>().Tap(hit.point, FixedBlockWidth, Mask, this.PaletteController.GetCurrentColor().Color, PaletteController.GetCurrentColorIndex(), ref _parser.PictureInfoMatrix[spriteIndex]);
                        if (labelIndex >= 0)
                        {
                            _labels[_sprites.Length - spriteIndex - 1][labelIndex].transform.localPosition = new Vector3(0, 0, -15);
                            if (!_changedRowIndexesList.Contains(spriteIndex))
                                _changedRowIndexesList.Add(spriteIndex);
                        }
                        else if (labelIndex == -1)
                        {
                            if (OnWrongColor != null)
                                OnWrongColor("WrongColor");
                            if (_isVolumeOn)
                                Vibration.Vibrate(50);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Per frame, unless a palette drag is under way: ends a hold, fires a tap, starts a hold,
        /// samples the hold path, tracks touch time and rays, then runs the autosave and hint
        /// timers.
        /// </summary>
        void Update()
        {
            if ( !_isDrag )
            {
                //Вызывается один раз тут
                if ( Input.touchCount == 0 && _hold )// Hold
                {
                    // Runs once when all touches lift during a hold, letting listeners know the
                    // hold ended.
                    _hold = false;
                    if ( OnHold != null )
                        OnHold( _hold );
                    // A new hold can report a wrong color again.
                    _lastCheckObject = null;
                }
                // A tap is a touch that ended after being down no longer than _oneTouchTime (0.15
                // s).
                if ( Input.touchCount == 0 && _lastTouchCount == 1 && _lastTouchTime <= _oneTouchTime )
                {
                    OnGameFieldClick();
                    _lastTouchTime = 0f;
                    _lastTouchCount = 0;
                    _lastTouchPosition = Vector3.zero;
                }
                // A hold starts when one touch has lasted at least _holdTime (0.2 s) without
                // moving from its stored position.
                if ( Input.touchCount == 1 && _lastTouchTime >= _holdTime )
                {
                    if ( Vector3.Distance( Input.GetTouch( 0 ).position, _lastTouchPosition ) <= Mathf.Epsilon && !_hold )
                    {
                        _hold = true;
                        if ( OnHold != null )
                            OnHold( _hold );
                        // The cell under the touch is colored right away, before the path sampling
                        // takes over.
                        OnGameFieldClick();
                    }
                }

                // While holding, the path between the previous and current touch positions is
                // sampled at _swipeSplit (10) points. This lets a fast drag fill every cell it
                // crosses instead of only the cells under each frame's touch. For example, with
                // sampleStep = 0.1 the samples run from 0.0 to 0.9 of the way toward the old position.
                if ( _hold )
                {
                    float sampleStep = 1f / ( _swipeSplit );
                    for ( int i = 0; i < _swipeSplit; i++ )
                    {
                        RaycastCheck( Vector3.Lerp( Input.GetTouch( 0 ).position, _lastTouchPosition, sampleStep * i ) );
                    }
                    // Cleared so the next frame's samples may color the same strip again.
                    _lastTouchedObject = null;
                    _lastTouchPosition = Input.GetTouch( 0 ).position;
                }

                if ( Input.touchCount == 0 && _hold )
                {
                    _hold = false;
                    if ( OnHold != null )
                        OnHold( _hold );
                    _lastTouchPosition = Vector3.zero;
                    _lastTouchTime = 0f;
                    _lastCheckObject = null;
                }

                // The branch is entered on a mouse button as well; with no touch (desktop, editor)
                // the mouse position stands for touch 0.
                if ( Input.GetMouseButton( 0 ) || Input.touchCount == 1 )
                {
                    // The touch position is read before _lastTouchTime grows, and the stored rays
                    // follow it every frame.
                    Vector3 touchPosition = Input.touchCount > 0 ? (Vector3)Input.GetTouch( 0 ).position : Input.mousePosition;
                    _lastTouchTime += Time.deltaTime;
                    _lastTouchCount = 1;
                    _lastRay = Camera.main.ScreenPointToRay( touchPosition );
                    _lastUIRay = UICamera.currentCamera.ScreenPointToRay( touchPosition );
                    // Only the first frame of a touch stores its position, so later movement is
                    // measured from there.
                    if ( _lastTouchPosition == Vector3.zero )
                        _lastTouchPosition = touchPosition;
                }
                else
                {
                    // With nothing pressed the touch state goes back to its idle values.
                    _lastTouchTime = 0f;
                    _lastTouchCount = 0;
                    _lastTouchPosition = Vector3.zero;
                }

                // The autosave and hint timer run only between an import and ResetImporter, while
                // the queue exists.
                if ( _changedRowIndexesList != null )
                {
                    _saveTimer += Time.deltaTime;
                    if ( _saveTimer >= _saveFrequency ) //Every 5 seconds save rows
                    {
                        SaveChangedRows();
                        _changedRowIndexesList.Clear();
                        _saveTimer = 0f;
                    }

                    //Hint timer

                    if ( _isHintState )
                    {
                        _hintTimer += Time.deltaTime;
                        // Elapsed time is written to GameManager each frame so a restart can
                        // resume the hint.
                        GameManager.instance.SetHintTime(_hintTimer);
                        // The countdown shown is the time left until the hint ends at HintLength.
                        HintTimeLabel.text = Mathf.FloorToInt(HintLength - _hintTimer).ToString();
                        // When the hint ends, listeners are told, the highlight is removed and the
                        // stored time goes back to zero.
                        if ( _hintTimer >= HintLength )
                        {
                            _isHintState = false;
                            if ( OnHintReset != null )
                                OnHintReset();
                            CancelHighlight();
                            
                            // Reset to -2 so the next highlight does not try to cancel this color
                            // again.
                            _lastHintColorIndex = -2;
                            _hintTimer =0;
                            HintTimeLabel.gameObject.SetActive( false );
                            GameManager.instance.SetHintTime(_hintTimer);

                        }
                    }
                }
            }
        }
    }
}
