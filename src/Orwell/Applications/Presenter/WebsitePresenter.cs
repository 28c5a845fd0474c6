using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// Shows the opened document inside _websiteParent, with the loading bar of its images.
    /// </summary>
    public class WebsitePresenter : MonoBehaviour
    {
        public RectTransform _websiteParent;
        public AssetLoadingBar _loadingBar;

        public AssetLoadingBar LoadingBar { get { return _loadingBar; } }
    }
}
