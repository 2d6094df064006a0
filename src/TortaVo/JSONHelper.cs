using System;
using UnityEngine;

namespace TortaVo
{
    /// <summary>
    /// Arrays to and from JSON through JsonUtility, which only takes objects: the array is wrapped
    /// as {"Items":[...]}, the form PictureImporter.GetInfoMatrixInJSON also writes.
    /// </summary>
    public static class JSONHelper
    {
        public static T[] FromJson<T>(string json)
        {
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
            return wrapper.Items;
        }

        public static string ToJson<T>(T[] array)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return JsonUtility.ToJson(wrapper);
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }
    }
}
