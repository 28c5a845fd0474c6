using UnityEngine;
using Orwell.Applications.Presenter.Animations;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// The icon of an app on the desktop, with its notification badge and the blaze of a new event.
    /// </summary>
    public class AppIconPresenter : MonoBehaviour
    {
        public GameObject _notificationIcon;
        public ToolIconAnimator _newEventAnimator;

        public void ShowNotificationIcon()
        {
            _notificationIcon.SetActive(true);
        }

        public void HideNotificationIcon()
        {
            _notificationIcon.SetActive(false);
        }

        public void PlayNewEventAnimation()
        {
            _newEventAnimator.PlayBlazeAnimation();
        }
    }
}
