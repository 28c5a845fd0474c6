using UnityEngine;
using Orwell.Applications.Presenter;
using Orwell.Saving;

namespace Orwell.Applications
{
    /// <summary>
    /// The insider app: a bookmark per insider document found, each opening its document in the
    /// content tab.
    /// </summary>
    public class Insider : App
    {
        public InsiderDocumentBookmarkPresenter _bookmarkPresenter;
        public WebsitePresenter _documentPresenter;

        public InsiderDocumentBookmarkPresenter BookmarkPresenter { get { return _bookmarkPresenter; } }
        public WebsitePresenter DocumentPresenter { get { return _documentPresenter; } }

        protected override void SetWindowTarget()
        {
            Window = WindowTarget.Right;
        }

        protected override void SetAppType()
        {
            Type = AppType.Insider;
        }

        /// <summary>
        /// A new bookmark is notified until it is seen, unless notify is false.
        /// </summary>
        public void AddBookmark(string documentId, bool notify = true)
        {
            Document document = Cosmos.GetInstance().GetDocument(documentId, true);
            if (!_bookmarkPresenter.AddBookmark(documentId, document != null ? document.DisplayName : documentId, () => OpenBookmark(documentId)) || !notify)
            {
                return;
            }
            AudioPlayer.PlaySoundForEvent(AudioEvent.ReaderBookmarkNew);
            _bookmarkPresenter.PlayBookmarkNotificationAnimation(documentId);
            NotifyNewEvent((int)Tab.Bookmarks);
        }

        public void MarkBookmarkAsSeen(string documentId)
        {
            MarkBookmarkAsSeen(_bookmarkPresenter, documentId);
        }

        private void OpenBookmark(string documentId)
        {
            MarkBookmarkAsSeen(documentId);
            if (SaveGameManager.Instance != null)
            {
                SaveGameManager.Instance.UpdateSessionBookmarkVisitedState(documentId, Type);
            }

            Document document = Cosmos.GetInstance().GetDocument(documentId, true);
            _documentPresenter.ShowDocument(document);
            document._wasViewed = true;
            OpenTab(Tab.Content);
        }

        /// <summary>
        /// After the saved bookmarks are restored and the visited ones flagged, the tab and icon
        /// keep their notification only while a bookmark is still unseen.
        /// </summary>
        public void UpdateBookmarksAfterRestoringFromSaves()
        {
            if (!_bookmarkPresenter.HasBookmarkNotifications())
            {
                HideTabNotificationIcon();
                HideAppNotificationIcon();
            }
        }

        public override bool DocumentOrPersonCurrentlyVisible(Document document, Person person = null)
        {
            return document != null && IsTabInView(Tab.Content) && _documentPresenter.CurrentDocument == document;
        }
    }
}
