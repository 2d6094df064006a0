using System.Collections.Generic;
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

        /// <summary>A top object built asleep: its scripts wake when the builder activates the list, after its data is set.</summary>
        public static GameObject Asleep(string name, List<GameObject> toWake)
        {
            GameObject go = Obj(name);
            go.SetActive(false);
            toWake.Add(go);
            return go;
        }

        /// <summary>A prefab root: made a prefab before its scripts are added, so none of them wakes.</summary>
        public static GameObject Prefab(string name)
        {
            return Host.MakePrefab(new GameObject(name));
        }

        /// <summary>An NGUI button: a click calls the method on the target, with the scene's fixed argument if given.</summary>
        public static GameObject Button(string name, Transform parent, Component target, string method, object argument = null)
        {
            GameObject go = Obj(name, parent);
            go.AddComponent<ClickButton>().Set(target, method, argument);
            return go;
        }

        /// <summary>An orthographic camera on the object.</summary>
        public static Camera Cam(GameObject go, float orthographicSize)
        {
            Camera cam = go.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = orthographicSize;
            return cam;
        }

        /// <summary>A placeholder sound clip of one second (the sounds are not part of the scripts).</summary>
        public static AudioClip Clip(string name)
        {
            return AudioClip.Create(name, 44100, 1, 44100, false);
        }

        /// <summary>The placeholder clip registered under Resources "Sounds/NAME".</summary>
        public static AudioClip Sound(string name)
        {
            return (AudioClip)Resources.Load("Sounds/" + name);
        }

        /// <summary>A hidden child (dialog, overlay, tutorial step), optionally with a text.</summary>
        public static GameObject Hidden(string name, Transform parent, string text = null)
        {
            GameObject go = Obj(name, parent);
            if (text != null)
                Label(name + "Text", go.transform, text);
            go.SetActive(false);
            return go;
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
