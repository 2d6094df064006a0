/*
 * Runs the gallery of save slots. On Start it reads saved slot indexes and progress from
 * GameManager and sets each cell's state, progress label and preview. After that it keeps the
 * cells in step as the player picks a cell, a preview is saved, or a slot is updated or deleted.
 * Previews are PNG files under persistentDataPath/PreviewImages named by slot index, and textures
 * loaded from them are destroyed when replaced. An empty-slot count is kept in the size parameters
 * and pushed to GameManager whenever a slot is filled or freed.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

namespace TortaVo
{
    public class SequinGalleryController : MonoBehaviour
    {
        /// <summary>
        /// Empty-slot count used while no slot has been saved.
        /// </summary>
        public int StartEmptyCellsCount;
        public UIGrid GalleryGrid;
        public UIScrollView GalleryScrollView;
        public GameObject GalleryCellPrefab;
        public Sprite FinishedSprite;
        public Sprite NotFinishedSprite;
        public Sprite EmptyCellSprite;
        public Sprite LockedCellSprite;
        public SequinGalleryCell CurrentCell;

        /// <summary>
        /// A cell's position in this list is its slot index for saved progress arrays and preview
        /// file names.
        /// </summary>
        public List<GameObject> GalleryItems;
        public int GalleryLimit;
        public int LockItemsIndexesStart;

        private GalleryParameters _parameters;
        private GallerySizeParameters _sizeParameters;
        /// <summary>
        /// Mirrors _sizeParameters.emptyCount; both are written together whenever the count
        /// changes.
        /// </summary>
        private int _emptyCount;
        private int _lockedCellsCount;
        

        private void Start()
        {
            // The size parameters must be loaded first, because the empty count on the next line
            // may come from them.
            _sizeParameters = GameManager.instance.GetGallerySizeParametersFromLoad();
            // No count is saved before the first save, and with no saves every slot is empty.
            _emptyCount = GameManager.instance.GetIndexList().Count == 0 ? StartEmptyCellsCount : _sizeParameters.emptyCount;
            _parameters = GameManager.instance.GetGalleryParameters();

            _loadGallery();
            
        }

        /// <summary>
        /// The events are static, so the handlers are removed in OnDisable to stop a disabled
        /// controller from still receiving clicks and previews.
        /// </summary>
        private void OnEnable()
        {
            SequinGalleryCell.OnGalleryCellClicked += _setCurrentCell;
            UIController.OnSetSettingsPreview += _setPreviewToCurrentCell;
        }

        private void OnDisable()
        {
            SequinGalleryCell.OnGalleryCellClicked -= _setCurrentCell;
            UIController.OnSetSettingsPreview -= _setPreviewToCurrentCell;
        }

        private void _loadGallery()
        {
            // A null index list is treated as having no saves, so every cell becomes Empty.
            List<int> indexList = GameManager.instance.GetIndexList() ?? new List<int>();

            for (int i = 0; i < GalleryItems.Count; i++)
            {
                SequinGalleryCell cell = GalleryItems[i].GetComponent<SequinGalleryCell>();

                if (indexList.Contains(i))
                {
                    cell.DeleteButton.SetActive(true);
                    // A slot counts as unfinished while its painted count differs from its cells
                    // to draw.
                    if (_parameters.cellsToDraw[i] != _parameters.paintedCounter[i])
                    {
                        cell.ImagePreview.color = Color.grey;
                        // Floored percentage, e.g. 37 painted of 200 gives 3700 / 200 = 18.5,
                        // shown as "18%".
                        cell.ProgressLabel.text = Mathf.FloorToInt((_parameters.paintedCounter[i] * 100f) / _parameters.cellsToDraw[i]).ToString() + "%";
                        cell.state = GalleryStates.WithSaveNotFinished;
                        cell.ProgressLabel.gameObject.SetActive(true);
                        // Loaded for unfinished slots only; a slot with no file gets null.
                        cell.ImagePreview.sprite2D = _loadPreview(i);
                    }
                    else
                    {
                        cell.ProgressLabel.text = string.Empty;
                        cell.state = GalleryStates.WithSaveFinished;
                        cell.ShowRealImage();
                    }
                }
                else
                {
                    // Only the state is set here; the cell keeps the sprite and label it was built
                    // with.
                    cell.state = GalleryStates.Empty;
                }
                
            }
        }

        /// <summary>
        /// Builds a sprite from the slot's PNG. LoadImage resizes the 1x1 texture to the image
        /// size, and the sprite covers the whole texture with a centred pivot. The caller owns the
        /// new texture, and the method returns null when the file is missing.
        /// </summary>
        private Sprite _loadPreview(int index)
        {
            if (Directory.Exists(Application.persistentDataPath + "/PreviewImages") && File.Exists(Application.persistentDataPath + "/PreviewImages/" + index.ToString() + ".png"))
            {
                byte[] bytes = File.ReadAllBytes(Application.persistentDataPath + "/PreviewImages/" + index.ToString() + ".png");
                Texture2D texture = new Texture2D(1, 1);
                texture.LoadImage(bytes);
                return Sprite.Create(texture, new Rect(new Vector2(0.0f, 0.0f), new Vector2(texture.width, texture.height)),
                    new Vector2(0.5f, 0.5f));
            }
            else
            {
                return null;
            }
        }

        private void _deletePreviewFile(int index)
        {
            if (Directory.Exists(Application.persistentDataPath + "/PreviewImages") && File.Exists(Application.persistentDataPath + "/PreviewImages/" + index.ToString() + ".png"))
            {
                File.Delete(Application.persistentDataPath + "/PreviewImages/" + index.ToString() + ".png");
            }
        }

        private void _unlockGalleryCell(LockItem item)
        {
        }

        /// <summary>
        /// Applies a new state to the clicked cell. It does nothing until OnGalleryCellClicked has
        /// set CurrentCell.
        /// </summary>
        public void UpdateCurrentGalleryCell(GalleryStates state)
        {
            if (CurrentCell != null)
            {
                if (state == GalleryStates.WithSaveNotFinished)
                {
                    // Filling an empty slot uses up one empty slot, and the new count is saved
                    // through GameManager.
                    if (CurrentCell.state == GalleryStates.Empty)
                    {
                        _emptyCount--;
                        _sizeParameters.emptyCount = _emptyCount;
                        GameManager.instance.SetGalleryParameters();
                    }
                    else
                    {
                        if (CurrentCell.ImagePreview.sprite2D != null && CurrentCell.ImagePreview.sprite2D != NotFinishedSprite)
                        {
                            // Frees the old preview texture before it is replaced, since each load
                            // creates a new one; the shared fallback sprite is kept.
                            Destroy(CurrentCell.ImagePreview.sprite2D.texture);
                        }
                    }

                    // Rereads the preview from disk, so a PNG written by _setPreviewToCurrentCell
                    // is shown; if there is no file, the fallback sprite is used.
                    Sprite sprite = _loadPreview(CurrentCell.index);

                    if (sprite != null)
                    {
                        CurrentCell.ImagePreview.sprite2D = sprite;
                    }
                    else
                    {
                        if (state == GalleryStates.WithSaveNotFinished)
                        {
                            CurrentCell.ImagePreview.sprite2D = NotFinishedSprite;
                        }
                        else
                        {
                            CurrentCell.ImagePreview.sprite2D = FinishedSprite;
                        }
                    }
                    

                    if (state == GalleryStates.WithSaveNotFinished)
                    {
                        CurrentCell.ImagePreview.color = Color.grey;
                    }
                    else
                    {
                        CurrentCell.ImagePreview.color = Color.white;
                    }
                    CurrentCell.state = state;
                    CurrentCell.DeleteButton.SetActive(true);
                    CurrentCell.ProgressLabel.gameObject.SetActive(true);
                    // Progress comes from GameManager's live counters, e.g. 50 painted of 80 gives
                    // 5000 / 80 = 62.5, shown as "62%"; equal counters leave the label blank.
                    if (GameManager.instance.CellsToDraw != GameManager.instance.PaintedCounter)
                    {
                        CurrentCell.ProgressLabel.text = Mathf.FloorToInt((GameManager.instance.PaintedCounter * 100f) / GameManager.instance.CellsToDraw).ToString() + "%";
                    }
                    else
                    {
                        CurrentCell.ProgressLabel.text = string.Empty;
                    }

                }

                if (state == GalleryStates.WithSaveFinished)
                {
                    CurrentCell.state = state;
                    if (CurrentCell.ImagePreview != null)
                    {
                        CurrentCell.ImagePreview.color = Color.white;
                    }
                    CurrentCell.ProgressLabel.text = string.Empty;
                    CurrentCell.ShowRealImage();
                }

                // Empty and Locked cells get the scene's shared sprites and a hidden label; the
                // empty count is changed only by the fill path above and by DeleteCell.
                if (state == GalleryStates.Empty)
                {
                    CurrentCell.ImagePreview.color = Color.white;
                    CurrentCell.state = GalleryStates.Empty;
                    CurrentCell.ImagePreview.sprite2D = EmptyCellSprite;
                    CurrentCell.ProgressLabel.gameObject.SetActive(false);
                }

                if (state == GalleryStates.Locked)
                {
                    CurrentCell.ImagePreview.color = Color.white;
                    CurrentCell.state = GalleryStates.Locked;
                    CurrentCell.ImagePreview.sprite2D = LockedCellSprite;
                    CurrentCell.ProgressLabel.gameObject.SetActive(false);
                }

            }
        }

        /// <summary>
        /// Handles OnSetSettingsPreview by writing the texture as the current slot's PNG, which
        /// overwrites any earlier preview. The texture is destroyed even when no cell is selected,
        /// so this handler owns it once called. The cell's displayed sprite is not changed here.
        /// </summary>
        private void _setPreviewToCurrentCell(Texture2D tex)
        {
            if (CurrentCell != null)
            {
                if (!Directory.Exists(Application.persistentDataPath + "/PreviewImages"))
                {
                    Directory.CreateDirectory(Application.persistentDataPath + "/PreviewImages");
                }
                byte[] TexturePNG = tex.EncodeToPNG();
                File.WriteAllBytes(Application.persistentDataPath + "/PreviewImages/" + CurrentCell.index.ToString() + ".png", TexturePNG);
            }
            Destroy(tex);
        }

        /// <summary>
        /// The clicked cell becomes the target of later state updates and preview saves.
        /// </summary>
        private void _setCurrentCell(SequinGalleryCell cell)
        {
            CurrentCell = cell;
        }

        private void _setCurrentCellNull()
        {
            CurrentCell = null;
        }

        /// <summary>
        /// Returns the size parameters loaded at Start, with emptyCount as updated since.
        /// </summary>
        public GallerySizeParameters GetParameters()
        {
            return _sizeParameters;
        }

        /// <summary>
        /// Resets the slot at index to Empty, deletes its preview file and returns one slot to the
        /// empty count, saved through GameManager. The index must lie within GalleryItems.
        /// </summary>
        public void DeleteCell(int index)
        {
            SequinGalleryCell cell = GalleryItems[index].GetComponent<SequinGalleryCell>();
            cell.state = GalleryStates.Empty;
            cell.DeleteButton.SetActive(false);
            // Only a loaded preview owns its texture; a slot loaded as finished still shows the
            // scene's empty sprite, and the shared sprites are kept.
            if (cell.ImagePreview.sprite2D != null && cell.ImagePreview.sprite2D != EmptyCellSprite && cell.ImagePreview.sprite2D != NotFinishedSprite)
            {
                Destroy(cell.ImagePreview.sprite2D.texture);
            }
            cell.ImagePreview.sprite2D = EmptyCellSprite;
            cell.ImagePreview.gameObject.SetActive(true);
            // Hides the real-image object and shows the preview image, so the empty sprite is what
            // the player sees.
            cell.realImageSprite.SetActive(false);
            cell.ProgressLabel.gameObject.SetActive(false);
            _deletePreviewFile(index);
            _emptyCount++;
            _sizeParameters.emptyCount = _emptyCount;
            GameManager.instance.SetGalleryParameters();
        }

    }
}
