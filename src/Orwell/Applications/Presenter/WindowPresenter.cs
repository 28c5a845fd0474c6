using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// Shows and hides the window of an app. The window is an object below the app, so that the
    /// app keeps running while it is closed.
    /// </summary>
    public class WindowPresenter : MonoBehaviour
    {
        public GameObject _window;

        public bool IsWindowShown
        {
            get { return _window.activeSelf; }
        }

        public void ShowWindow(bool show)
        {
            _window.SetActive(show);
        }
    }
}
