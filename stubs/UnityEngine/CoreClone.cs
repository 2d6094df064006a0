// Stand-in for the Unity engine (what Object.Instantiate copies) — not the engine; see README.md.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Clones a GameObject with its children and components. Copied: the public and [SerializeField]
    /// fields of scripts (all fields of the stand-in's own components), by value; arrays are new with
    /// their elements copied the same way; a reference into the cloned hierarchy is pointed at the
    /// clone. Other fields keep the values the new component's constructor gave them.
    /// </summary>
    static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, Vector3? position)
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            root.activeSelfValue = source.isPrefab ? source.prefabActive : source.activeSelfValue;
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (parent != null) root.transform.Link(parent);
            else root.transform.localPosition = source.transform.position;
            if (position.HasValue) root.transform.position = position.Value;
            Host.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            clone.activeSelfValue = source.activeSelfValue;
            map[source] = clone;
            foreach (Component component in source.components)
            {
                if (component is Transform t)
                {
                    clone.transform.localPosition = t.localPosition;
                    map[t] = clone.transform;
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.Link(clone.transform);
            return clone;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engine || field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        field.SetValue(to, Copy(field.GetValue(from), map));
            }
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out object clone) ? clone : o;
            if (!(value is Array array)) return value;
            Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
            return copy;
        }
    }
}
