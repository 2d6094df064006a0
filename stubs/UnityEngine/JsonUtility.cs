// Stand-in for the Unity engine (JsonUtility) — not the real thing; see README.md.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Public instance fields: ints, floats, bools, strings, arrays and nested
    /// objects (Color too). Objects are made without calling their constructors, so fields missing
    /// from the JSON stay zero/null. Bad JSON throws.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string ToJson(object obj)
        {
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, obj.GetType());
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            using (JsonDocument doc = JsonDocument.Parse(json)) return (T)ReadObject(doc.RootElement, typeof(T));
        }

        static void WriteObject(StringBuilder sb, object obj, Type type)
        {
            string separator = "";
            sb.Append('{');
            // Only public instance fields are read and written here; Unity's JsonUtility also
            // serializes private fields marked [SerializeField] and skips public fields marked
            // [NonSerialized], and this stub checks neither attribute.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                sb.Append(separator).Append('"').Append(f.Name).Append("\":");
                WriteValue(sb, f.GetValue(obj), f.FieldType);
                separator = ",";
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object value, Type type)
        {
            // Any field type other than string, bool, float, int or an array is handled as a
            // nested object, whereas Unity's JsonUtility writes enums as numbers and List<T>
            // fields as JSON arrays.
            if (type == typeof(string)) sb.Append(JsonSerializer.Serialize((string)value ?? "", relaxed));
            else if (type == typeof(bool)) sb.Append((bool)value ? "true" : "false");
            else if (type == typeof(float)) sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(int)) sb.Append(((int)value).ToString(CultureInfo.InvariantCulture));
            else if (type.IsArray)
            {
                string separator = "";
                sb.Append('[');
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                    {
                        sb.Append(separator);
                        WriteValue(sb, item, type.GetElementType());
                        separator = ",";
                    }
                sb.Append(']');
            }
            // A missing nested object is written as one with default fields.
            else WriteObject(sb, value ?? RuntimeHelpers.GetUninitializedObject(type), type);
        }

        static object ReadObject(JsonElement json, Type type)
        {
            object obj = RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (json.TryGetProperty(f.Name, out JsonElement value)) f.SetValue(obj, Read(value, f.FieldType));
            return obj;
        }

        static object Read(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return json.GetString();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type == typeof(float)) return (float)json.GetDouble();
            if (type == typeof(int)) return json.GetInt32();
            if (!type.IsArray) return ReadObject(json, type);
            Array array = Array.CreateInstance(type.GetElementType(), json.GetArrayLength());
            int i = 0;
            foreach (JsonElement item in json.EnumerateArray()) array.SetValue(Read(item, type.GetElementType()), i++);
            return array;
        }
    }
}
