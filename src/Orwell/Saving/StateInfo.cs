using System;

namespace Orwell.Saving
{
    /// <summary>
    /// What a save keeps of one flow state whose condition was met; -1 means no if-else outcome.
    /// </summary>
    [Serializable]
    public struct StateInfo
    {
        public int IfElseOutcome;
    }
}
