// Stand-in for the Unity engine (Application, SystemLanguage) — not the real thing; see README.md.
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

    /// <summary>
    /// Settings read from the environment on first use (UNITY_PERSISTENT_DATA_PATH, UNITY_APP_VERSION,
    /// UNITY_SYSTEM_LANGUAGE) with plain defaults; the setters are for the host and tests.
    /// </summary>
    public static class Application
    {
        static string dataPath, appVersion;
        static SystemLanguage? language;

        /// <summary>Host entry: every URL OpenURL was given.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(dataPath))
                    {
                        string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        dataPath = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, "Assembly-CSharp");
                    }
                }
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static string version
        {
            get
            {
                if (appVersion == null)
                {
                    appVersion = Environment.GetEnvironmentVariable("UNITY_APP_VERSION");
                    if (string.IsNullOrEmpty(appVersion)) appVersion = "1.0";
                }
                return appVersion;
            }
            set { appVersion = value; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                if (language == null)
                {
                    SystemLanguage parsed;
                    language = Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE"), true, out parsed) ? parsed : SystemLanguage.English;
                }
                return language.Value;
            }
            set { language = value; }
        }

        /// <summary>Prints the URL ("[url] ...") and keeps it in OpenedURLs.</summary>
        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("[url] " + url);
        }
    }
}
