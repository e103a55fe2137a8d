// Stand-in for the Unity engine: Resources. Text assets come from <data>/Resources/<path>.(txt|json|bytes|xml|tmx)
// (EngineSettings.DataDir); art (Sprite, Texture2D, AudioClip, Font, Material, RuntimeAnimatorController) is a blank
// placeholder named as asked; a GameObject is the prefab that the host holds for that path (StandInPrefabs:
// path -> a template from EngineLoop.Prefab, set by the host's SceneRoots.Install), and any other (or an
// untyped load of anything that is not a text file) loads as null, as a missing asset does.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".tmx", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static readonly System.Collections.Generic.Dictionary<string, GameObject> StandInPrefabs = new System.Collections.Generic.Dictionary<string, GameObject>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (systemTypeInstance == null) throw new NullReferenceException("The type is null");
            GameObject prefab;
            if (StandInPrefabs.TryGetValue(path, out prefab) && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
                return prefab;
            string name = Path.GetFileName(path.TrimEnd('/'));
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadText(path, name);
                if (text != null) return text;
            }
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(TextAsset))
                return null;
            return CreatePlaceholder(systemTypeInstance, name);
        }

        static TextAsset LoadText(string path, string name)
        {
            string root = Path.Combine(EngineSettings.DataDir, "Resources");
            foreach (string ext in TextExtensions)
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file)) return new TextAsset(name, File.ReadAllBytes(file));
            }
            return null;
        }

        /// <summary>A blank asset of an art type, named as given (also for asset bundles); null for other types.</summary>
        public static Object CreatePlaceholder(Type type, string name)
        {
            Object o;
            if (type == typeof(Sprite)) return Sprite.Placeholder(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(100, 100);
            else if (type == typeof(AudioClip)) o = new AudioClip();
            else if (type == typeof(Font)) o = new Font(name);
            else if (type == typeof(Material)) o = new Material(Shader.Find("Sprites/Default"));
            else if (type == typeof(RuntimeAnimatorController)) o = new RuntimeAnimatorController();
            else if (type == typeof(AnimationClip)) o = new AnimationClip();
            else return null;
            o.name = name;
            return o;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>Nothing is held in memory for an asset here, so there is nothing to free.</summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
