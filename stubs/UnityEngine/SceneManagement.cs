// Stand-in for the game engine (UnityEngine.SceneManagement): scenes by name. Scenes are not written
// here: the host registers a builder for each scene name (RegisterScene), and loading a scene calls
// it, with Awake and OnEnable of its objects run after the builder returns, as a scene load does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Each loaded scene is a SceneData record in _scenes, and a Scene value only wraps one,
    /// comparing by that reference. Build runs a registered builder with _building set to the new
    /// record, so SceneForNewObjects gives that record meanwhile, then marks it loaded; a Single
    /// load afterwards unloads every other scene and makes the new one active. LoadSceneAsync only
    /// queues an operation, which AdvanceLoading builds on a later frame once activation is
    /// allowed.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        public bool IsValid() { return data != null && !data.unloaded; }

        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return d == null ? new GameObject[0] : Engine.AllGameObjects().Where(g => g.transform.parent == null && g._scene.data == d).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return data == null ? 0 : data.GetHashCode(); }
    }

    internal class SceneData
    {
        internal string name;
        internal bool loaded, unloaded;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> _scenes = new List<SceneData>();
        private static readonly List<SceneLoadOperation> _loading = new List<SceneLoadOperation>();
        private static SceneData _active;
        private static SceneData _building;
        private static readonly SceneData _dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", loaded = true };

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() { Engine.BeforeFrame += AdvanceLoading; }

        /// <summary>The host's side: what loading the named scene builds, since scenes are not written.</summary>
        public static void RegisterScene(string sceneName, Action builder)
        {
            _builders[sceneName] = builder;
        }

        public static int sceneCount { get { return _scenes.Count; } }

        public static Scene GetActiveScene() { return new Scene(ActiveData()); }

        public static Scene GetSceneByName(string name) { return new Scene(_scenes.FirstOrDefault(s => s.name == name)); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded || !_scenes.Contains(scene.data)) return false;
            Scene previous = GetActiveScene();
            _active = scene.data;
            if (previous != scene) activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        /// <summary>Builds the scene at once (the engine does so at the next frame); Single replaces the others.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            SceneData data = Build(sceneName);
            if (mode == LoadSceneMode.Single) ReplaceOthers(data);
        }

        /// <summary>Loads over the next frames; with allowSceneActivation false it holds at 0.9 and
        /// isDone only once the scene has been built.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!_builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new SceneLoadOperation { sceneName = sceneName, mode = mode, startFrame = Time.frameCount };
            _loading.Add(op);
            return op;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(Scene scene) { return Unload(scene.data); }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            bool unloaded = Unload(_scenes.FirstOrDefault(s => s.name == sceneName));
            // The scene is gone at once and the operation is returned already done, where the
            // engine unloads over later frames.
            return unloaded ? new AsyncOperation { isDone = true, progress = 1f } : null;
        }

        internal static Scene SceneForNewObjects() { return new Scene(_building ?? ActiveData()); }

        internal static void MoveToDontDestroyOnLoad(GameObject root) { root._scene = new Scene(_dontDestroyOnLoad); }

        internal static void ResetScenes()
        {
            _scenes.Clear(); _loading.Clear();
            _active = null; _building = null;
        }

        private static SceneData ActiveData()
        {
            if (_active == null || _active.unloaded)
            {
                _active = _scenes.FirstOrDefault();
                if (_active == null)
                {
                    _active = new SceneData { name = "Untitled", loaded = true };
                    _scenes.Add(_active);
                }
            }
            return _active;
        }

        private static SceneData Build(string sceneName)
        {
            Action builder;
            // An unregistered name throws here; the engine's LoadScene logs an error and loads
            // nothing instead.
            if (!_builders.TryGetValue(sceneName, out builder)) throw new ArgumentException("Scene '" + sceneName + "' is not registered.");
            var data = new SceneData { name = sceneName };
            // the first real scene replaces the untitled one the host may have started in
            if (_scenes.Count == 1 && _scenes[0].name == "Untitled" && !new Scene(_scenes[0]).GetRootGameObjects().Any()) _scenes.Clear();
            _scenes.Add(data);
            if (_active == null || !_scenes.Contains(_active)) _active = data;
            SceneData outer = _building;
            _building = data;
            try { Engine.Build(builder); }
            finally { _building = outer; }
            data.loaded = true;
            return data;
        }

        private static void ReplaceOthers(SceneData data)
        {
            foreach (SceneData other in _scenes.Where(s => s != data).ToList()) Unload(other);
            SetActiveScene(new Scene(data));
        }

        private static bool Unload(SceneData data)
        {
            // Nothing stops the last scene from being unloaded, which the engine refuses;
            // ActiveData then starts a new Untitled scene.
            if (data == null || !_scenes.Contains(data)) return false;
            foreach (GameObject root in new Scene(data).GetRootGameObjects()) Engine.DestroyNow(root);
            data.loaded = false;
            data.unloaded = true;
            _scenes.Remove(data);
            if (_active == data) _active = _scenes.FirstOrDefault();
            return true;
        }

        private static void AdvanceLoading()
        {
            foreach (SceneLoadOperation op in _loading.ToList())
            {
                if (Time.frameCount <= op.startFrame) continue;
                op.progress = 0.9f;
                if (!op.allowSceneActivation) continue;
                _loading.Remove(op);
                SceneData data = Build(op.sceneName);
                op.progress = 1f;
                op.isDone = true;
                if (op.mode == LoadSceneMode.Single) ReplaceOthers(data);
            }
        }

        private class SceneLoadOperation : AsyncOperation
        {
            internal string sceneName;
            internal LoadSceneMode mode;
            internal int startFrame;
        }
    }
}
