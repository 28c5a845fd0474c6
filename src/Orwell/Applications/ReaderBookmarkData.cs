using System;

namespace Orwell.Applications
{
    /// <summary>
    /// A bookmark of the reader: the document it opens.
    /// </summary>
    [Serializable]
    public class ReaderBookmarkData
    {
        public string _documentID;
    }
}
