// Stand-in for the game engine (UnityEngine): its background work (loading files and bundles, web
// requests, playing sounds and videos). Each piece of work is a step run at the start of every
// frame (Engine.BeforeFrame) until it returns true, so it advances on simulated time. Work that
// takes real time (files, the network) is given up to the frame's length of real time each frame.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class Pending
    {
        private static readonly List<Func<bool>> _steps = new List<Func<bool>>();

        static Pending() { Engine.BeforeFrame += Run; }

        internal static void Add(Func<bool> step) { _steps.Add(step); }

        /// <summary>Whether the task has finished, waiting for it up to the frame's unscaled length of real time.</summary>
        internal static bool Finished(Task task)
        {
            return ((IAsyncResult)task).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(Time.unscaledDeltaTime));
        }

        private static void Run()
        {
            foreach (Func<bool> step in _steps.ToArray())
            {
                bool done;
                try { done = step(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = false;
                }
                if (done) _steps.Remove(step);
            }
        }
    }
}
