// Stand-in for the game engine (UnityEngine): Resources, loading assets from the folder
// Application.dataPath + "/Resources" by their path there without the extension (the file name
// compared ignoring case). What a file gives depends on the type asked for: a PNG a Texture2D, or
// a Sprite of the whole image; a WAV an AudioClip; a JSON file a ScriptableObject of the asked
// type filled by JsonUtility; any other file a TextAsset. Assets are named after their file.
// Missing art (a Sprite or texture named by the path) gives a blank placeholder, anything else
// missing null, as does a path that names no asset (empty, or ending in '/'). A loaded asset is
// kept and given again until UnloadAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (_loaded.TryGetValue(key, out asset) && asset != null) return asset;
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string folder = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (Directory.Exists(folder))
                asset = Directory.GetFiles(folder)
                    .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                    .Select(f => Assets.Make(Path.GetFileNameWithoutExtension(f), Path.GetExtension(f), File.ReadAllBytes(f), systemTypeInstance))
                    .FirstOrDefault(a => a != null);
            if (asset == null && name.Length > 0) asset = Assets.Placeholder(name, systemTypeInstance);
            if (asset != null) _loaded[key] = asset;
            return asset;
        }

        /// <summary>Loaded again from its file when next asked for.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in _loaded.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList()) _loaded.Remove(key);
        }

        /// <summary>Objects of every scene, inactive ones too, and the loaded assets.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Engine.AllObjects(type, true).Concat(_loaded.Values.Where(a => a != null && type.IsInstanceOfType(a))).Distinct().ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
    }

    /// <summary>Makes assets from files, for Resources and AssetBundle.</summary>
    internal static class Assets
    {
        /// <summary>The asset of the type that the file's bytes give, or null when they give none.</summary>
        internal static Object Make(string name, string extension, byte[] data, Type type)
        {
            extension = extension.ToLowerInvariant();
            if (extension == ".png")
            {
                if (type != typeof(Sprite) && !type.IsAssignableFrom(typeof(Texture2D))) return null;
                var texture = new Texture2D(2, 2) { name = name };
                if (!texture.LoadImage(data)) return null;
                return type == typeof(Sprite) ? ToSprite(texture) : texture;
            }
            if (extension == ".wav")
            {
                AudioClip clip = type.IsAssignableFrom(typeof(AudioClip)) ? AudioClip.FromWav(name, data) : null;
                return clip != null && clip.loadState == AudioDataLoadState.Loaded ? clip : null;
            }
            if (extension == ".json" && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(new TextAsset(data).text, so);
                so.name = name;
                return so;
            }
            return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(data) { name = name } : null;
        }

        /// <summary>A blank texture or sprite for missing art; null for other types.</summary>
        internal static Object Placeholder(string name, Type type)
        {
            if (type != typeof(Sprite) && type != typeof(Texture2D) && type != typeof(Texture)) return null;
            var texture = new Texture2D(2, 2) { name = name };
            return type == typeof(Sprite) ? ToSprite(texture) : texture;
        }

        private static Sprite ToSprite(Texture2D texture)
        {
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprite.name = texture.name;
            return sprite;
        }
    }
}
