using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Orwell.Documents;
using Orwell.Saving;

namespace Orwell.Applications
{
    /// <summary>
    /// A link in a document to another document, which the reader opens when it is clicked. All links
    /// to the same target form a group that is flagged visited and coloured together; the colours are
    /// those of the online presence the link is in. A group shows as visited once one of its links
    /// was followed, also in a restored session, or its target was visited otherwise.
    /// </summary>
    public abstract class HyperLink : MonoBehaviour, IPointerClickHandler
    {
        public string _documentLinkId;

        bool _wasVisited;

        public bool WasVisited { get { return _wasVisited; } }

        static HyperLink[] GetLinkGroup(string documentLinkId)
        {
            return Resources.FindObjectsOfTypeAll<HyperLink>().Where(l => l._documentLinkId == documentLinkId).ToArray();
        }

        public static void UpdateColorOfLinkGroup(string documentLinkId, bool targetWasVisited = false)
        {
            SaveGameManager manager = SaveGameManager.Instance;
            targetWasVisited |= manager != null && manager.CurrentSession != null
                && manager.CurrentSession.VisitedHyperLinkTargetIds.Contains(documentLinkId);
            foreach (HyperLink link in GetLinkGroup(documentLinkId))
                link.ShowColor(link.LinkColor(link._wasVisited || targetWasVisited));
        }

        public static void FlagAllLinksOfIdVisited(string documentLinkId)
        {
            foreach (HyperLink link in GetLinkGroup(documentLinkId))
            {
                link._wasVisited = true;
                Document[] documents = link.GetComponentsInParent<Document>(true);
                if (documents.Length > 0)
                    documents[0].UpdateUndiscoveredChunkAndUnvisitedLinkCount();
            }
        }

        public void FlagAllLinksToTargetAsVisited()
        {
            FlagAllLinksOfIdVisited(_documentLinkId);
            UpdateColorOfLinkGroup(_documentLinkId);
        }

        Color LinkColor(bool visited)
        {
            Website[] websites = GetComponentsInParent<Website>(true);
            OnlinePresence presence = websites.Length > 0 ? websites[0]._onlinePresence : null;
            if (presence == null)
                return TextLink.LINK_COLOR;
            return visited ? presence._visitedLinkColor : presence._normalLinkColor;
        }

        protected abstract void ShowColor(Color color);

        protected virtual bool IsClicked(PointerEventData eventData)
        {
            return true;
        }

        /// <summary>
        /// Follows the link: its group is flagged visited, the visit kept in the session, and the
        /// target opened in the reader; an existing target whose site (its master page, else the
        /// page itself) has no bookmark gets one there, kept in the session as found during the game.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsClicked(eventData))
                return;

            FlagAllLinksToTargetAsVisited();
            SaveGameManager manager = SaveGameManager.Instance;
            bool recording = manager != null && manager.CurrentSession != null;
            if (recording)
                manager.AddVisitedHyperLinkIdToSession(_documentLinkId);
            Reader reader = ApplicationManager.Reader;
            if (reader == null)
                return;
            Document site = Cosmos.GetInstance().GetDocument(_documentLinkId, false);
            Website website = site as Website;
            if (website != null && website.HasMasterPage())
                site = website.MasterPage;
            if (site != null && !reader.BookmarkPresenter.HasBookmark(site._id))
            {
                reader.AddBookmarkWithoutNotifications(site._id);
                if (recording)
                    manager.AddBookmarkFoundDuringGameToSaveGame(site._id, App.AppType.Reader);
            }
            reader.OpenDocument(_documentLinkId, true);
        }
    }
}
