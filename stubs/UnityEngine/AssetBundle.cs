// Stand-in for the game engine (UnityEngine): asset bundles read from files on disk. A bundle file
// here is a zip archive whose entries are its assets. An asset is found by its entry's path or by
// its file name without extension, either ignoring case, and made from the entry's bytes as
// Resources makes it from a file (a PNG gives a Sprite, a WAV an AudioClip, JSON a
// ScriptableObject); an entry named AssetBundleManifest (any extension) gives the manifest. A file
// that is missing or not a zip archive gives no bundle (null) and an error in
// the log. The asynchronous loads finish over the next frames. Unload(true) destroys the assets
// loaded from the bundle; the bundle itself is gone after Unload.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private const int LoadFrames = 2;
        private readonly Dictionary<string, byte[]> _entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        private static AssetBundle LoadFromFile(string path)
        {
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(path))
                    foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name.Length > 0))
                        using (Stream s = entry.Open())
                        {
                            var bytes = new MemoryStream();
                            s.CopyTo(bytes);
                            bundle._entries[entry.FullName] = bytes.ToArray();
                        }
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            int frames = 0;
            Pending.Add(() =>
            {
                if (++frames < LoadFrames)
                {
                    request.progress = (float)frames / LoadFrames;
                    return false;
                }
                request.assetBundle = LoadFromFile(path);
                request.progress = 1f;
                request.isDone = true;
                return true;
            });
            return request;
        }

        /// <summary>The same asset for the same name and type until the bundle is unloaded; null when there is none.</summary>
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        private Object LoadAsset(string name, Type type)
        {
            string key = type.FullName + ":" + name;
            Object asset;
            if (_assets.TryGetValue(key, out asset)) return asset;
            KeyValuePair<string, byte[]> entry = _entries.FirstOrDefault(e => string.Equals(e.Key, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(e.Key), name, StringComparison.OrdinalIgnoreCase));
            if (entry.Key == null) return null;
            string assetName = Path.GetFileNameWithoutExtension(entry.Key);
            asset = type == typeof(AssetBundleManifest) ? new AssetBundleManifest { name = assetName } : Assets.Make(assetName, Path.GetExtension(entry.Key), entry.Value, type);
            if (asset != null) _assets[key] = asset;
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var request = new AssetBundleRequest();
            Pending.Add(() =>
            {
                request.asset = LoadAsset(name, typeof(T));
                request.progress = 1f;
                request.isDone = true;
                return true;
            });
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object asset in _assets.Values) DestroyImmediate(asset);
            _assets.Clear();
            _entries.Clear();
            DestroyImmediate(this);
        }
    }

    public class AssetBundleManifest : Object { }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
