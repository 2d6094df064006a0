using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the start's scenes as a user does: a fresh save folder, the scene loaded, frames of 1/30 s,
    /// buttons and touches through the start's own commands.
    /// </summary>
    public static class Game
    {
        public const float Dt = 1f / 30f;
        static DrawServer.Server server;
        static string picture;

        /// <summary>Loads a scene on a new device (empty saves) unless keepSaves.</summary>
        public static void Load(string scene, bool keepSaves = false)
        {
            Do("release");
            Program.Step(Dt);
            Host.Reset();
            if (!keepSaves)
            {
                Application.persistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
                PlayerPrefs.Reload();
            }
            Application.OpenedURLs.Clear();
            AudioSource.History.Clear();
            Scenes.Register(scene == "MegaDraw" ? Picture() : null);
            SceneManager.LoadScene(scene);
            Frames(1);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Program.Step(Dt);
        }

        public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds / Dt));

        /// <summary>A command as typed at the start (send, touch, release, drop, screen...).</summary>
        public static void Do(string command) => Program.Execute(command);

        public static GameObject Find(string name)
        {
            GameObject go = Host.Find(name);
            Assert.True(go != null, "no object " + name);
            return go;
        }

        public static bool Active(string name) => Find(name).activeSelf;

        public static void AssertNoExceptions() => Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions));

        public static T Get<T>(string name) where T : Component => Find(name).GetComponent<T>();

        public static string Text(string name) => Get<UILabel>(name).text;

        /// <summary>The draw-server stand-in on a free port, the game pointed at it by http_proxy.</summary>
        public static DrawServer.Server Server()
        {
            if (server == null)
            {
                server = new DrawServer.Server();
                server.Start(0);
            }
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
            return server;
        }

        /// <summary>A 2048x2048 picture of a few colours, written once as the user's PNG.</summary>
        static string Picture()
        {
            if (picture != null) return picture;
            Texture2D texture = new Texture2D(2048, 2048);
            Color[] pixels = new Color[2048 * 2048];
            for (int i = 0; i < pixels.Length; i++)
            {
                int x = i % 2048, y = i / 2048;
                pixels[i] = x < 1024 ? Color.white : y < 544 ? new Color(1f, 0f, 0f) : new Color(0f, 0f, 1f);
            }
            texture.SetPixels(pixels);
            picture = Path.Combine(Directory.CreateTempSubdirectory("picture").FullName, "picture.png");
            File.WriteAllBytes(picture, texture.EncodeToPNG());
            return picture;
        }
    }
}
