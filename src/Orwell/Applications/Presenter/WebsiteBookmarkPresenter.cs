using System.Collections.Generic;

namespace Orwell.Applications.Presenter
{
    public class WebsiteBookmarkPresenter : BookmarkPresenter
    {
        /// <summary>
        /// Ids of the website bookmarks in sibling order, lowest index first.
        /// </summary>
        public List<string> GetWebsiteIdsOfCurrentBookmarksSortedBySiblingIndex()
        {
            return GetIdsSortedBySiblingIndex();
        }
    }
}
