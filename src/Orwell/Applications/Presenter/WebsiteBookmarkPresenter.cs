using System.Collections.Generic;

namespace Orwell.Applications.Presenter
{
    public class WebsiteBookmarkPresenter : BookmarkPresenter
    {
        public List<string> GetWebsiteIdsOfCurrentBookmarksSortedBySiblingIndex()
        {
            throw new System.NotImplementedException();
        }
    }
}
