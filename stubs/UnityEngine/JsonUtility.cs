// Stand-in for the Unity engine (JsonUtility) — not the real thing; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Public and [SerializeField] instance fields of [Serializable] types (the top object may be any
    /// class or struct): numbers, bools, strings, enums (as ints), engine structs (Color, Vector2...),
    /// nested types, arrays and List&lt;T&gt;. Objects are made without calling their constructors, so
    /// fields missing from the JSON stay zero/null. Bad JSON throws ArgumentException.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, obj.GetType(), prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? RuntimeHelpers.GetUninitializedObject(type) : null;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                return ReadObject(doc.RootElement, type);
            }
        }

        // ---- which fields

        static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> result = new List<FieldInfo>();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (Supported(f.FieldType)) result.Add(f);
                }
            return result;
        }

        static bool IsSimple(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string); }

        static bool IsEngineStruct(Type t) { return t.IsValueType && t.Namespace == "UnityEngine"; }

        static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool Supported(Type t)
        {
            if (IsSimple(t) || IsEngineStruct(t)) return true;
            Type element = ElementType(t);
            if (element != null) return ElementType(element) == null && Supported(element);
            string ns = t.Namespace ?? "";
            if (typeof(Object).IsAssignableFrom(t) || ns == "System" || ns.StartsWith("System.")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface;
        }

        // ---- writing

        static void WriteObject(StringBuilder sb, object obj, Type type, bool pretty, int depth)
        {
            List<FieldInfo> fields = Fields(type);
            sb.Append('{');
            for (int i = 0; i < fields.Count; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, pretty, depth + 1);
                WriteString(sb, fields[i].Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, fields[i].GetValue(obj), fields[i].FieldType, pretty, depth + 1);
            }
            if (fields.Count > 0) NewLine(sb, pretty, depth);
            sb.Append('}');
        }

        static void NewLine(StringBuilder sb, bool pretty, int depth)
        {
            if (pretty) sb.Append('\n').Append(' ', depth * 4);
        }

        static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
        {
            if (type == typeof(string)) { WriteString(sb, (string)value ?? ""); return; }
            if (type == typeof(bool)) { sb.Append((bool)value ? "true" : "false"); return; }
            if (type == typeof(char)) { sb.Append((int)(char)value); return; }
            if (type.IsEnum) { sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture)); return; }
            if (type == typeof(float)) { sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (type == typeof(double)) { sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (type.IsPrimitive) { sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
            Type element = ElementType(type);
            if (element != null)
            {
                sb.Append('[');
                int n = 0;
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                    {
                        if (n++ > 0) sb.Append(',');
                        NewLine(sb, pretty, depth + 1);
                        WriteValue(sb, item, element, pretty, depth + 1);
                    }
                if (n > 0) NewLine(sb, pretty, depth);
                sb.Append(']');
                return;
            }
            // A missing nested object is written as one with default fields.
            WriteObject(sb, value ?? RuntimeHelpers.GetUninitializedObject(type), type, pretty, depth);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- reading

        static object ReadObject(JsonElement json, Type type)
        {
            object obj = RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo f in Fields(type))
            {
                JsonElement value;
                if (!json.TryGetProperty(f.Name, out value)) continue;
                object read;
                if (Read(value, f.FieldType, out read)) f.SetValue(obj, read);
            }
            return obj;
        }

        /// <summary>False when the JSON value does not fit the type (the field keeps its default).</summary>
        static bool Read(JsonElement json, Type type, out object result)
        {
            result = null;
            JsonValueKind kind = json.ValueKind;
            if (kind == JsonValueKind.Null) return !type.IsValueType;
            if (type == typeof(string))
            {
                if (kind != JsonValueKind.String) return false;
                result = json.GetString();
                return true;
            }
            if (type == typeof(bool))
            {
                if (kind == JsonValueKind.True || kind == JsonValueKind.False) { result = kind == JsonValueKind.True; return true; }
                if (kind == JsonValueKind.Number) { result = json.GetDouble() != 0; return true; }
                return false;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                if (kind != JsonValueKind.Number) return false;
                if (type == typeof(float)) result = (float)json.GetDouble();
                else if (type == typeof(double)) result = json.GetDouble();
                else
                {
                    long whole;
                    if (!json.TryGetInt64(out whole)) whole = (long)Math.Truncate(json.GetDouble());
                    result = type.IsEnum ? Enum.ToObject(type, whole)
                        : type == typeof(char) ? (char)whole
                        : Convert.ChangeType(whole, type, CultureInfo.InvariantCulture);
                }
                return true;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                if (kind != JsonValueKind.Array) return false;
                List<object> items = new List<object>();
                foreach (JsonElement item in json.EnumerateArray())
                {
                    object read;
                    if (!Read(item, element, out read)) read = element.IsValueType ? RuntimeHelpers.GetUninitializedObject(element) : null;
                    items.Add(read);
                }
                IList list;
                if (type.IsArray) list = Array.CreateInstance(element, items.Count);
                else list = (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (type.IsArray) list[i] = items[i];
                    else list.Add(items[i]);
                }
                result = list;
                return true;
            }
            if (kind != JsonValueKind.Object) return false;
            result = ReadObject(json, type);
            return true;
        }
    }
}
