// Stand-in for the Steam client library (Steamworks.NET): start and stop, and the callbacks. The
// client's answers are queued as they arise and handed to the registered Callback<T> and to the
// CallResult<T> waiting for their call when the game runs SteamAPI.RunCallbacks (once a frame).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>The stand-in's client is always running and signed in.</summary>
        public static bool Init()
        {
            return true;
        }

        public static void RunCallbacks()
        {
            CallbackDispatcher.Run();
        }

        /// <summary>Closes the browsers and drops the pending and registered callbacks.</summary>
        public static void Shutdown()
        {
            SteamHTMLSurface.Shutdown();
            CallbackDispatcher.Clear();
        }
    }

    public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public bool Equals(SteamAPICall_t other) { return m_SteamAPICall == other.m_SteamAPICall; }
        public override bool Equals(object other) { return other is SteamAPICall_t && Equals((SteamAPICall_t)other); }
        public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
        public override string ToString() { return m_SteamAPICall.ToString(); }
        public static bool operator ==(SteamAPICall_t a, SteamAPICall_t b) { return a.Equals(b); }
        public static bool operator !=(SteamAPICall_t a, SteamAPICall_t b) { return !a.Equals(b); }
    }

    internal static class CallbackDispatcher
    {
        private static readonly List<object> _registered = new List<object>();
        private static readonly List<Action> _pending = new List<Action>();
        private static ulong _lastCall;

        internal static SteamAPICall_t NewCall()
        {
            return new SteamAPICall_t(++_lastCall);
        }

        internal static void Register(object callback)
        {
            if (!_registered.Contains(callback)) _registered.Add(callback);
        }

        internal static void Unregister(object callback)
        {
            _registered.Remove(callback);
        }

        internal static T[] Registered<T>()
        {
            return _registered.OfType<T>().ToArray();
        }

        /// <summary>Queues a delivery; safe from any thread.</summary>
        internal static void Enqueue(Action delivery)
        {
            lock (_pending) _pending.Add(delivery);
        }

        /// <summary>Delivers what was queued before the call; what the handlers queue waits for the next run.</summary>
        internal static void Run()
        {
            Action[] batch;
            lock (_pending)
            {
                batch = _pending.ToArray();
                _pending.Clear();
            }
            foreach (Action delivery in batch) delivery();
        }

        internal static void Clear()
        {
            lock (_pending) _pending.Clear();
            _registered.Clear();
        }
    }

    /// <summary>A handler for every answer of type T that the client sends.</summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate _func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T> { _func = func };
            CallbackDispatcher.Register(callback);
            return callback;
        }

        internal static void Post(T data)
        {
            CallbackDispatcher.Enqueue(() => Deliver(data));
        }

        internal static void Deliver(T data)
        {
            foreach (Callback<T> callback in CallbackDispatcher.Registered<Callback<T>>()) callback._func(data);
        }
    }

    /// <summary>A handler for the answer to one asynchronous call, set with the call's handle.</summary>
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate _func;
        private SteamAPICall_t _call = SteamAPICall_t.Invalid;

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T> { _func = func };
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) _func = func;
            _call = hAPICall;
            CallbackDispatcher.Register(this);
        }

        internal static void Post(SteamAPICall_t call, T data)
        {
            CallbackDispatcher.Enqueue(() =>
            {
                foreach (CallResult<T> result in CallbackDispatcher.Registered<CallResult<T>>())
                {
                    if (result._call != call) continue;
                    CallbackDispatcher.Unregister(result);
                    result._call = SteamAPICall_t.Invalid;
                    if (result._func != null) result._func(data, false);
                }
            });
        }
    }
}
