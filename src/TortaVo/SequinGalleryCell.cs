/*
 * Holds data and UI references for one gallery cell. It rebroadcasts cell and delete-button clicks
 * as static events that carry the clicked cell, so one listener serves every cell. Two small
 * structs bundle per-index counter dictionaries and counts of empty and locked cells.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TortaVo
{   
    /// <summary>
    /// Holds two dictionary references, so copies of this struct share the same dictionaries.
    /// </summary>
    public struct GalleryParameters
    {
        public Dictionary<int, int> paintedCounter;
        public Dictionary<int, int> cellsToDraw;

        public GalleryParameters(Dictionary<int, int> count, Dictionary<int, int> cells)
        {
            this.paintedCounter = count;
            this.cellsToDraw = cells;
        }
    }

    public struct GallerySizeParameters
    {
        public int emptyCount;
        public int lockedCellsCount;

        public GallerySizeParameters(int empty, int locked)
        {
            this.emptyCount = empty;
            this.lockedCellsCount = locked;
        }
    }

    public class SequinGalleryCell : MonoBehaviour
    {
        public delegate void SequinGalleryAction(SequinGalleryCell cell);
        /// <summary>
        /// Static, so all cells share these events; raising is skipped when there are no
        /// subscribers.
        /// </summary>
        public static event SequinGalleryAction OnGalleryCellClicked;
        public static event SequinGalleryAction OnGalleryDeleteButtonClicked;

        public int index;

        public Texture2D imageTex;
        public GalleryStates state;

        public GameObject DeleteButton;
        public GameObject EmptyPhotoSprite;
        public LockItem LockItem;
        public UI2DSprite ImagePreview;
        public UILabel ProgressLabel;
        public GameObject realImageSprite;

        public void OnCellClick()
        {
            if (OnGalleryCellClicked != null)
            {
                OnGalleryCellClicked(this);
            }
        }

        public void OnDeleteButtonClick()
        {
            if (OnGalleryDeleteButtonClicked != null)
            {
                OnGalleryDeleteButtonClicked(this);
            }
        }

        /// <summary>
        /// Swaps the preview for realImageSprite by toggling which one is active.
        /// </summary>
        public void ShowRealImage()
        {
            ImagePreview.gameObject.SetActive(false);
            realImageSprite.gameObject.SetActive(true);
        }
    }

}
