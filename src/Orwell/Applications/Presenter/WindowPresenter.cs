using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// Shows and hides the window of an app.
    /// </summary>
    public class WindowPresenter : MonoBehaviour
    {
        public GameObject _window;

        public virtual void ShowWindow(bool show)
        {
            throw new System.NotImplementedException();
        }
    }
}
