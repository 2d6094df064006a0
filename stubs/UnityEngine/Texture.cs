// Stand-in for the Unity engine (Texture, Texture2D, RenderTexture, Graphics) — not the real thing; see README.md.
using System;
using BigGustave;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear }

    public enum TextureFormat { RGB24, RGBA32 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    /// <summary>Keeps real pixels: row 0 is the bottom row. Apply does nothing (there is no GPU).</summary>
    public class Texture2D : Texture
    {
        internal Color[] pixels;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        Color Stored(Color c) { if (format == TextureFormat.RGB24) c.a = 1f; return c; }

        int Wrap(int i, int size) { return ((i % size) + size) % size; }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        /// <summary>Only level 0 is kept, so every mip level reads it.</summary>
        public Color[] GetPixels(int miplevel) { return GetPixels(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }

        /// <summary>Coordinates outside the texture repeat.</summary>
        public Color GetPixel(int x, int y) { return pixels[Wrap(y, height) * width + Wrap(x, width)]; }

        /// <summary>u, v in 0..1 across the texture, sampled between pixel centres (repeating).</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Mix(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Mix(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Mix(bottom, top, fy);
        }

        static Color Mix(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public void SetPixels(Color[] colors) { SetPixels(colors, 0); }

        public void SetPixels(Color[] colors, int miplevel)
        {
            for (int i = 0; i < colors.Length; i++) pixels[i] = Stored(colors[i]);
        }

        /// <summary>Coordinates outside the texture are ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            pixels[y * width + x] = Stored(color);
        }

        public void Apply() { }

        /// <summary>Copies a block of the screen (Host.ScreenImage, stretched over the screen) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Texture2D screen = Host.ScreenImage;
            if (screen == null) return;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    SetPixel(destX + i, destY + j, screen.GetPixel(sx * screen.width / Screen.width, sy * screen.height / Screen.height));
                }
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            // FromBgra32Pixels takes the bytes in R, G, B, A order (checked), rows from the top.
            byte[] rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[(height - 1 - y) * width + x];
                    int o = (y * width + x) * 4;
                    rgba[o] = Byte(c.r); rgba[o + 1] = Byte(c.g); rgba[o + 2] = Byte(c.b); rgba[o + 3] = Byte(c.a);
                }
            return PngBuilder.FromBgra32Pixels(rgba, width, height, alpha).Save();
        }

        static byte Byte(float f) { return (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f); }

        /// <summary>Replaces the texture with the PNG's size and pixels.</summary>
        public bool LoadImage(byte[] data)
        {
            Png png = Png.Open(data);
            format = TextureFormat.RGBA32;
            Resize(png.Width, png.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Pixel p = png.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            return true;
        }
    }

    /// <summary>A plain holder: nothing renders into it.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class Graphics
    {
        /// <summary>Copies the pixels of one Texture2D into another of the same size and format.</summary>
        public static void CopyTexture(Texture src, Texture dst) { ((Texture2D)src).pixels.CopyTo(((Texture2D)dst).pixels, 0); }
    }
}
