// Stand-in for the Unity engine: PlayerPrefs, kept in playerprefs.json in Application.persistentDataPath
// (EngineSettings.PersistentDataPath). Loaded lazily; each change is written through so it survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Nothing in this stub throws it; Unity throws it when the preferences cannot be saved, for
    /// example past the web player's storage limit.
    /// </summary>
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";
        static readonly object gate = new object();
        // key -> int, float or string; one value per key as in Unity
        static Dictionary<string, object> values;
        static string loadedFrom;
        static long loadedStamp;

        // the file's write time, so a file changed or removed by someone else (a test, another run) is read again
        static long Stamp(string path) => File.Exists(path) ? File.GetLastWriteTimeUtc(path).Ticks : 0;

        static string FilePath => Path.Combine(EngineSettings.PersistentDataPath, FileName);

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                long stamp = Stamp(path);
                if (values == null || loadedFrom != path || loadedStamp != stamp)
                {
                    values = Load(path);
                    loadedFrom = path;
                    loadedStamp = stamp;
                }
                return values;
            }
        }

        static Dictionary<string, object> Load(string path)
        {
            var d = new Dictionary<string, object>();
            if (!File.Exists(path)) return d;
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (var section in doc.RootElement.EnumerateObject())
                        foreach (var p in section.Value.EnumerateObject())
                        {
                            switch (section.Name)
                            {
                                case "int": d[p.Name] = p.Value.GetInt32(); break;
                                case "float": d[p.Name] = p.Value.GetSingle(); break;
                                case "string": d[p.Name] = p.Value.GetString(); break;
                            }
                        }
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
            return d;
        }

        static void Write()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var ms = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    w.WriteStartObject();
                    foreach (var (section, type) in new[] { ("int", typeof(int)), ("float", typeof(float)), ("string", typeof(string)) })
                    {
                        w.WriteStartObject(section);
                        foreach (var kv in values)
                        {
                            if (kv.Value.GetType() != type) continue;
                            if (kv.Value is int i) w.WriteNumber(kv.Key, i);
                            else if (kv.Value is float f) w.WriteNumber(kv.Key, f);
                            else w.WriteString(kv.Key, (string)kv.Value);
                        }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                string tmp = path + ".tmp";
                File.WriteAllBytes(tmp, ms.ToArray());
                File.Move(tmp, path, true);
                loadedStamp = Stamp(path);
            }
        }

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate) { Values[key] = value; Write(); }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate) { return key != null && Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static int GetInt(string key) => Get(key, 0);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static bool HasKey(string key) { lock (gate) return key != null && Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { if (key != null && Values.Remove(key)) Write(); } }
        public static void DeleteAll() { lock (gate) { Values.Clear(); Write(); } }
        /// <summary>
        /// Each change is already on disk here, so Save only writes the current values again; in
        /// Unity, changes reach disk on Save or when the application quits.
        /// </summary>
        public static void Save() { lock (gate) { _ = Values; Write(); } }
    }
}
