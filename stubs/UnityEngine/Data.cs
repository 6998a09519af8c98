// Stand-in for the Unity engine API: PlayerPrefs (kept in a file under persistentDataPath), Resources (what the
// app's start registers, else files under dataPath/Resources) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] data) { this.data = data; }

        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    // Each value is one line "key<TAB>type<TAB>value" (tabs, newlines and backslashes escaped), written on every change.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static bool loaded;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s) => System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value);

        internal static void Reload()
        {
            lock (values)
            {
                loaded = true;
                values.Clear();
                if (!File.Exists(FilePath))
                    return;
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3)
                        continue;
                    string v = Unescape(p[2]);
                    values[Unescape(p[0])] = p[1] == "int" ? int.Parse(v) : p[1] == "float" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                }
            }
        }

        static void Load()
        {
            if (!loaded)
                Reload();
        }

        public static void Save()
        {
            Load();
            lock (values)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, values.Select(p => Escape(p.Key) + "\t" + (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t"
                    + Escape(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
            }
        }

        /// <summary>
        /// Each change writes the whole file at once, while Unity keeps changes in memory until
        /// Save is called or the app quits.
        /// </summary>
        static void Set(string key, object value)
        {
            Load();
            lock (values)
                values[key] = value;
            Save();
        }

        static T Get<T>(string key, T defaultValue)
        {
            Load();
            lock (values)
                return values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);

        public static bool HasKey(string key)
        {
            Load();
            lock (values)
                return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Load();
            lock (values)
                values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            lock (values)
                values.Clear();
            Save();
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        // Null when nothing of that type is registered or found under that path.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (registered.TryGetValue(path, out Object asset) && asset && systemTypeInstance.IsInstanceOfType(asset))
                return asset;
            string basePath = Path.Combine(Application.dataPath, "Resources", path);
            string file(string[] extensions) => extensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
            string name = Path.GetFileName(path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && file(textExtensions) is string text)
                return new TextAsset(File.ReadAllBytes(text)) { name = name };
            if (file(imageExtensions) is string image)
            {
                var texture = new Texture2D(2, 2) { name = name };
                if (texture.LoadImage(File.ReadAllBytes(image)))
                {
                    if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
                        return texture;
                    if (systemTypeInstance == typeof(Sprite))
                        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(AudioClip)) && File.Exists(basePath + ".wav"))
                return AudioClip.FromWav(name, File.ReadAllBytes(basePath + ".wav"));
            return null;
        }

        /// <summary>
        /// The body is empty, so nothing is freed, whereas Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// Nothing is unloaded here; Unity releases assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
