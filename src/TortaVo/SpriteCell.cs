/*
 * Draws one horizontal strip of picture blocks into its SpriteRenderer's texture, each block a
 * column blockWidth pixels wide spanning the full texture height. Tap maps a touch to a block and
 * either paints it, updating GameManager's counters and the static events, or greys it for a few
 * seconds as a wrong colour. The Paint methods redraw many blocks and apply the texture once, and
 * GetCellsPositions returns each block's world centre. GetCellsPositions must run before Tap,
 * because only it sets localWidth.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TortaVo
{
    public class SpriteCell : MonoBehaviour
    {
        public int SpriteIndex;
        public delegate void Draw();
        public static event Draw OnDraw;
        public static event Draw OnFirstPaint;
        public delegate void FinishedColorAction(int id);
        public static event FinishedColorAction OnColorFinished;
        public delegate void SoundAction(string name);

        private int width;
        private int height;
        private float localWidth;
        private SpriteRenderer spriteRenderer;
        private Texture2D currentTexture;

        /// <summary>
        /// Blocks greyed by a wrong tap, waiting to turn white. The timer restarts on each wrong
        /// tap, so all of them revert _wrongColorLifetime seconds after the latest one.
        /// </summary>
        private List<int> _wrongColorsList;
        private float _wrongColorLifetime;
        private float _wrongColorTimer;

        /// <summary>
        /// Block width and mask from the last Tap, reused when Update resets the grey blocks.
        /// </summary>
        private int _currentBlockWidth;
        private Texture2D _currentMask;


        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            _wrongColorsList = new List<int>();
            _wrongColorLifetime = 3f;
            _wrongColorTimer = 0f;
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        /// <summary>
        /// Returns the block index after a correct paint, -1 after a wrong colour, and -2 when the
        /// block is null or already painted. Example: texture width 400, localWidth 4 and
        /// blockWidth 40 give a ratio of 100 and a cellWidth of 0.4, so a local x of -1.1 lies 0.9
        /// from the left edge, which is block 2.
        /// </summary>
        public int Tap
            (Vector3 touchPosition, int blockWidth, Texture2D textureMask, Color color, int paletteIndex, ref BlockInfo[] spriteInfo)
        {
            currentTexture = spriteRenderer.sprite.texture;
            width = spriteRenderer.sprite.texture.width;
            height = spriteRenderer.sprite.texture.height;

            touchPosition = transform.InverseTransformPoint(touchPosition);

            _currentBlockWidth = blockWidth;
            _currentMask = textureMask;

            float localPosX = touchPosition.x + localWidth / 2;
            float ratio = width / localWidth;
            float cellWidth = blockWidth / ratio;

            int cell = Mathf.FloorToInt(localPosX / cellWidth);

            if (spriteInfo[cell] != null && !spriteInfo[cell].isPainted)
            {
                if (spriteInfo[cell].colorID == paletteIndex)
                {
                    Colorize(cell, blockWidth, color, textureMask, ref spriteInfo[cell], false, false);

                    // A correct paint over a greyed block removes it from the list, so Update will
                    // not whiten it.
                    if (_wrongColorsList.Contains(cell))
                    {
                        _wrongColorsList.Remove(cell);
                    }

                    return cell;
                }
                else
                {
                    // The grey shows at once and the reset timer restarts.
                    SetColorToBlock(cell, blockWidth, Color.gray, textureMask, true);
                    if (!_wrongColorsList.Contains(cell))
                    {
                        _wrongColorsList.Add(cell);
                    }
                    _wrongColorTimer = 0;
                    return -1;
                }
            }

            return -2;
        }

        /// <summary>
        /// Paints every block with a colour index in its palette colour and runs the painted-block
        /// bookkeeping for each, without checking isPainted. That bookkeeping decrements
        /// ColorsLeft, raises the events and marks the block painted. The texture is applied once
        /// at the end.
        /// </summary>
        public void PaintSprite(PictureParser parser, int blockWidth, Texture2D mask, ref BlockInfo[] spriteInfo, bool isPaint, int horizontalBlockCount)
        {
            currentTexture = spriteRenderer.sprite.texture;
            width = currentTexture.width;
            height = currentTexture.height;


            for (int i = 0; i < horizontalBlockCount; i++)
            {
                var colorID = spriteInfo[i].colorID;
                if (colorID >= 0)
                {
                    Colorize(i, blockWidth, parser.GetColorByPaletteIndex(spriteInfo[i].colorID), mask, ref spriteInfo[i], true, false);
                }
            }

            currentTexture.Apply();
        }

        /// <summary>
        /// Redraws only blocks already marked painted, skipping all counters and events.
        /// </summary>
        public void PaintLoadedSprite(PictureParser parser, int blockWidth, Texture2D mask, ref BlockInfo[] spriteInfo, bool isPaint, int horizontalBlockCount)
        {
            currentTexture = spriteRenderer.sprite.texture;
            width = currentTexture.width;
            height = currentTexture.height;


            for (int i = 0; i < horizontalBlockCount; i++)
            {
                var colorID = spriteInfo[i].colorID;
                if (colorID >= 0 && spriteInfo[i].isPainted)
                {
                    Colorize(i, blockWidth, parser.GetColorByPaletteIndex(spriteInfo[i].colorID), mask, ref spriteInfo[i], true, true);
                }
            }

            currentTexture.Apply();
        }


        /// <summary>
        /// Shows each coloured block in its palette colour without marking or counting it.
        /// </summary>
        public void PaintSpriteOnSettings(int blockWidth, Texture2D mask, BlockInfo[] spriteInfo, PictureParser parser, int horizontalBlockCount)
        {
            currentTexture = spriteRenderer.sprite.texture;
            width = currentTexture.width;
            height = currentTexture.height;


            for (int i = 0; i < horizontalBlockCount; i++)
            {
                var colorID = spriteInfo[i].colorID;
                if (colorID >= 0)
                {
                    SetColorToBlock
                        (i, blockWidth, parser.GetColorByPaletteIndex(spriteInfo[i].colorID), mask, false);
                }
            }
            currentTexture.Apply();
        }

        /// <summary>
        /// Fills every non-empty block with the single colour col.
        /// </summary>
        public void PaintSpriteWithColor(Color col, int blockWidth, Texture2D mask, BlockInfo[] spriteInfo, int horizontalBlockCount)
        {
            currentTexture = spriteRenderer.sprite.texture;
            width = currentTexture.width;
            height = currentTexture.height;

            for (int i = 0; i < horizontalBlockCount; i++)
            {
                var colorID = spriteInfo[i].colorID;
                if (colorID >= 0)
                {
                    SetColorToBlock
                        (i, blockWidth, col, mask, false);
                }
            }
            currentTexture.Apply();
        }

        public Vector3[] GetCellsPositions(int blockWidth, int horizontalBlockCount, bool sequin)
        {

            // Example: size.x 4, a 400 by 100 texture and blockWidth 40 give a cellWidth of 0.4
            // and a localHeight of 1, so block 0 centres at x -1.8. With sequin, y is -0.125; each
            // point sits at local z -0.35 and is returned in world space.
            localWidth = spriteRenderer.size.x;
            width = spriteRenderer.sprite.texture.width;
            height = spriteRenderer.sprite.texture.height;

            float ratio = width / localWidth;
            int blocksCount = horizontalBlockCount;
            float cellWidth = blockWidth / ratio;
            float localHeight = height / ratio;
            Vector3[] result = new Vector3[blocksCount];
            for (int i = 0; i < blocksCount; i++)
            {
                if (sequin)
                {
                    result[i] = transform.TransformPoint
                        (new Vector3(cellWidth * i - localWidth / 2 + cellWidth / 2, -localHeight / 8, -0.35f));
                }
                else
                {
                    result[i] = transform.TransformPoint
                         (new Vector3(cellWidth * i - localWidth / 2 + cellWidth / 2, 0, -0.35f));
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the columns from pixelWidth*cell across one block, over all height rows. Batch
        /// callers pass isPaintSprite to defer Apply, and notSaveData skips the bookkeeping.
        /// </summary>
        private void Colorize(int cell, int pixelWidth, Color color, Texture2D mask, ref BlockInfo info, bool isPaintSprite, bool notSaveData)
        {
            int x = pixelWidth * cell;
            int y = 0;
            for (int i = 0; i < pixelWidth; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    currentTexture.SetPixel(x + i, y + j, color);
                }
            }

            if (!isPaintSprite)
            {
                currentTexture.Apply();
            }

            if (!notSaveData)
            {
                // PictureParser resets PaintedCounter to zero, and OnFirstPaint fires while it is
                // still zero.
                if(GameManager.instance.PaintedCounter == 0 && OnFirstPaint != null)
                {
                    OnFirstPaint();
                }
                // Reaching zero means every block of this colour has been painted.
                int colorLeft = --GameManager.instance.ColorsLeft[info.colorID];
                if (colorLeft == 0 && OnColorFinished != null)
                {
                    OnColorFinished(info.colorID);
                }

                if (OnDraw != null){
                    OnDraw();
                }
                info.isPainted = true;
            }
        }

        /// <summary>
        /// Relies on the height field from an earlier Tap, Paint or GetCellsPositions call; before
        /// any of those, height is 0 and no pixel is written.
        /// </summary>
        public void SetColorToBlock(int blockNumber, int pixelWidth, Color color, Texture2D mask, bool apply)
        {
            currentTexture = spriteRenderer.sprite.texture;
            int x = pixelWidth * blockNumber;
            int y = 0;
            for (int i = 0; i < pixelWidth; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    currentTexture.SetPixel(x + i, y + j, color);
                }
            }
            if (apply)
            {
                currentTexture.Apply();
            }
        }

        private void Update()
        {
            if (_wrongColorsList != null && _wrongColorsList.Count > 0)
            {
                _wrongColorTimer += Time.deltaTime;
                // All greyed blocks turn white together, and the texture is applied once.
                if (_wrongColorTimer >= _wrongColorLifetime)
                {
                    _wrongColorTimer = 0f;
                    foreach (var cell in _wrongColorsList)
                    {
                        SetColorToBlock(cell, _currentBlockWidth, Color.white, _currentMask, false);
                    }
                    _wrongColorsList.Clear();
                    currentTexture.Apply();
                }
            }
        }
    }
}
