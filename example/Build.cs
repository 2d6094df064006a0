using UnityEngine;

namespace Example
{
    /// <summary>
    /// Small helpers the scene builders use to create objects as the engine's scene files would.
    /// </summary>
    public static class Build
    {
        public static GameObject Obj(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Obj(name, parent).AddComponent<T>();
        }

        public static UILabel Label(string name, Transform parent = null, string text = "")
        {
            UILabel label = Add<UILabel>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>A blank placeholder sprite (the art is not part of the scripts).</summary>
        public static Sprite BlankSprite(string name, int width = 4, int height = 4)
        {
            Texture2D texture = new Texture2D(width, height);
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
