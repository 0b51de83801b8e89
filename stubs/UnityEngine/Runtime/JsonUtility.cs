// Stand-in for the Unity engine's JsonUtility, written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Unity's serializer rules: the public and [SerializeField] fields (not static, readonly, const or
    /// [NonSerialized]; no properties, no dictionaries) of the object, of nested [Serializable] classes and structs,
    /// and arrays and lists of them; enums as numbers; a null nested class is written and read as a new instance,
    /// a null string as "", a null array or list as []. Keys missing from the JSON leave the field as constructed.</summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            if (typeof(T).IsAbstract || typeof(Object).IsAssignableFrom(typeof(T)))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            object target = Activator.CreateInstance(typeof(T), true);
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                ReadObject(doc.RootElement, target, 0);
            }
            return (T)target;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && Supported(f.FieldType));
        }

        /// <summary>
        /// Types deriving from UnityEngine.Object never count as composite here, so a field, array
        /// or list holding such references is left out of the JSON entirely in this stub, unlike
        /// Unity, which writes each reference as an object carrying its instance ID.
        /// </summary>
        static bool IsComposite(Type t) => !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !(t.Namespace ?? "").StartsWith("System") && !typeof(Object).IsAssignableFrom(t)
            && (t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && t.Namespace == "UnityEngine")
            && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);

        static Type ElementType(Type t) => t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Single(Type t) => t == typeof(string) || t.IsEnum || t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr) || IsComposite(t);
        static bool Supported(Type t) => Single(t) || ElementType(t) is Type e && Single(e);

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.FieldType, f.GetValue(obj), depth + 1);
                }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object value, int depth)
        {
            Type element = ElementType(t);
            if (element != null)
            {
                w.WriteStartArray();
                if (value != null) foreach (object item in (IEnumerable)value) WriteValue(w, element, item, depth);
                w.WriteEndArray();
            }
            else if (t == typeof(string)) w.WriteStringValue((string)value ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)value);
            else if (t == typeof(float)) w.WriteNumberValue((float)value);
            else if (t == typeof(double)) w.WriteNumberValue((double)value);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)value);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(value));
            else WriteObject(w, value ?? Activator.CreateInstance(t, true), depth);
        }

        static void ReadObject(JsonElement json, object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty(f.Name, out JsonElement e)) f.SetValue(target, ReadValue(e, f.FieldType, f.GetValue(target), depth + 1));
                else if (f.GetValue(target) == null && IsComposite(f.FieldType)) f.SetValue(target, ReadValue(default, f.FieldType, null, depth + 1));
            }
        }

        /// <summary>The value of e as type t; current when e does not fit t.</summary>
        static object ReadValue(JsonElement e, Type t, object current, int depth)
        {
            JsonValueKind kind = e.ValueKind;
            Type element = ElementType(t);
            if (element != null)
            {
                var items = new List<object>();
                if (kind == JsonValueKind.Array) foreach (JsonElement item in e.EnumerateArray()) items.Add(ReadValue(item, element, null, depth));
                else if (kind != JsonValueKind.Null) return current;
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (t == typeof(string))
                return kind == JsonValueKind.String ? e.GetString() : kind == JsonValueKind.Null ? "" : kind == JsonValueKind.Undefined ? current : e.GetRawText();
            if (t == typeof(bool))
                return kind == JsonValueKind.True || kind == JsonValueKind.False ? kind == JsonValueKind.True
                    : kind == JsonValueKind.Number ? e.GetDouble() != 0 : current ?? false;
            if (t.IsEnum || t.IsPrimitive)
            {
                if (kind != JsonValueKind.Number) return current ?? Activator.CreateInstance(t);
                if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(e.GetDouble(), t);
                long n = e.TryGetInt64(out long l) ? l : (long)e.GetDouble();
                return t.IsEnum ? Enum.ToObject(t, n) : t == typeof(ulong) && e.TryGetUInt64(out ulong u) ? u : Convert.ChangeType(n, t);
            }
            object obj = current ?? Activator.CreateInstance(t, true);
            if (depth <= MaxDepth) ReadObject(e, obj, depth);
            return obj;
        }
    }
}
