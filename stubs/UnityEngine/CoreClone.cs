// Stand-in for the Unity engine (what Object.Instantiate copies) — not the engine; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Clones a GameObject with its children and components. Copied: the public and [SerializeField]
    /// fields of scripts (all fields of the stand-in's own components), by value; arrays and lists
    /// are new with their elements copied the same way; [Serializable] classes are copied deep; a
    /// reference into the cloned hierarchy is pointed at the clone. Other fields keep the values the
    /// new component's constructor gave them.
    /// </summary>
    static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, Vector3? position)
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            if (source == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);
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
                    clone.transform.localScale = t.localScale;
                    clone.transform.rotation = t.rotation;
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
                CopyDeclaredFields(t, from, to, map);
        }

        static void CopyDeclaredFields(Type type, object from, object to, Dictionary<object, object> map)
        {
            bool engine = type.Assembly == typeof(Object).Assembly;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!engine && (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)) || (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))))
                    continue;
                object value = Copy(field.GetValue(from), map, engine);
                if (value != Skip) field.SetValue(to, value);
            }
        }

        static object Copy(object value, Dictionary<object, object> map, bool engine)
        {
            if (value == null || value is string) return value;
            if (value is Object o) return map.TryGetValue(o, out object clone) ? clone : o;
            Type type = value.GetType();
            if (type.IsValueType) return value;
            if (map.TryGetValue(value, out object done)) return done;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    object element = Copy(array.GetValue(i), map, engine);
                    if (element != Skip) copy.SetValue(element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value)
                {
                    object element = Copy(item, map, engine);
                    copy.Add(element == Skip ? null : element);
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType) CopyDeclaredFields(t, value, copy, map);
                return copy;
            }
            return engine ? value : Skip;
        }
    }
}
