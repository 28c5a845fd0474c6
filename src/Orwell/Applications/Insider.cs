using UnityEngine;
using Orwell.Applications.Presenter;

namespace Orwell.Applications
{
    /// <summary>
    /// The insider app: bookmarks of insider documents, each opening its document.
    /// </summary>
    public class Insider : App
    {
        public InsiderDocumentBookmarkPresenter _bookmarkPresenter;
        public WebsitePresenter _documentPresenter;

        public InsiderDocumentBookmarkPresenter BookmarkPresenter { get { return _bookmarkPresenter; } }
        public WebsitePresenter DocumentPresenter { get { return _documentPresenter; } }

        protected override void SetWindowTarget()
        {
            throw new System.NotImplementedException();
        }

        protected override void SetAppType()
        {
            throw new System.NotImplementedException();
        }

        public void AddBookmark(string documentId)
        {
            throw new System.NotImplementedException();
        }

        public void MarkBookmarkAsSeen(string documentId)
        {
            throw new System.NotImplementedException();
        }

        public void UpdateBookmarksAfterRestoringFromSaves()
        {
            throw new System.NotImplementedException();
        }

        public void RemoveFromUI()
        {
            throw new System.NotImplementedException();
        }

        public override void ResetApp()
        {
            throw new System.NotImplementedException();
        }

        public override bool DocumentOrPersonCurrentlyVisible(Document document, Person person = null)
        {
            throw new System.NotImplementedException();
        }
    }
}
