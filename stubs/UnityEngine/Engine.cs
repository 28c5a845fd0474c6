// Stand-in for the game engine (UnityEngine): the player loop on simulated time. It keeps every
// live object, calls the scripts' messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy, OnTransformParentChanged) found by name whatever their access, runs coroutines and
// deferred destroys. Engine is the host's side: the project's code never calls it; the example
// and the tests build objects and advance frames with Frame, RunFor and RunUntil.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<ScriptableObject> _scriptables = new List<ScriptableObject>();
        private static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static List<Behaviour> _deferred;
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        public const float DefaultDeltaTime = 1f / 60f;

        /// <summary>Called at the start of each frame, before Start and Update; the stand-ins of
        /// asynchronous work (scene loading, requests, playing clips) advance here.</summary>
        public static event Action BeforeFrame;

        /// <summary>Clears every object, scene, coroutine and the clock, for a fresh host.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _gameObjects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            foreach (ScriptableObject so in _scriptables.ToList()) DestroyNow(so);
            _gameObjects.Clear(); _scriptables.Clear(); _behaviours.Clear(); _coroutines.Clear(); _pendingDestroys.Clear();
            _deferred = null;
            SceneManager.ResetScenes();
            Time.Reset();
            Input.Reset();
        }

        /// <summary>Builds objects as a scene load does: Awake and OnEnable of everything added run
        /// after the builder returns, so that its fields are set first.</summary>
        public static void Build(Action builder)
        {
            List<Behaviour> outer = _deferred;
            _deferred = new List<Behaviour>();
            try { builder(); }
            finally
            {
                List<Behaviour> pending = _deferred;
                _deferred = outer;
                foreach (Behaviour b in pending) if (outer != null) outer.Add(b); else Wake(b);
            }
        }

        /// <summary>One frame: Start of new behaviours, Update, coroutines, LateUpdate, end of frame
        /// and deferred destroys.</summary>
        public static void Frame(float deltaTime = DefaultDeltaTime)
        {
            Time.Advance(deltaTime);
            BeforeFrame?.Invoke();
            RunStarts();
            foreach (Behaviour b in _behaviours.ToList()) if (b._live && b._started && IsAlive(b)) CallMessage(b, "Update");
            RunCoroutines(false);
            RunStarts();
            foreach (Behaviour b in _behaviours.ToList()) if (b._live && b._started && IsAlive(b)) CallMessage(b, "LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            Input.EndFrame();
        }

        public static void RunFor(float seconds, float deltaTime = DefaultDeltaTime)
        {
            float end = Time.unscaledTime + seconds - deltaTime * 0.5f;
            do Frame(deltaTime); while (Time.unscaledTime < end);
        }

        /// <summary>Advances frames until the condition holds; false if it did not within maxSeconds (of unscaled time, as RunFor).</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f, float deltaTime = DefaultDeltaTime)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end) return false;
                Frame(deltaTime);
            }
            return true;
        }

        private static bool IsAlive(Object o) { return Object.IsAlive(o); }

        internal static void Register(GameObject go) { _gameObjects.Add(go); }
        internal static void RegisterScriptable(ScriptableObject so) { _scriptables.Add(so); }

        internal static IEnumerable<GameObject> AllGameObjects() { return _gameObjects.Where(IsAlive).ToList(); }

        internal static int RootIndex(Transform t) { return _gameObjects.Where(g => g.transform.parent == null && g.scene == t.gameObject.scene).ToList().IndexOf(t.gameObject); }

        internal static IEnumerable<Object> AllObjects(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            if (type.IsAssignableFrom(typeof(GameObject)))
                found.AddRange(_gameObjects.Where(g => IsAlive(g) && (includeInactive || g.activeInHierarchy)));
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
                foreach (GameObject g in _gameObjects.Where(g => IsAlive(g) && (includeInactive || g.activeInHierarchy)))
                    found.AddRange(g.GetComponents(type));
            found.AddRange(_scriptables.Where(s => IsAlive(s) && type.IsInstanceOfType(s)));
            return found;
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            var b = c as Behaviour;
            if (b == null) return;
            _behaviours.Add(b);
            if (_deferred != null) _deferred.Add(b); else Wake(b);
        }

        /// <summary>Awake once the object is active, then OnEnable if enabled.</summary>
        private static void Wake(Behaviour b)
        {
            if (!IsAlive(b) || !b.gameObject.activeInHierarchy) return;
            if (!b._awoken)
            {
                b._awoken = true;
                CallMessage(b, "Awake");
                if (!IsAlive(b) || !b.gameObject.activeInHierarchy) return;
            }
            if (b.enabled && !b._live)
            {
                b._live = true;
                CallMessage(b, "OnEnable");
            }
        }

        private static void Sleep(Behaviour b, bool stopCoroutines)
        {
            if (b._live)
            {
                b._live = false;
                CallMessage(b, "OnDisable");
            }
            if (stopCoroutines && b is MonoBehaviour mb) StopAllCoroutines(mb);
        }

        /// <summary>The objects below go (itself included) that are active themselves, in depth-first order.</summary>
        private static List<GameObject> ActiveSubtree(GameObject go)
        {
            var list = new List<GameObject>();
            if (!go.activeSelf) return list;
            list.Add(go);
            foreach (Transform child in go.transform._children.ToList()) list.AddRange(ActiveSubtree(child.gameObject));
            return list;
        }

        internal static void HierarchyActivityChanged(GameObject go, bool nowActive)
        {
            var subtree = ActiveSubtree(go);
            if (!go.activeSelf) { subtree = new List<GameObject> { go }; foreach (Transform c in go.transform._children.ToList()) subtree.AddRange(ActiveSubtree(c.gameObject)); }
            foreach (GameObject g in subtree)
                foreach (Behaviour b in g.GetComponents<Behaviour>())
                {
                    if (_deferred != null && _deferred.Contains(b)) continue;
                    if (nowActive) Wake(b); else Sleep(b, true);
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (_deferred != null && _deferred.Contains(b)) return;
            if (b.enabled) Wake(b); else Sleep(b, false);
        }

        internal static void ParentChanged(Transform t, bool wasActive)
        {
            bool nowActive = t.gameObject.activeInHierarchy;
            if (nowActive != wasActive) HierarchyActivityChanged(t.gameObject, nowActive);
            foreach (GameObject g in Subtree(t.gameObject))
                foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
                    if (mb._awoken) CallMessage(mb, "OnTransformParentChanged");
        }

        private static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject> { go };
            foreach (Transform child in go.transform._children.ToList()) list.AddRange(Subtree(child.gameObject));
            return list;
        }

        private static void RunStarts()
        {
            foreach (Behaviour b in _behaviours.ToList())
            {
                if (b._started || !b._live || !IsAlive(b) || PendingDestroy(b)) continue;
                b._started = true;
                object result = CallMessage(b, "Start");
                if (result is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
        }

        // ---- messages ----

        /// <summary>Calls the named method of a script without parameters, whatever its access, and logs what it throws.</summary>
        internal static object CallMessage(Object target, string name)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            var key = (type, name);
            MethodInfo found;
            if (_messages.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(ScriptableObject) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && !mi.IsGenericMethod && mi.GetParameters().Length == 0);
                if (found != null) break;
            }
            _messages[key] = found;
            return found;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!IsAlive(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (IsAlive(owner) ? owner.name : "null") + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object current = top.Current;
                c.waitFor = current;
                c.resumeFrame = Time.frameCount + 1;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
                else if (current is Coroutine other && other.done) continue;
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            _coroutines.Remove(c);
        }

        private static bool Ready(Coroutine c)
        {
            object w = c.waitFor;
            if (w is WaitForEndOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= c.resumeTime - 1e-5f;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
            return Time.frameCount >= c.resumeFrame;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToList())
            {
                if (c.done) continue;
                if (!IsAlive(c.owner) || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                bool ready = endOfFrame ? c.waitFor is WaitForEndOfFrame && Time.frameCount >= c.resumeFrame - 1 : Ready(c);
                if (ready) Step(c);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.owner == owner) Finish(routine);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines.Where(c => c.owner == owner && c.root == routine).ToList()) Finish(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in _coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Finish(c);
        }

        // ---- destroying ----

        // an object destroyed without delay gets no Start: it is gone at the end of the frame
        private static bool PendingDestroy(Behaviour b)
        {
            foreach (var pending in _pendingDestroys)
                if (pending.Value <= Time.time && (pending.Key == b || pending.Key is GameObject g && b.transform.IsChildOf(g.transform))) return true;
            return false;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        private static void RunDestroys()
        {
            foreach (var pending in _pendingDestroys.ToList())
            {
                if (pending.Value > Time.time + 1e-5f) continue;
                _pendingDestroys.Remove(pending);
                DestroyNow(pending.Key);
            }
        }

        /// <summary>OnDisable, then OnDestroy of every awoken behaviour, children too; the object then
        /// compares equal to null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (!IsAlive(obj)) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = Subtree(go);
                foreach (GameObject g in all)
                    foreach (Behaviour b in g.GetComponents<Behaviour>()) Sleep(b, true);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g._components.ToList())
                    {
                        if (c is Behaviour b && b._awoken) CallMessage(b, "OnDestroy");
                        c._destroyed = true;
                        if (c is Behaviour bb) _behaviours.Remove(bb);
                    }
                    g._destroyed = true;
                    _gameObjects.Remove(g);
                }
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component comp)
            {
                if (comp is Behaviour b)
                {
                    Sleep(b, true);
                    if (b._awoken) CallMessage(b, "OnDestroy");
                    _behaviours.Remove(b);
                }
                comp._destroyed = true;
                comp.gameObject?._components.Remove(comp);
            }
            else if (obj is ScriptableObject so)
            {
                CallMessage(so, "OnDisable");
                CallMessage(so, "OnDestroy");
                so._destroyed = true;
                _scriptables.Remove(so);
            }
            else obj._destroyed = true;
        }

        // ---- instantiating ----

        internal static void WakeClone(GameObject root)
        {
            foreach (GameObject g in Subtree(root))
                foreach (Behaviour b in g.GetComponents<Behaviour>())
                {
                    _behaviours.Add(b);
                    if (_deferred != null) _deferred.Add(b); else Wake(b);
                }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }
    }

    /// <summary>Work that finishes over frames: scene loads, requests, asset loads.</summary>
    public class AsyncOperation
    {
        private bool _isDone;
        public bool isDone
        {
            get { return _isDone; }
            // A handler added to completed after isDone is already true is never called in this
            // stub; Unity calls such a handler at once.
            internal set { bool was = _isDone; _isDone = value; if (value && !was) completed?.Invoke(this); }
        }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Any value is kept here, negative ones included, unlike Unity, which rejects a timeScale
        /// outside 0 to 100 with an error.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // deltaTime is the host's step times timeScale with no upper bound in this stub,
            // unlike Unity, which caps it at Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
