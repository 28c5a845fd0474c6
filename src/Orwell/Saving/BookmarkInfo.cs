using System;

namespace Orwell.Saving
{
    /// <summary>
    /// What a save keeps of one bookmark; AppType holds the number of an App.AppType.
    /// </summary>
    [Serializable]
    public struct BookmarkInfo
    {
        public int AppType;
        public int Index;
        public bool WasVisited;
        public bool FoundDuringSession;
    }
}
