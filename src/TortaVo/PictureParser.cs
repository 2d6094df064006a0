/*
 * Reduces a source picture to a grid of coloured blocks by sampling one pixel at each block's
 * centre. Unless saveColors is set, it quantises the samples to a small palette, and it then
 * records for each block whether it is empty and which palette entry it uses. Quantising picks
 * colorCount samples spread evenly by their distance from white, can merge near-duplicates, and
 * snaps every opaque sample to its nearest pick. The palette drops transparent colours, and the
 * grid fills GameManager's per-colour remaining counts and the number of cells to draw.
 */
using UnityEngine;
using System.Linq;

namespace TortaVo
{
    public class PictureParser
    {
        public BlockInfo[][] PictureInfoMatrix;
        public Color[] Palette;

        /// <summary>
        /// Rows count from the bottom, since GetPixel's y grows upward. The result is indexed
        /// [row][column], with blockCountY rows of blockCountX blocks each.
        /// </summary>
        public BlockInfo[][] Parse(Texture2D sourceImage, int spriteHeight, int blockWidth,  int colorCount, bool saveColors, bool sequin, int blockCountX, int blockCountY, float whiteRange, bool cutColors)
        {
            if (sequin)
            {
                // With sequin, rows are half the sprite height, so a spriteHeight of 40 samples
                // rows 20 pixels apart.
                spriteHeight = spriteHeight / 2;
            }
            Color[] pixels = new Color[blockCountX * blockCountY];
            for (int i = 0; i < blockCountY; i++)
            {
                for (int j = 0; j < blockCountX; j++)
                {
                    // Reads the centre pixel of each block: with blockWidth 10 and spriteHeight
                    // 20, column 2 of row 1 is read at (25, 30).
                    pixels[i * blockCountX + j] = sourceImage.GetPixel(
                    (j * blockWidth) + blockWidth / 2, (i * spriteHeight) + (spriteHeight / 2));
                }
            }

            // Passed by ref to GetFixedColors, which never writes to it; the empty blocks are
            // counted below, so CellsToDraw is the count of blocks to paint.
            int emptyBlockCount = 0;
            if (!saveColors)
            {
                Color[] fixedColors = GetFixedColors(ref pixels, colorCount, whiteRange, ref emptyBlockCount);

                bool[] isColorAppear = new bool[colorCount];
                int appearingColorsCount = 0;
                int colorIndex = 0;
                // colorToMatch and colorIndex carry over from one pixel to the next. The inner
                // loop only switches to a strictly closer opaque entry, so each pixel ends on its
                // nearest opaque fixed colour.
                Color colorToMatch = fixedColors[0];

                if (cutColors)
                {
                    // Any pair closer than 0.015 in squared RGB distance is made equal by
                    // overwriting entry j with entry i. Distinct then removes the copies, so
                    // fixedColors can end up shorter than colorCount.
                    float minDistance = 0.015f;

                    for (int i = 0; i < fixedColors.Length; i++)
                    {
                        for (int j = 0; j < fixedColors.Length; j++)
                        {
                            if (GetDistance(fixedColors[i], fixedColors[j]) < minDistance)
                            {
                                fixedColors[j] = fixedColors[i];

                            }
                        }
                    }

                    fixedColors = fixedColors.Distinct().ToArray();
                }

                for (int i = 0; i < pixels.Length; i++)
                {                    
                    // A transparent pixel stays an empty block, and an opaque one never takes a
                    // transparent colour, since the distance ignores alpha.
                    if (pixels[i].a == 0) continue;
                    for (int j = 0; j < fixedColors.Length; j++)
                    {
                        if (fixedColors[j].a != 0 && (colorToMatch.a == 0 || GetDistance(pixels[i], fixedColors[j]) < GetDistance(pixels[i], colorToMatch)))
                        {
                            colorToMatch = fixedColors[j];
                            colorIndex = j;
                        }
                    }
                    pixels[i] = colorToMatch;

                    if (!isColorAppear[colorIndex])
                    {
                        isColorAppear[colorIndex] = true;
                        appearingColorsCount++;
                    }
                }

                // isColorAppear is indexed like fixedColors, so the palette keeps only entries
                // some block uses, in fixedColors order.
                Palette = new Color[appearingColorsCount];

                int paletteIndex = 0;
                for (int i = 0; i < colorCount; i++)
                {
                    if (isColorAppear[i])
                    {
                        Palette[paletteIndex] = fixedColors[i];
                        paletteIndex++;
                    }
                }

            }
            else
            {
                // With saveColors the samples are kept exactly, giving one palette entry per
                // distinct sample with no limit from colorCount.
                Palette = pixels.Distinct().ToArray();
            }
            // cut transparent color
            Palette = Palette.Where(val => val.a != 0f).ToArray();

            // One counter per palette entry, counting that colour's blocks still unpainted;
            // SpriteCell.Colorize decrements it.
            GameManager.instance.ColorsLeft = new int[Palette.Length];
            for(int i = 0; i < Palette.Length; i++)
            {
                GameManager.instance.ColorsLeft[i] = 0;
            }

            PictureInfoMatrix = new BlockInfo[blockCountY][];
            int indexOfColor = 0;
            int pixelNumber = 0;
            for (int i = 0; i < blockCountY; i++)
            {
                PictureInfoMatrix[i] = new BlockInfo[blockCountX];
                for (int j = 0; j < blockCountX; j++)
                {
                    // A transparent sample marks the block empty; otherwise the last palette entry
                    // equal to the sample gives the colour index.
                    for (int c = 0; c < Palette.Length; c++)
                    {
                        if (pixels[pixelNumber].a == 0)
                        {
                            indexOfColor = -1;
                            break;
                        }
                        if (pixels[pixelNumber] == Palette[c])
                        {
                            indexOfColor = c;                           
                        }
                    }
                    // An empty palette leaves the inner loop unrun, so every block becomes empty.
                    if (indexOfColor == -1 || Palette.Length == 0)
                    {
                        indexOfColor = -1;
                        emptyBlockCount++;
                        PictureInfoMatrix[i][j] = new BlockInfo(true, indexOfColor);
                    }
                    else
                    {
                        PictureInfoMatrix[i][j] = new BlockInfo(false, indexOfColor);
                        GameManager.instance.ColorsLeft[indexOfColor]++;
                    }                    
                    pixelNumber++;
                }
            }

            // Reset to zero, the value SpriteCell checks before raising its first-paint event.
            GameManager.instance.PaintedCounter = 0;
            GameManager.instance.CellsToDraw = pixels.Length - emptyBlockCount;

            return PictureInfoMatrix;
        }

