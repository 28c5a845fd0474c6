using UnityEngine;

namespace Orwell.Applications
{
    /// <summary>
    /// A link in a document to another document. All links to the same target form a group that is
    /// coloured and flagged visited together.
    /// </summary>
    public abstract class HyperLink : MonoBehaviour
    {
        public string _documentLinkId;

        public bool WasVisited { get { throw new System.NotImplementedException(); } }

        public static void UpdateColorOfLinkGroup(string documentLinkId, bool targetWasVisited = false)
        {
            throw new System.NotImplementedException();
        }

        public static void FlagAllLinksOfIdVisited(string documentLinkId)
        {
            throw new System.NotImplementedException();
        }

        public void FlagAllLinksToTargetAsVisited()
        {
            throw new System.NotImplementedException();
        }
    }
}
