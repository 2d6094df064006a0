/*
 * Converts a texture into per-tile palette indices in the editor, and renders a tile back into a
 * texture at runtime. ParseImageToColorsArrays splits a 2048 by 2048 pixel region of tex into a 32
 * by 32 grid of 64 by 64 tiles. It counts every colour, builds a palette ordered by frequency, and
 * then stores each pixel as an index into that palette. PaintAllPixels reads those indices back
 * through the same palette, so the indices and the palette must come from the same parse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MegaDraw
{
    public class ColorsController : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        public ImagesColors[] images;

        //For Editor
        [Header("For Editor")]
        public Texture2D tex;
        public int targetImage;
        /// <summary>
        /// Maps each colour to the negated count of its pixels, so sorting in ascending order puts
        /// the most frequent colour first.
        /// </summary>
        public Dictionary<Color, int> tempDict;

        [ContextMenu("ParseImageToColorsArrays")]
        public void ParseImageToColorsArrays()
        {
            if(targetImage >= images.Length)
            {
                Debug.LogError("targetImage >= images.Length");
                return;
            }

            // Replaces any previous parse for this image with 1024 tiles, one for each cell of the
            // 32 by 32 grid.
            images[targetImage].spritesColors = new ColorsInSprite[1024];
            images[targetImage].palette = new List<Color>();
            tempDict = new Dictionary<Color, int>();

            #region SelectAllColorsAndFillToDict
            int tx;
            int ty;
            Color[] pixels;
            Color pixelColor;
            for (int i = 0; i < 1024; i++)
            {
                tx = i % 32;
                ty = i / 32;

                // Tile i sits at column i % 32 and at row i / 32, counted from the top. GetPixels
                // counts from the bottom-left, so the row is flipped. For example, i = 33 reads
                // from x = 64 and y = (32 - 1 - 1) * 64 = 1920.
                pixels = tex.GetPixels(tx * 64, (32 - ty - 1) * 64, 64, 64);
                for (int x = 0; x < 64 * 64; x++)
                {
                    pixelColor = pixels[x];
                    if (tempDict.ContainsKey(pixelColor))
                    {
                        tempDict[pixelColor]--;
                    }
                    else
                    {
                        tempDict.Add(pixelColor, -1);
                    }
                }
            }

            // The second part of each key is the dictionary's current size, which grows with every
            // Add, so keys never collide and Add cannot throw on a duplicate.
            SortedDictionary<(int, int), Color> tempSortDict = new SortedDictionary<(int, int), Color>();
            foreach (var key in tempDict.Keys)
            {
                // Two colours with the same pixel count keep the order they were found in.
                tempSortDict.Add((tempDict[key], tempSortDict.Count), key);
            }

            // Palette index 0 is the most common colour. A colour seen 500 times has key -500, so
            // it sorts ahead of a colour seen 20 times (key -20).
            foreach (var value in tempSortDict.Values)
            {
                images[targetImage].palette.Add(value);
            }
            #endregion

            #region FillColorInfoFromRightOrder
            for (int i = 0; i < 1024; i++)
            {
                tx = i % 32;
                ty = i / 32;
                images[targetImage].spritesColors[i] = new ColorsInSprite();
                images[targetImage].spritesColors[i].colors = new int[64 * 64];
                // Every paint flag starts false, one per pixel.
                images[targetImage].spritesColors[i].isPaint = new bool[64*64];
                pixels = tex.GetPixels(tx * 64, (32 - ty - 1) * 64, 64, 64);
                for (int x = 0; x < 64 * 64; x++)
                {
                    pixelColor = pixels[x];
                    // Linear search of the palette for each pixel; FindIndex returns the first
                    // entry that compares equal under Color's == operator.
                    images[targetImage].spritesColors[i].colors[x] =
                        images[targetImage].palette.FindIndex(clr => clr == pixelColor);
                }
            }
            Debug.Log("END!!");
            #endregion
        }

        /// <summary>
        /// Writes one tile's palette indices into _tex and uploads the result with Apply. ty * 64 +
        /// tx equals i, so the pixels keep the order GetPixels produced during parsing. After a
        /// parse, a tile holds 4096 indices, so _tex must be 64 by 64 for SetPixels to accept the
        /// array.
        /// </summary>
        public Texture2D PaintAllPixels(Texture2D _tex, int _imageIndex, int _spriteIndex)
        {
            int lenPixels = images[_imageIndex].spritesColors[_spriteIndex].colors.Length;

            int tx, ty;
            Color[] pixels = new Color[lenPixels];
            for (int i = 0; i < lenPixels; i++)
            {
                tx = i % 64;
                ty = i / 64;

                pixels[ty * 64 + tx] =
                    images[_imageIndex].palette[images[_imageIndex].spritesColors[_spriteIndex].colors[i]];
            }

            _tex.SetPixels(pixels);
            _tex.Apply();

            return _tex;
        }
    }

    [System.Serializable]
    public class ImagesColors
    {
        /// <summary>
        /// One entry per tile; palette maps the integers stored in each tile to colours.
        /// </summary>
        public ColorsInSprite[] spritesColors;
        public List<Color> palette;
    }

    [System.Serializable]
    public class ColorsInSprite
    {
        /// <summary>
        /// Palette index for each pixel, in the row order that GetPixels returned; isPaint holds
        /// one flag for each of the same pixels.
        /// </summary>
        public int[] colors;
        public bool[] isPaint;
    }
}
