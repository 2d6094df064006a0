// Stand-in for the Unity engine (Application, SystemLanguage, RuntimePlatform) — not the real thing; see README.md.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    /// <summary>
    /// Settings from the environment (UNITY_PERSISTENT_DATA_PATH, UNITY_APP_VERSION,
    /// UNITY_SYSTEM_LANGUAGE, UNITY_PLATFORM) with plain defaults; the setters are for the host and tests.
    /// </summary>
    public static class Application
    {
        /// <summary>Host entry: every URL OpenURL was given.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static string persistentDataPath { get; set; } = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Assembly-CSharp");

        public static string version { get; set; } = Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0";

        public static SystemLanguage systemLanguage { get; set; } =
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE"), true, out SystemLanguage language) ? language : SystemLanguage.English;

        public static RuntimePlatform platform { get; set; } =
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), true, out RuntimePlatform value) ? value : RuntimePlatform.Android;

        /// <summary>Prints the URL ("[url] ...") and keeps it in OpenedURLs.</summary>
        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("[url] " + url);
        }
    }
}
