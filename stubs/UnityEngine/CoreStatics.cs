// Stand-in for the Unity engine (Time, Screen, Debug, Resources, SceneManager) — not the engine; see README.md.
using System;

namespace UnityEngine
{
    /// <summary>Advanced by Host.Frame.</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        internal static float unscaledTime;
        internal static int frameCount;
    }

    /// <summary>Set by Host.SetScreen.</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
    }

    /// <summary>Prints to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>Serves what the host registered (Host.RegisterResource).</summary>
    public static class Resources
    {
        public static Object Load(string path) { return Host.Load(path); }

        /// <summary>Everything registered under path + "/".</summary>
        public static Object[] LoadAll(string path) { return Host.LoadAll(path); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>Runs the builder the host registered (Host.RegisterScene), after destroying the scene's objects unless additive.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Host.LoadScene(sceneName, mode); }
    }
}
