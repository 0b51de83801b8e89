// Stand-in for the Unity engine's PlayerPrefs, Resources and TextAsset, written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>Kept in PlayerPrefs.json in the data folder (RUMMY_DATA_DIR); written through on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.DataDir, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                string path = FilePath;
                if (prefs != null && loadedFrom == path) return prefs;
                prefs = new Dictionary<string, object>();
                loadedFrom = path;
                if (File.Exists(path))
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            prefs[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
                return prefs;
            }
        }

        /// <summary>Stand-in only: forgets what is in memory, so the next call reads the file again (an app restart).</summary>
        public static void Reload() => prefs = null;

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }
        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }

        public static void Save()
        {
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream))
            {
                w.WriteStartObject();
                foreach (var p in Prefs)
                    if (p.Value is int i) w.WriteNumber(p.Key, i); else w.WriteString(p.Key, (string)p.Value);
                w.WriteEndObject();
            }
            File.WriteAllBytes(FilePath, stream.ToArray());
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] content;
        public TextAsset(string text) { content = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { content = bytes; }
        public byte[] bytes => content;
        public string text => new UTF8Encoding(false).GetString(content).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    /// <summary>Assets are the files under "Resources" next to the running assembly (the game's src/Resources):
    /// image files are textures and sprites, every other file a TextAsset. Paths have no extension.</summary>
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        static bool IsImage(string file) => new[] { ".png", ".jpg", ".jpeg" }.Contains(Path.GetExtension(file).ToLowerInvariant());

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path)), name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, name + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal).Select(f => Asset<T>(f)).FirstOrDefault(a => a != null);
        }

        /// <summary>Every asset of type T in the folder at path (subfolders too), in natural name order
        /// (card_2 before card_10); or the asset at path if it is a file.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) { T one = Load<T>(path); return one != null ? new[] { one } : new T[0]; }
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
                .OrderBy(f => NaturalKey(Path.GetFileNameWithoutExtension(f)), StringComparer.Ordinal)
                .Select(f => Asset<T>(f)).Where(a => a != null).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

        static string NaturalKey(string name) => Regex.Replace(name, @"\d+", m => m.Value.PadLeft(12, '0'));

        /// <summary>The file as a T (one object per file and type, as Unity returns the same asset each time), or null.</summary>
        static T Asset<T>(string file) where T : Object
        {
            Type type = typeof(T);
            if (loaded.TryGetValue((file, type), out Object cached)) return (T)cached;
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset = null;
            if (!IsImage(file))
            {
                if (type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            else if (type == typeof(Sprite))
            {
                Texture2D tex = Asset<Texture2D>(file);
                if (tex != null) asset = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                if (asset != null) asset.name = name;
            }
            else if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                var tex = new Texture2D(2, 2) { name = name };
                if (tex.LoadImage(File.ReadAllBytes(file))) asset = tex;
            }
            loaded[(file, type)] = asset;
            return (T)asset;
        }
    }
}
