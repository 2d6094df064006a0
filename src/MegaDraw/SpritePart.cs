using System.Collections;
using System.Globalization;
using UnityEngine;

namespace MegaDraw
{
    /// <summary>
    /// One of the picture's 1024 tiles: 64x64 pixels at 0.01 units a pixel, centred on its
    /// transform. Pixel index y*64+x, x from the left, y from the bottom (as the texture rows).
    /// </summary>
    public class SpritePart : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        [Header("Info")]
        public int spriteIndex;
        /// <summary>
        /// Server time of the last reply that carried this tile; empty asks for the whole tile.
        /// </summary>
        public string lastUpdateStr = string.Empty;

        [Header("View")]
        public SpriteRenderer spriteRenderer;
        public Color blankColor = new Color(0, 0, 0, 0);
        public Texture2D texture;

        void Awake()
        {
            // Each tile paints its own texture, so it is made here and not shared with the prefab.
            texture = new Texture2D(64, 64);
            texture.filterMode = FilterMode.Point;
            Color[] pixels = new Color[64 * 64];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = blankColor;
            }
            texture.SetPixels(pixels);
            texture.Apply();

            spriteRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 100f);
        }

        /// <summary>
        /// The server's 1024 hex characters hold the tile's 4096 painted flags, 4 a character, the
        /// first pixel in the highest bit.
        /// </summary>
        public void SetPixelsInfo(string _info)
        {
            ImagesColors image = mc.colorsController.images[mc.currentImage];
            ColorsInSprite cs = image.spritesColors[spriteIndex];
            Color[] pixels = new Color[64 * 64];

            for (int i = 0; i < pixels.Length; i++)
            {
                int bits = "0123456789abcdef".IndexOf(char.ToLowerInvariant(_info[i / 4]));
                bool wasPainted = cs.isPaint[i];
                cs.isPaint[i] = (bits & (8 >> (i % 4))) != 0;
                // Painted by another player since the last reply: its number goes, as on a tap.
                if (cs.isPaint[i] && !wasPainted)
                {
                    mc.numbersController.OffCertainNumber(spriteIndex, i % 64, i / 64);
                }
                pixels[i] = cs.isPaint[i] ? image.palette[cs.colors[i]] : blankColor;
            }

            texture.SetPixels(pixels);
            texture.Apply();

            lastUpdateStr = mc.imageUpdater.lastDateTimeFromServer.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Paints the pixel under the world point when it is unpainted and of the chosen colour;
        /// the pixel then goes to the server through the ImageUpdater order.
        /// </summary>
        public void Tap(Vector3 _worldPoint)
        {
            Vector3 local = transform.InverseTransformPoint(_worldPoint);
            int x = Mathf.Clamp(Mathf.FloorToInt((local.x + 0.32f) * 100f), 0, 63);
            int y = Mathf.Clamp(Mathf.FloorToInt((local.y + 0.32f) * 100f), 0, 63);
            int index = y * 64 + x;

            ImagesColors image = mc.colorsController.images[mc.currentImage];
            ColorsInSprite cs = image.spritesColors[spriteIndex];

            if (cs.isPaint[index] || cs.colors[index] != mc.paletteController.curColorIndex)
            {
                return;
            }

            cs.isPaint[index] = true;
            texture.SetPixel(x, y, image.palette[cs.colors[index]]);
            texture.Apply();

            mc.numbersController.OffCertainNumber(spriteIndex, x, y);
            mc.imageUpdater.AddInOrder(this, x, y);

            if (AchieveManager.Instance != null)
            {
                AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.PaintPixel, 1);
            }
        }

        public void PaintPixelInServer(int x, int y)
        {
            // Held until the reply, so the order sends the next pixel only after this one.
            mc.imageUpdater.GlobalIsBusySendSetPixel = true;
            StartCoroutine(PaintPixelInServer_Cor(x, y));
        }

        IEnumerator PaintPixelInServer_Cor(int x, int y)
        {
            WWWForm form = new WWWForm();
            form.AddField("_playerID", mc.playerID);
            form.AddField("_pass", mc.pass);
            form.AddField("_imageIndex", mc.currentImage);
            form.AddField("_spriteIndex", spriteIndex);
            form.AddField("_x", x);
            form.AddField("_y", y);

            WWW www = new WWW("http://draw-server.example/DrawServer/SetPixel.php", form.data, mc.headers_fix503);
            yield return www;

            if (www.error != null)
            {
                Debug.LogError(www.error);
            }
            else if (!www.text.StartsWith("ok"))
            {
                Debug.LogError("SetPixel : " + www.text);
            }

            mc.imageUpdater.GlobalIsBusySendSetPixel = false;
        }
    }
}
