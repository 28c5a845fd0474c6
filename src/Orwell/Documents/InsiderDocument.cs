/*
 * Insider documents push their three counts to their own bookmark in the insider app's list, keyed
 * by the document id. Each Update override computes its count with the Document base method and
 * writes it to one label slot.
 */
using Orwell.Applications;

namespace Orwell.Documents
{
    /// <summary>
    /// A document of the insider app, shown by its presenter; its counts show on its bookmark there.
    /// </summary>
    public class InsiderDocument : Document
    {
        /// <summary>
        /// Same slot order as the Reader's constants, so both bookmark lists lay out their count
        /// labels alike.
        /// </summary>
        private const int UNPROCESSED_COUNT = 0;
        private const int UNDISCOVERED_AND_UNVISITED_COUNT = 1;
        private const int IGNORED_COUNT = 2;

        protected override void SetDocumentType()
        {
            _documentType = DocumentType.InsiderDocument;
        }

        public override void UpdateUnprocessedChunkCount()
        {
            SetCount(UNPROCESSED_COUNT, GetUnprocessedChunkCount());
        }

        public override void UpdateUndiscoveredChunkAndUnvisitedLinkCount()
        {
            SetCount(UNDISCOVERED_AND_UNVISITED_COUNT, GetUndiscoveredChunkAndUnvisitedLinkCount());
        }

        public override void UpdateIgnoredChunkCount()
        {
            SetCount(IGNORED_COUNT, GetIgnoredChunkCount());
        }

        /// <summary>
        /// Nothing is shown when there is no insider app; a document without a bookmark there is
        /// skipped by SetCount.
        /// </summary>
        private void SetCount(int countIndex, int count)
        {
            if (ApplicationManager.Insider != null)
                ApplicationManager.Insider.BookmarkPresenter.SetCount(_id, countIndex, count);
        }
    }
}
