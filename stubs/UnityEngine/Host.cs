// Stand-in for the Unity engine (the host side: frame loop, lifecycle, scenes, resources, input) — not the engine; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Not an engine API: what the engine's player does for the scripts. The start and the tests
    /// drive the game through it.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, Object>> resources = new List<KeyValuePair<string, Object>>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>What the device camera shows; Texture2D.ReadPixels reads it.</summary>
        public static Texture2D ScreenImage;

        /// <summary>Exceptions thrown by scripts: printed and kept here, the frame goes on (as in the engine).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, end of frame, pending Destroy.</summary>
        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;
            Time.unscaledTime += deltaTime;
            Input.NextFrame();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.onEnableCalled && !b.started) { b.started = true; Call(b, "Start"); }
            CallLive("Update");
            ResumeCoroutines(false);
            CallLive("LateUpdate");
            ResumeCoroutines(true);
            List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= Time.time);
            pendingDestroys.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
            Compact();
        }

        /// <summary>Destroys every object at once and resets time and input (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parentTransform == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            Time.frameCount = 0;
            Time.deltaTime = Time.unscaledDeltaTime = Time.time = Time.unscaledTime = 0f;
            Input.Reset();
            Exceptions.Clear();
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>A GameObject registered here is to be a prefab already (MakePrefab).</summary>
        public static void RegisterResource(string path, Object obj) { resources.Add(new KeyValuePair<string, Object>(path, obj)); }

        /// <summary>The first live scene object with that name (active or not), or null.</summary>
        public static GameObject Find(string name)
        {
            return objects.FirstOrDefault(go => !go.destroyed && go.name == name && InScene(go));
        }

        /// <summary>The live scene objects (not prefabs), in order of creation.</summary>
        public static GameObject[] All { get { return objects.Where(go => !go.destroyed && InScene(go)).ToArray(); } }

        /// <summary>The touches Input reports from now on (the host sets each one's phase).</summary>
        public static void SetTouches(params Touch[] touches) { Input.touches = touches; }

        /// <summary>Mouse position and left button; GetMouseButtonDown/Up follow from it frame by frame.</summary>
        public static void SetMouse(Vector3 position, bool down)
        {
            Input.mousePositionValue = position;
            Input.mouseHeld = down;
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetLayerName(int layer, string name) { LayerMask.names[layer] = name; }

        /// <summary>
        /// Makes go (a root) a prefab: deactivated (its activeSelf is kept for its clones), outside the
        /// scene. Done before adding components, it keeps them from waking.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.prefabActive = go.activeSelfValue;
            go.isPrefab = true;
            go.activeSelfValue = false;
            Refresh(go);
            return go;
        }

        internal static Object Load(string path)
        {
            return resources.FirstOrDefault(p => p.Key == path).Value;
        }

        internal static Object[] LoadAll(string path)
        {
            return resources.Where(p => p.Key.StartsWith(path + "/")).Select(p => p.Value).ToArray();
        }

        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in All)
                    if (go.transform.parentTransform == null) DestroyNow(go);
                Compact();
            }
            scenes[name]();
        }

        internal static void Add(GameObject go) { objects.Add(go); }

        static bool InScene(GameObject go)
        {
            Transform root = go.transform;
            while (root.parentTransform != null) root = root.parentTransform;
            return !root.gameObject.isPrefab;
        }

        static void Compact()
        {
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        // ---- lifecycle ----

        /// <summary>Brings the behaviours of go and its children in line with their active/enabled state.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b) UpdateState(b);
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        /// <summary>Awake once its object is active; OnEnable / OnDisable as it becomes live or not.</summary>
        internal static void UpdateState(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            bool live = !b.destroyed && b.enabledValue && b.gameObject.activeInHierarchy;
            if (live && !b.onEnableCalled)
            {
                b.onEnableCalled = true;
                Call(b, "OnEnable");
            }
            else if (!live && b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Call(b, "OnDisable");
            }
            if (b.awoken && !b.gameObject.activeInHierarchy) b.StopCoroutines();
        }

        static void CallLive(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.onEnableCalled && b.started) Call(b, message);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready(endOfFrame)) c.Step();
            coroutines.RemoveAll(c => c.done);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.Alive(obj)) pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) BeforeDestroy(c);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components) c.destroyed = true;
                    g.destroyed = true;
                }
                go.transform.Link(null);
            }
            else obj.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, tree);
        }

        static void BeforeDestroy(Component c)
        {
            if (!(c is MonoBehaviour b) || b.destroyed) return;
            if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Call(b, "OnDisable");
            }
            if (b.awoken) Call(b, "OnDestroy");
            b.StopCoroutines();
        }

        // ---- messages ----

        /// <summary>Runs a script's code; an exception is printed and kept, and the caller goes on.</summary>
        internal static bool Guard(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Exceptions.Add(e);
                Console.WriteLine("Exception: " + e);
                return false;
            }
        }

        /// <summary>Calls a message (Awake, Update, ...) with no parameter, any visibility.</summary>
        static void Call(MonoBehaviour b, string message)
        {
            MethodInfo method = FindMessage(b.GetType(), message);
            if (method != null) Guard(() => method.Invoke(b, null));
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messages[(type, name)] = found;
            return found;
        }
    }
}
