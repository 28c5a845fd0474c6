using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// Shows the opened website or insider document inside _websiteParent, with the loading bar of
    /// its images.
    /// </summary>
    public class WebsitePresenter : DocumentPresenter
    {
        public RectTransform _websiteParent;
        public AssetLoadingBar _loadingBar;

        public AssetLoadingBar LoadingBar { get { return _loadingBar; } }

        public void ShowDocument(Document document)
        {
            Show(document, _websiteParent);
        }
    }
}
