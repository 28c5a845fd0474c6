/*
 * Gives the insider bookmark ids in on-screen order, first sibling first, through the base helper.
 */
using System.Collections.Generic;

namespace Orwell.Applications.Presenter
{
    public class InsiderDocumentBookmarkPresenter : BookmarkPresenter
    {
        public List<string> GetInsiderDocIdsOfCurrentBookmarksSortedBySiblingIndex()
        {
            return GetIdsSortedBySiblingIndex();
        }
    }
}
