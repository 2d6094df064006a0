// Stand-in for the Unity engine (PlayerPrefs) — not the real thing; see README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Values kept in FilePath (a JSON object under Application.persistentDataPath), written on every
    /// change. The file is read on first use (and after Reload).
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static readonly JsonSerializerOptions readable = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>Host entry: the file the values live in.</summary>
        public static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        /// <summary>Host entry: forgets the values in memory; the next call reads the file again.</summary>
        public static void Reload() { values = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) Load();
                return values;
            }
        }

        /// <summary>
        /// The values come from a single JSON file under Application.persistentDataPath, whereas
        /// Unity keeps them in a platform store such as the Windows registry or a macOS plist.
        /// </summary>
        static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    if (p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
                    else if (p.Value.TryGetInt32(out int i) && !p.Value.GetRawText().Contains(".")) values[p.Name] = i;
                    else values[p.Name] = (float)p.Value.GetDouble();
                }
        }

        static void Save()
        {
            StringBuilder sb = new StringBuilder("{");
            foreach (KeyValuePair<string, object> kv in Values)
            {
                sb.Append(sb.Length > 1 ? ",\n  " : "\n  ").Append(JsonSerializer.Serialize(kv.Key, readable)).Append(": ");
                if (kv.Value is string s) sb.Append(JsonSerializer.Serialize(s, readable));
                else if (kv.Value is int i) sb.Append(i.ToString(CultureInfo.InvariantCulture));
                else
                {
                    // Floats always carry a point, so they read back as floats.
                    string f = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture);
                    sb.Append(f.Contains(".") || f.Contains("E") ? f : f + ".0");
                }
            }
            sb.Append("\n}\n");
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, sb.ToString());
        }

        /// <summary>
        /// Every set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save is called or the application quits, and this stub offers no public
        /// Save.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }

        static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T t ? t : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }
}