        /// <summary>
        /// Any index out of range, including -1 for an empty block, yields white.
        /// </summary>
        public Color GetColorByPaletteIndex(int index)
        {
            if (index >= 0 && Palette.Length > index)
            {
                return Palette[index];
            }
            return Color.white;
        }

        /// <summary>
        /// Picks colorsCount sample colours spread evenly by their squared distance from white.
        /// </summary>
        private Color[] GetFixedColors(ref Color[] pixels, int colorsCount, float whiteRange, ref int whiteCounter)
        {
            float[] distances = new float[pixels.Length];
            float[] ranges = new float[colorsCount];
            Color[] fixedColors = new Color[colorsCount];

            float maxDistance, minDistance = 0f;


            for (int i = 0; i < pixels.Length; i++)
            {
                distances[i] = GetDistance(Color.white, pixels[i]);
            }

            // Max and Min throw on an empty array, so a grid with no blocks stops here.
            maxDistance = distances.Max();
            minDistance = distances.Min();


            // Example: distances from 0 to 3 with colorsCount 3 give a difference of 1 and targets
            // 0, 1 and 2. For each target the first sample nearest it is chosen, and if none lies
            // strictly within maxDistance, sample 0 is used.
            float difference = (maxDistance - minDistance) / colorsCount;
            for (int i = 0; i < colorsCount; i++)
            {
                ranges[i] = minDistance + difference * i;
            }

            for (int i = 0; i < colorsCount; i++)
            {
                float closestGap = maxDistance;
                int index = 0;
                for (int j = 0; j < pixels.Length; j++)
                {
                    float dist = GetDistance(pixels[j], Color.white);
                    if (Mathf.Abs(dist - ranges[i]) < closestGap)
                    {

                        closestGap = Mathf.Abs(dist - ranges[i]);
                        index = j;

                    }
                }
                fixedColors[i] = pixels[index];

            }

            return fixedColors;
        }


        /// <summary>
        /// Squared RGB distance with alpha ignored, from 0 for equal colours up to 3 for black
        /// against white.
        /// </summary>
        private float GetDistance(Color a, Color b)
        {
            float rDistance = a.r - b.r;
            float gDistance = a.g - b.g;
            float bDistance = a.b - b.b;

            return (rDistance * rDistance) + (gDistance * gDistance) + (bDistance * bDistance);
        }

        /// <summary>
        /// Returns the index of the nearest entry strictly closer than 1, or -1 when none is.
        /// </summary>
        private int GetNearestColorIndex(Color[] pixels, Color colorToMatch)
        {
            float minDistance = 1f;
            int colorIndex = -1;

            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = pixels[i];
                float dist = GetDistance(colorToMatch, c);
                if (dist < minDistance)
                {
                    colorIndex = i;
                    minDistance = dist;
                }
            }

            return colorIndex;
        }

        /// <summary>
        /// Drops only the block matrix; Palette keeps its last value.
        /// </summary>
        public void ResetParametres()
        {            
            if (PictureInfoMatrix != null)
            {
                PictureInfoMatrix = null;
            }
        }
    }
}
