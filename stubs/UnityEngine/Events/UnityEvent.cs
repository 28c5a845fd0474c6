// Stand-in for the game engine (UnityEngine.Events): events whose listeners are added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
    }

    public abstract class UnityEventListeners<TDelegate> : UnityEventBase where TDelegate : class
    {
        private readonly List<TDelegate> _listeners = new List<TDelegate>();
        public void AddListener(TDelegate call) { _listeners.Add(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }

        /// <summary>Calls the listeners in the order they were added; a listener added meanwhile waits for the next call.</summary>
        protected void InvokeAll(Action<TDelegate> call)
        {
            foreach (TDelegate listener in _listeners.ToArray()) call(listener);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventListeners<UnityAction>
    {
        public void Invoke() { InvokeAll(l => l()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventListeners<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { InvokeAll(l => l(arg0)); }
    }
}
