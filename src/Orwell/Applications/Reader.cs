/*
 * Runs the web reader in the right-hand window: each added bookmark is labelled with its
 * document's display name and opens that document when clicked. Opening a document records it in
 * the history if asked, hands it to the website presenter, marks it viewed and, for a website,
 * swaps the presence header and starts loading bundle images before switching to the content tab.
 * The Update methods refresh three count labels on each bookmark from the document.
 */
using System.Collections.Generic;
using UnityEngine;
using Orwell.Applications.Presenter;
using Orwell.Documents;
using Orwell.Saving;

namespace Orwell.Applications
{
    /// <summary>
    /// The web reader: a bookmark per website found, each opening its website in the content tab,
    /// with the counts of the website's chunks and links on the bookmark.
    /// </summary>
    public class Reader : App
    {
        /// <summary>
        /// Indices into each bookmark entry's _countLabels; the entry prefab needs at least three
        /// labels in this order, or SetCount throws.
        /// </summary>
        private const int UNPROCESSED_COUNT = 0;
        private const int UNDISCOVERED_AND_UNVISITED_COUNT = 1;
        private const int IGNORED_COUNT = 2;

        public WebsiteBookmarkPresenter _bookmarkPresenter;
        public WebsitePresenter _websitePresenter;

        /// <summary>
        /// Document ids in opening order; it only grows here, duplicates included, until
        /// ClearHistory or ResetApp empties it.
        /// </summary>
        private readonly List<string> _history = new List<string>();
        /// <summary>
        /// The presence whose header was shown last, so that opening a website of another presence
        /// can hide the old header.
        /// </summary>
        private OnlinePresence _shownPresence;

        public WebsiteBookmarkPresenter BookmarkPresenter { get { return _bookmarkPresenter; } }
        public WebsitePresenter WebsitePresenter { get { return _websitePresenter; } }

        protected override void SetWindowTarget()
        {
            Window = WindowTarget.Right;
        }

        protected override void SetAppType()
        {
            Type = AppType.Reader;
        }

        public virtual void AddBookmark(ReaderBookmarkData b, bool playSound, bool displayNotification)
        {
            string id = b._documentID;
            Document document = Cosmos.GetInstance().GetDocument(id, false);
            // When the document is missing, the id itself becomes the label. A false result means
            // the id is already bookmarked, so the counts, sound and notification are skipped.
            if (!_bookmarkPresenter.AddBookmark(id, document != null ? document.DisplayName : id, () => OpenBookmark(id)))
            {
                return;
            }

            // Each count label stays hidden while its count is zero.
            UpdateUnprocessedChunkCount(id);
            UpdateUndiscoveredChunkAndUnvisitedLinkCount(id);
            UpdateIgnoredChunkCount(id);

            if (playSound)
            {
                AudioPlayer.PlaySoundForEvent(AudioEvent.ReaderBookmarkNew);
            }
            if (displayNotification)
            {
                _bookmarkPresenter.PlayBookmarkNotificationAnimation(id);
                NotifyNewEvent((int)Tab.Bookmarks);
            }
        }

        public void AddBookmarkWithoutNotifications(string documentId)
        {
            AddBookmark(new ReaderBookmarkData { _documentID = documentId }, false, false);
        }

        public void MarkBookmarkAsSeen(string documentId)
        {
            MarkBookmarkAsSeen(_bookmarkPresenter, documentId);
        }

        /// <summary>
        /// Clears the bookmark's notification and, when a save manager exists, records the visit
        /// before showing the document with history.
        /// </summary>
        private void OpenBookmark(string documentId)
        {
            MarkBookmarkAsSeen(documentId);
            if (SaveGameManager.Instance != null)
            {
                SaveGameManager.Instance.UpdateSessionBookmarkVisitedState(documentId, Type);
            }
            OpenDocument(documentId, true);
        }

        /// <summary>
        /// Shows the website in the content tab, with its presence's header unless it excludes it
        /// and the header of the presence shown before hidden, its images loading from their bundle;
        /// addToHistory keeps it in the reader's history.
        /// </summary>
        public void OpenDocument(string documentId, bool addToHistory)
        {
            // An unknown id logs an error and leaves the shown document, the history and the tab
            // untouched.
            Document document = Cosmos.GetInstance().GetDocument(documentId, false);
            if (document == null)
            {
                Debug.LogError("OpenDocument: no website with the id '" + documentId + "'.");
                return;
            }

            if (addToHistory)
            {
                _history.Add(documentId);
            }
            _websitePresenter.ShowDocument(document);
            document._wasViewed = true;
            Website website = document as Website;
            if (website != null)
            {
                // Example: going from a website of presence A to one of presence B hides A's
                // header; two websites of the same presence leave it, and ShowHeader then sets it
                // from ExcludeHeader.
                if (_shownPresence != null && _shownPresence != website._onlinePresence)
                {
                    _shownPresence.ShowHeader(false);
                }
                _shownPresence = website._onlinePresence;
                website._onlinePresence.ShowHeader(!website.ExcludeHeader);
                website.OnOpen();
                if (website.HasImagesFromAssetBundle())
                {
                    // The loading runs as a coroutine on this component, so it goes on after the
                    // tab switch below.
                    StartCoroutine(website.LoadImages());
                }
            }
            OpenTab(Tab.Content);
        }

        public void ClearHistory()
        {
            _history.Clear();
        }

        public void UpdateUnprocessedChunkCount(string documentId)
        {
            Document document = Cosmos.GetInstance().GetDocument(documentId, false);
            if (document != null)
            {
                _bookmarkPresenter.SetCount(documentId, UNPROCESSED_COUNT, document.GetUnprocessedChunkCount());
            }
        }

        public void UpdateUndiscoveredChunkAndUnvisitedLinkCount(string documentId)
        {
            Document document = Cosmos.GetInstance().GetDocument(documentId, false);
            if (document != null)
            {
                _bookmarkPresenter.SetCount(documentId, UNDISCOVERED_AND_UNVISITED_COUNT, document.GetUndiscoveredChunkAndUnvisitedLinkCount());
            }
        }

        public void UpdateIgnoredChunkCount(string documentId)
        {
            Document document = Cosmos.GetInstance().GetDocument(documentId, false);
            if (document != null)
            {
                _bookmarkPresenter.SetCount(documentId, IGNORED_COUNT, document.GetIgnoredChunkCount());
            }
        }

        public override void ResetApp()
        {
            base.ResetApp();
            ClearHistory();
        }

        public override bool DocumentOrPersonCurrentlyVisible(Document document, Person person = null)
        {
            // The person argument is ignored; the document must be the presenter's current one and
            // the content tab in view.
            return document != null && IsTabInView(Tab.Content) && _websitePresenter.CurrentDocument == document;
        }
    }
}
