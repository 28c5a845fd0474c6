using UnityEngine;

namespace Orwell.Applications
{
    [RequireComponent(typeof(DataChunkEvaluationToolPresenter))]
    public class DataChunkEvaluationTool : MonoBehaviour
    {
        private DataChunkEvaluationToolPresenter _presenter;
        private DataChunkEvaluationToolPresenter Presenter
        {
            get
            {
                if (_presenter == null)
                {
                    _presenter = GetComponent<DataChunkEvaluationToolPresenter>();
                }
                return _presenter;
            }
        }

        // the bool is set by the audioplayer only but we need to reference it here since the script is referenced in the presenter
        // and we do not want to include the audioplayer in the presenter
        public bool IsSubmitScreenActive
        {
            get
            {
                return Presenter.IsSubmitScreenActive;
            }
        }

        /// <summary>
        /// Returns a float from the presenter, presumably the screen's display time.
        /// </summary>
        public float ShowSearchingDocumentScreen(int bookmarksUnlockedImmediately)
        {
            return Presenter.ShowSearchingDocumentsScreen(bookmarksUnlockedImmediately);
        }

        public float ShowSearchResultScreen(int followingBookmarkCount, int bookmarksUnlockedImmediately)
        {
            return Presenter.ShowSearchResultScreen(followingBookmarkCount, bookmarksUnlockedImmediately);
        }

        public float ShowInformationEvaluationScreen()
        {
            return Presenter.ShowInformationEvaluationScreen();
        }

        public void HideDropAreaOverlay()
        {
            // Hides all drop-area overlays at once, since each Show method only toggles its own
            // overlay.
            ShowWrongProfileChunkScreen(false);
            ShowConflictingDataChunkScreen(false);
            ShowUploadDataChunkScreen(false);
            ShowGreyAllOutOverlay(false);
        }

        // the dropareaoverlay shows either/or of the overlays
        // we need to trigger a method to show each one and only change the overlay shown
        // but leave it if there was another overlay shown
        public void ShowWrongProfileChunkScreen(bool show)
        {
            Presenter.ShowWrongProfileChunkScreen(show);
        }

        public void ShowConflictingDataChunkScreen(bool show)
        {
            Presenter.ShowConflictingDataChunkScreen(show);
        }

        public void ShowUploadDataChunkScreen(bool show)
        {
            Presenter.ShowUploadDataChunkScreen(show);
        }

        public void ShowGreyAllOutOverlay(bool show)
        {
            Presenter.ShowGreyAllOutOverlay(show);
        }

        public void SkipChunkEvaluation(bool active)
        {
            Presenter.SkipEvaluation = active;
        }

        public void HideAllOverlays()
        {
            Presenter.HideAllOverlays();
        }

    }


}
