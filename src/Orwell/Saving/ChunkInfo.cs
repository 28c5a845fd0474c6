using System;

namespace Orwell.Saving
{
    /// <summary>
    /// What a save keeps of one data chunk.
    /// </summary>
    [Serializable]
    public struct ChunkInfo
    {
        public bool WasDiscovered;
        public bool WasSubmitted;
        public bool IsIgnored;
    }
}
