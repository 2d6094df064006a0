// Stand-in for the Unity engine (Sprite, SpriteRenderer, TextMesh) — not the real thing; see README.md.
namespace UnityEngine
{
    /// <summary>A rectangle of a texture; its size in world units is rect size / pixelsPerUnit.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        internal Rect rect { get; private set; }
        internal float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = "" };
        }
    }

    public class SpriteRenderer : Component
    {
        Sprite spriteValue;
        bool sizeSet;
        Vector2 sizeValue;

        /// <summary>Setting a sprite drops a size set before.</summary>
        public Sprite sprite
        {
            get { return spriteValue; }
            set { spriteValue = value; sizeSet = false; }
        }

        /// <summary>The sprite's size in units unless set.</summary>
        public Vector2 size
        {
            get
            {
                if (sizeSet || spriteValue == null) return sizeValue;
                return new Vector2(spriteValue.rect.width / spriteValue.pixelsPerUnit, spriteValue.rect.height / spriteValue.pixelsPerUnit);
            }
            set { sizeValue = value; sizeSet = true; }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
