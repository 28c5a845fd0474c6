// Stand-in for the game engine (UnityEngine): Resources, loading assets from the folder
// Application.dataPath + "/Resources" by their path there without the extension (the file name
// compared ignoring case). The types asked for are these: a Sprite is a PNG's whole image, an
// AudioClip a WAV file, a ScriptableObject a JSON file filled by JsonUtility. Assets are named
// after their file. A missing Sprite gives a blank placeholder, anything else missing null, as
// does a path that names no asset (empty, or ending in '/'). A loaded asset is kept and given
// again until UnloadAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string key = typeof(T).FullName + ":" + full;
            Object asset;
            if (_loaded.TryGetValue(key, out asset) && asset != null) return (T)asset;
            string folder = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (Directory.Exists(folder))
                asset = Directory.GetFiles(folder)
                    .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                    .Select(f => Assets.Make(Path.GetFileNameWithoutExtension(f), Path.GetExtension(f), File.ReadAllBytes(f), typeof(T)))
                    .FirstOrDefault(a => a != null);
            if (asset == null && name.Length > 0) asset = Assets.Placeholder(name, typeof(T));
            if (asset != null) _loaded[key] = asset;
            return (T)asset;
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
            if (extension == ".png" && type == typeof(Sprite))
            {
                var texture = new Texture2D(2, 2) { name = name };
                return texture.LoadImage(data) ? ToSprite(texture) : null;
            }
            if (extension == ".wav" && type == typeof(AudioClip))
            {
                AudioClip clip = AudioClip.FromWav(name, data);
                return clip.loadState == AudioDataLoadState.Loaded ? clip : null;
            }
            if (extension == ".json" && typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(Encoding.UTF8.GetString(data).TrimStart('\uFEFF'), so);
                so.name = name;
                return so;
            }
            return null;
        }

        /// <summary>A blank sprite for missing art; null for other types.</summary>
        internal static Object Placeholder(string name, Type type)
        {
            return type == typeof(Sprite) ? ToSprite(new Texture2D(2, 2) { name = name }) : null;
        }

        private static Sprite ToSprite(Texture2D texture)
        {
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprite.name = texture.name;
            return sprite;
        }
    }
}
