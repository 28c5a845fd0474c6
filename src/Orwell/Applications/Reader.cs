using System.Collections.Generic;
using UnityEngine;
using Orwell.Applications.Presenter;

namespace Orwell.Applications
{
    /// <summary>
    /// The web reader: bookmarks of online presences, each opening its website.
    /// </summary>
    public class Reader : App
    {
        public WebsiteBookmarkPresenter _bookmarkPresenter;
        public WebsitePresenter _websitePresenter;

        public WebsiteBookmarkPresenter BookmarkPresenter { get { return _bookmarkPresenter; } }
        public WebsitePresenter WebsitePresenter { get { return _websitePresenter; } }

        protected override void SetWindowTarget()
        {
            throw new System.NotImplementedException();
        }

        protected override void SetAppType()
        {
            throw new System.NotImplementedException();
        }

        public virtual void AddBookmark(ReaderBookmarkData b, bool playSound, bool displayNotification)
        {
            throw new System.NotImplementedException();
        }

        public void AddBookmarkWithoutNotifications(string documentId)
        {
            throw new System.NotImplementedException();
        }

        public void MarkBookmarkAsSeen(string documentId)
        {
            throw new System.NotImplementedException();
        }

        public void OpenDocument(string documentId, bool addToHistory)
        {
            throw new System.NotImplementedException();
        }

        public void ClearHistory()
        {
            throw new System.NotImplementedException();
        }

        public void UpdateUnprocessedChunkCount(string documentId)
        {
            throw new System.NotImplementedException();
        }

        public void UpdateUndiscoveredChunkAndUnvisitedLinkCount(string documentId)
        {
            throw new System.NotImplementedException();
        }

        public void UpdateIgnoredChunkCount(string documentId)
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
