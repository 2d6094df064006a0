/*
 * Stores pictures and settings in PlayerPrefs under keys built from the gallery cell index, such
 * as SequinSave3L0 for row 0 of cell 3. Each picture is split into a JSON parameters entry, one
 * string per matrix row with a stored row count, and separate counter and colors entries. The
 * IndexList key holds the JSON array of saved cell indices, kept in memory as _galleryIndexList.
 * LoadGalleryIndexList must run before any method that uses that list, since nothing else assigns
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System;
using System.Reflection.Emit;
using System.Linq;

namespace TortaVo
{
    public class SaveController
    {
     
        public List<string> ImagesList;
        /// <summary>
        /// Null until LoadGalleryIndexList runs; SaveImage adds each index only once.
        /// </summary>
        public List<int> _galleryIndexList;

        public SaveController()
        {

        }

        /// <summary>
        /// Writes the row count, the parameters and every row, then adds the index if it is new and
        /// rewrites the whole IndexList.
        /// </summary>
        public void SaveImage(SequinParameters save, string[] matrix)
        {
            string key = save.galleryCellIndex.ToString();
            PlayerPrefs.SetInt("SequinSave" + key + "Length", matrix.Length);
            PlayerPrefs.SetString("SequinSaveParameters" + key, JsonUtility.ToJson(save));

            for (int i = 0; i < matrix.Length; i++)
            {
                PlayerPrefs.SetString("SequinSave" + key + "L" + i.ToString(), matrix[i]);
            }

            if (!_galleryIndexList.Contains(save.galleryCellIndex))
            {
                _galleryIndexList.Add(save.galleryCellIndex);
            }
            PlayerPrefs.SetString("IndexList", JSONHelper.ToJson<int>(_galleryIndexList.ToArray()));
        }

        /// <summary>
        /// Overwrites only the listed rows; the stored row count is unchanged, so LoadMatrix reads
        /// back only rows below that count.
        /// </summary>
        public void SaveMatrixRows(Dictionary<int, string> rows, int index)
        {
            foreach (var row in rows)
            {
                PlayerPrefs.SetString("SequinSave" + index.ToString() + "L" + row.Key.ToString(), row.Value);
            }
        }

        public void SavePaintedData(PaintedData data, int index)
        {
            PlayerPrefs.SetInt("SequinSave" + index.ToString() + "Counter", data.paintedCounter);
            PlayerPrefs.SetString("SequinSave" + index.ToString() + "ColorsLeft", data.colorsLeft);
        }

        private void _saveIndexList()
        {
            PlayerPrefs.SetString("IndexList", JSONHelper.ToJson<int>(_galleryIndexList.ToArray()));
        }

        /// <summary>
        /// Missing keys come back as 0 and an empty string.
        /// </summary>
        public PaintedData LoadPaintedData(int index)
        {
            int count = PlayerPrefs.GetInt("SequinSave" + index.ToString() + "Counter");
            string colors = PlayerPrefs.GetString("SequinSave" + index.ToString() + "ColorsLeft");

            return new PaintedData(colors, count);
        }

        public SequinParameters LoadParameters(int index)
        {
            return JsonUtility.FromJson<SequinParameters>(PlayerPrefs.GetString("SequinSaveParameters" + index.ToString()));
        }

        /// <summary>
        /// Reads rows from 0 up to the stored count minus one. An index with no count gives an
        /// empty array, and a missing row comes back as an empty string.
        /// </summary>
        public string[] LoadMatrix(int index)
        {
            int length = PlayerPrefs.GetInt("SequinSave" + index.ToString() + "Length");
            string[] matrix = new string[length];

            for (int i = 0; i < length; i++)
            {
                matrix[i] = PlayerPrefs.GetString("SequinSave" + index.ToString() + "L" + i.ToString());
            }

            return matrix;
        }

        /// <summary>
        /// Row keys are removed before the count is deleted, because the rows can only be found
        /// through it; the index is then dropped from the list and the list rewritten.
        /// </summary>
        public void DeleteImage(int index)
        {
            int length = PlayerPrefs.GetInt("SequinSave" + index.ToString() + "Length");

            for(int i = 0; i < length; i++)
            {
                PlayerPrefs.DeleteKey("SequinSave" + index.ToString() + "L" + i.ToString());
            }

            PlayerPrefs.DeleteKey("SequinSave" + index.ToString() + "Counter");
            PlayerPrefs.DeleteKey("SequinSave" + index.ToString() + "ColorsLeft");
            PlayerPrefs.DeleteKey("SequinSave" + index.ToString() + "Length");

            _galleryIndexList.Remove(index);
            _saveIndexList();
        }

        public List<int> GetGalleryIndexList()
        {
            return _galleryIndexList;
        }

        /// <summary>
        /// A missing or empty IndexList starts an empty list instead of leaving it null.
        /// </summary>
        public void LoadGalleryIndexList()
        {
            string check = PlayerPrefs.GetString("IndexList", string.Empty);
            if (!string.IsNullOrEmpty(check))
            {
                int[] indexArray = JSONHelper.FromJson<int>(PlayerPrefs.GetString("IndexList"));
                _galleryIndexList = indexArray.ToList();
            }
            else
            {
                _galleryIndexList = new List<int>();
            }
        }

        /// <summary>
        /// For each index with a non-empty parameters entry, collects its cells to draw and its
        /// painted counter; other indices are skipped. If the list was never loaded, a default
        /// GalleryParameters is returned.
        /// </summary>
        public GalleryParameters LoadGalleryParameters()
        {
            if (_galleryIndexList != null)
            {
                Dictionary<int, int> paintedCounters = new Dictionary<int, int>();
                Dictionary<int, int> cellsCount = new Dictionary<int, int>();

                foreach (int i in _galleryIndexList)
                {
                    if (!string.IsNullOrEmpty(PlayerPrefs.GetString("SequinSaveParameters" + i.ToString())))
                    {
                        SequinParameters save = JsonUtility.FromJson<SequinParameters>(PlayerPrefs.GetString("SequinSaveParameters" + i.ToString()));
                        cellsCount.Add(i, save.cellsToDraw);

                        paintedCounters.Add(i, PlayerPrefs.GetInt("SequinSave" + i.ToString() + "Counter"));
                    }
                }

                return new GalleryParameters(
                paintedCounters,
                cellsCount
                );
            }
            return new GalleryParameters();
        }

        public void SaveGallerySizeParameters(GallerySizeParameters size)
        {
            PlayerPrefs.SetInt("SequinSaveEmpty", size.emptyCount);
            PlayerPrefs.SetInt("SequinSaveLocked", size.lockedCellsCount);
        }

        /// <summary>
        /// Both values default to 0 when never saved, as do the UI, progress and hint-time loaders
        /// below.
        /// </summary>
        public GallerySizeParameters LoadGallerySizeParameters()
        {
            int empty = PlayerPrefs.GetInt("SequinSaveEmpty", 0);
            int locked = PlayerPrefs.GetInt("SequinSaveLocked", 0);

            return new GallerySizeParameters(
            empty,
            locked
            );
        }

        public void SaveUIData(UISettingsData data)
        {
            PlayerPrefs.SetInt("SequinSaveHints", data.hintCount);
            PlayerPrefs.SetInt("SequinSaveSound", data.isSoundOff);
        }

        public UISettingsData LoadUIData()
        {
            int hints = PlayerPrefs.GetInt("SequinSaveHints", 0);
            int sound = PlayerPrefs.GetInt("SequinSaveSound", 0);

            return new UISettingsData(
                hints,
                sound
                );
        }

        public void SaveGameProgressData(GameProgressData data)
        {
            PlayerPrefs.SetInt("SequinSavePicturesCreated", data.PicturesCreated);
        }

        public GameProgressData LoadGameProgressData()
        {
            int picturesCreated = PlayerPrefs.GetInt("SequinSavePicturesCreated", 0);

            return new GameProgressData(
                picturesCreated
                );
        }

        public void SaveHintTime(float time)
        {
            PlayerPrefs.SetFloat("SequinSaveHintTime", time);
        }

        public float LoadHintTime()
        {
            return PlayerPrefs.GetFloat("SequinSaveHintTime", 0);
        }
    }
}
