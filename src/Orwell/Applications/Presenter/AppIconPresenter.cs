using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// The icon of an app on the desktop, with its notification badge.
    /// </summary>
    public class AppIconPresenter : MonoBehaviour
    {
        public GameObject _notificationIcon;

        public void ShowNotificationIcon()
        {
            throw new System.NotImplementedException();
        }

        public void HideNotificationIcon()
        {
            throw new System.NotImplementedException();
        }
    }
}
