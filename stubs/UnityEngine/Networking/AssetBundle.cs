// Stand-in for the Unity engine: AssetBundle (UnityEngine). There is no bundle file format: a bundle is
// a set of named assets that the game-server stand-in serves (UnityWebRequestAssetBundle) or that lies
// in a local file (AssetBundle.LoadFromFile), in this WIRE FORMAT (UTF-8 JSON):
//
//   {"name": "<bundle>", "assets": {"<assetName>": <value>, ...}}
//
//   <value> a string       -> a text asset: TextAsset with that text (.txt/.json/.xml/.tmx/... content)
//   <value> null           -> art: a blank placeholder named as the asset. Its type comes from the asset
//                             name's extension when there is one (.png/.jpg/.psd/.tga: Texture2D with a
//                             Sprite sub-asset; .controller: RuntimeAnimatorController; .wav/.mp3/.ogg:
//                             AudioClip; .mat: Material; .ttf/.otf: Font; .prefab: GameObject); without
//                             an extension it is whatever art type is asked for (Sprite, Texture2D,
//                             Texture, AudioClip, RuntimeAnimatorController, Material, Font).
//   <value> ["a","b",...]  -> a sliced sprite sheet: a Texture2D whose Sprite sub-assets are named
//                             "a", "b", ... (LoadAssetWithSubAssets<Sprite>(sheet) gives them in order).
//
// Asset names are matched case-insensitively, with or without their extension; an Object's name is the
// asset name without extension. A GameObject asset (".prefab") loads as null because no prefabs exist,
// unless the host or a test set AssetBundle.StandInPrefabBuilder (stand-in only), which is asked once per
// bundle and asset. A bundle that is not in this format loads as null (as a corrupt bundle does).
// Repeated loads of an asset give the same object; Unload(true) destroys what was loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        /// <summary>Stand-in only: builds the GameObject asset (bundle name, asset name) or returns null.</summary>
        public static Func<string, string, GameObject> StandInPrefabBuilder;

        private enum Kind { Text, AnyArt, Texture, Controller, Audio, Material, Font, Prefab }

        private sealed class Entry
        {
            public string fullName;   // as given, with extension
            public string baseName;   // without extension: the Object's name
            public Kind kind;
            public string text;
            public string[] subSprites; // sliced sheet, or null
        }

        private readonly List<Entry> m_Entries = new List<Entry>();
        private readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
        private readonly List<Object> m_AllLoaded = new List<Object>();

        private AssetBundle() { }

        // ---- loading a bundle ----

        internal static AssetBundle FromBytes(byte[] data, string source)
        {
            if (data == null || data.Length == 0) return null;
            try
            {
                using (var doc = JsonDocument.Parse(data))
                {
                    var root = doc.RootElement;
                    if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("assets", out var assets) || assets.ValueKind != JsonValueKind.Object)
                        throw new FormatException("no \"assets\" object");
                    var b = new AssetBundle();
                    b.name = root.TryGetProperty("name", out var n) && n.ValueKind == JsonValueKind.String ? n.GetString() : Path.GetFileNameWithoutExtension(source ?? "");
                    foreach (var p in assets.EnumerateObject())
                    {
                        var e = new Entry { fullName = p.Name, baseName = StripExt(p.Name) };
                        string ext = Path.GetExtension(p.Name).ToLowerInvariant();
                        switch (p.Value.ValueKind)
                        {
                            case JsonValueKind.String: e.kind = Kind.Text; e.text = p.Value.GetString(); break;
                            case JsonValueKind.Array:
                                e.kind = Kind.Texture;
                                e.subSprites = p.Value.EnumerateArray().Select(x => x.ValueKind == JsonValueKind.String ? x.GetString() : x.ToString()).ToArray();
                                break;
                            default: e.kind = KindOfExt(ext); break;
                        }
                        b.m_Entries.Add(e);
                    }
                    return b;
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is InvalidOperationException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle '" + source + "'. (" + ex.Message + ")");
                return null;
            }
        }

        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path, crc, 0);
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return FromBytes(File.ReadAllBytes(path), path);
        }

        public static AssetBundle LoadFromMemory(byte[] binary) => FromBytes(binary, "memory");

        // ---- what is in it ----

        private static string StripExt(string s)
        {
            string ext = Path.GetExtension(s);
            string noExt = string.IsNullOrEmpty(ext) ? s : s.Substring(0, s.Length - ext.Length);
            int slash = noExt.LastIndexOf('/');
            return slash >= 0 ? noExt.Substring(slash + 1) : noExt;
        }

        private static Kind KindOfExt(string ext)
        {
            switch (ext)
            {
                case ".png": case ".jpg": case ".jpeg": case ".psd": case ".tga": case ".bmp": case ".gif": return Kind.Texture;
                case ".controller": case ".overridecontroller": return Kind.Controller;
                case ".wav": case ".mp3": case ".ogg": case ".aif": case ".aiff": return Kind.Audio;
                case ".mat": return Kind.Material;
                case ".ttf": case ".otf": case ".fontsettings": return Kind.Font;
                case ".prefab": return Kind.Prefab;
                default: return Kind.AnyArt;
            }
        }

        private Entry Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return m_Entries.FirstOrDefault(e => string.Equals(e.fullName, name, StringComparison.OrdinalIgnoreCase))
                ?? m_Entries.FirstOrDefault(e => string.Equals(e.baseName, StripExt(name), StringComparison.OrdinalIgnoreCase));
        }

        private static readonly Type[] s_ArtTypes = { typeof(Sprite), typeof(Texture2D), typeof(AudioClip), typeof(RuntimeAnimatorController), typeof(Material), typeof(Font) };

        // The concrete type an entry gives when `asked` is requested, or null when it cannot give it.
        private static Type Gives(Entry e, Type asked)
        {
            switch (e.kind)
            {
                case Kind.Text: return asked.IsAssignableFrom(typeof(TextAsset)) ? typeof(TextAsset) : null;
                case Kind.Prefab: return asked.IsAssignableFrom(typeof(GameObject)) ? typeof(GameObject) : null;
                case Kind.Texture:
                    if (asked.IsAssignableFrom(typeof(Texture2D))) return typeof(Texture2D);
                    return asked == typeof(Sprite) ? typeof(Sprite) : null;
                case Kind.Controller: return asked.IsAssignableFrom(typeof(RuntimeAnimatorController)) ? typeof(RuntimeAnimatorController) : null;
                case Kind.Audio: return asked.IsAssignableFrom(typeof(AudioClip)) ? typeof(AudioClip) : null;
                case Kind.Material: return asked.IsAssignableFrom(typeof(Material)) ? typeof(Material) : null;
                case Kind.Font: return asked.IsAssignableFrom(typeof(Font)) ? typeof(Font) : null;
                default: // any art
                    if (asked == typeof(Object)) return typeof(Texture2D);
                    foreach (var t in s_ArtTypes) if (asked.IsAssignableFrom(t)) return t;
                    return null;
            }
        }

        private Object Get(Entry e, Type concrete, string objName)
        {
            string key = concrete.FullName + "|" + e.fullName + "|" + objName;
            if (m_Loaded.TryGetValue(key, out var o)) return o;
            if (concrete == typeof(TextAsset)) o = new TextAsset(e.text ?? "");
            else if (concrete == typeof(GameObject)) o = StandInPrefabBuilder?.Invoke(name, e.baseName);
            else o = Resources.CreatePlaceholder(concrete, objName);
            if (o is object)
            {
                o.name = objName;
                m_AllLoaded.Add(o);
            }
            m_Loaded[key] = o;
            return o;
        }

        // Every object entry e gives for `asked`: the main asset, or the sprites of a sheet.
        private IEnumerable<Object> All(Entry e, Type asked, bool withSubAssets)
        {
            var t = Gives(e, asked);
            if (t == null) yield break;
            if (t == typeof(Sprite) && e.subSprites != null)
            {
                foreach (var s in e.subSprites) yield return Get(e, typeof(Sprite), s);
                yield break;
            }
            var main = Get(e, t, e.baseName);
            if (main is object) yield return main;
            if (withSubAssets && t == typeof(Texture2D) && e.subSprites != null && asked.IsAssignableFrom(typeof(Sprite)))
                foreach (var s in e.subSprites) yield return Get(e, typeof(Sprite), s);
        }

        // ---- the engine's members ----

        public bool isStreamedSceneAssetBundle => false;

        public bool Contains(string name) => Find(name) != null;

        public string[] GetAllAssetNames() => m_Entries.Select(e => e.fullName.ToLowerInvariant()).ToArray();
        public string[] GetAllScenePaths() => new string[0];

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (type == null) throw new NullReferenceException("The input type cannot be null.");
            var e = Find(name);
            if (e == null) return null;
            return All(e, type, false).FirstOrDefault();
        }

        public Object[] LoadAssetWithSubAssets(string name) => LoadAssetWithSubAssets(name, typeof(Object));
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object => LoadAssetWithSubAssets(name, typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAssetWithSubAssets(string name, Type type)
        {
            var e = Find(name);
            if (e == null) return new Object[0];
            return All(e, type, true).ToArray();
        }

        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets(Type type) => m_Entries.SelectMany(e => All(e, type, true)).ToArray();

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var o in m_AllLoaded)
                    if (o != null && !(o is GameObject)) DestroyImmediate(o);
            m_AllLoaded.Clear();
            m_Loaded.Clear();
            m_Entries.Clear();
            DestroyImmediate(this);
        }
    }
}
