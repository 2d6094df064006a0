/*
 * Plain data carriers for saved state: UI settings, a picture's palette, grid size and target cell
 * count, its painted progress, and the number of pictures created. SaveController writes
 * SequinParameters whole through JsonUtility and the others field by field.
 */
using UnityEngine;

namespace TortaVo
{
    public struct UISettingsData
    {
        public int hintCount;
        /// <summary>
        /// Stored through PlayerPrefs.SetInt and read back with a default of 0.
        /// </summary>
        public int isSoundOff;

        public UISettingsData(int hints, int sound)
        {
            hintCount = hints;
            isSoundOff = sound;
        }
    }

    public struct SequinParameters
    {
        public string palette;
        public bool sequin;

        public int blockCountX;
        public int blockCountY;
        public int cellsToDraw;
        public int galleryCellIndex;

        public SequinParameters(string pal, bool seq, int x, int y, int cells, int index)
        {
            palette = pal;
            blockCountX = x;
            blockCountY = y;
            sequin = seq;
            cellsToDraw = cells;
            galleryCellIndex = index;
        }
    }
    public struct PaintedData
    {
        public string colorsLeft;
        public int paintedCounter;

        public PaintedData(string colors, int painted)
        {
            colorsLeft = colors;
            paintedCounter = painted;
        }
    }

    public struct GameProgressData
    {
        public int PicturesCreated;

        public GameProgressData(int picturesCreated)
        {
            PicturesCreated = picturesCreated;
        }
    }
}
