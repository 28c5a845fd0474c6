using UnityEngine;
using Orwell.Applications.Presenter;

namespace Orwell.Applications
{
    /// <summary>
    /// Base of the desktop apps: a window shown through its presenter, an icon with a notification
    /// badge, and tabs. ApplicationManager opens and closes the apps.
    /// </summary>
    public abstract class App : MonoBehaviour
    {
        public enum AppType
        {
            Reader,
            Listener,
            Profile,
            Insider,
            Empty
        }

        public enum Tab
        {
            Bookmarks,
            Content
        }

        public enum WindowTarget
        {
            Left,
            Right
        }

        public AppIconPresenter _appIconPresenter;
        [SerializeField] private bool _isUnlocked = true;
        protected WindowPresenter _appPresenter;
        protected internal bool _currentlyOpened;
        protected bool _hasNotificationBeforeUnlocking;

        public WindowTarget Window { get; protected set; }
        public AppType Type { get; protected set; }

        public bool IsUnlocked
        {
            get { return _isUnlocked; }
        }

        protected void Awake()
        {
            SetWindowTarget();
            SetAppType();
            _appPresenter = GetComponent<WindowPresenter>();
        }

        protected abstract void SetWindowTarget();

        protected abstract void SetAppType();

        public virtual void Open()
        {
            _currentlyOpened = true;
            _appPresenter.ShowWindow(true);
        }

        public virtual void Close()
        {
            _currentlyOpened = false;
            _appPresenter.ShowWindow(false);
        }

        public virtual void ResetApp()
        {
            CloseAllButFirstTab();
        }

        public virtual bool DocumentOrPersonCurrentlyVisible(Document document, Person person = null)
        {
            return false;
        }

        public virtual void SetOrwellServerConnection(bool isOnline)
        {
        }

        protected bool IsTabInView(Tab tab)
        {
            return _currentlyOpened && ((TabbedWindowPresenter)_appPresenter).IsOpened((int)tab);
        }

        public void OpenTab(Tab tab)
        {
            ((TabbedWindowPresenter)_appPresenter).ShowTabContent((int)tab, true, true);
        }

        /// <summary>
        /// Hides the content of every tab but the first, and shows the first.
        /// </summary>
        protected void CloseAllButFirstTab()
        {
            TabbedWindowPresenter presenter = (TabbedWindowPresenter)_appPresenter;
            for (int i = 1; i < presenter._tabs.transform.childCount; i++)
            {
                presenter._tabs.transform.GetChild(i).gameObject.SetActive(false);
            }
            presenter.ShowTabContent(0, false, false);
        }

        protected bool HasIconPresenter()
        {
            return _appIconPresenter != null;
        }

        /// <summary>
        /// Shows the notification of the tab and plays the blaze of the app's icon.
        /// </summary>
        protected void PlayNewEventInTabAndIconAnimation(int tabIndex)
        {
            ((TabbedWindowPresenter)_appPresenter).ShowTabNotificationIcon(tabIndex, true);
            if (HasIconPresenter() && IsUnlocked)
            {
                _appIconPresenter.PlayNewEventAnimation();
            }
        }

        /// <summary>
        /// Notifies a new event on the tab and, while the app is unlocked, on the icon.
        /// </summary>
        protected void NotifyNewEvent(int tabIndex)
        {
            PlayNewEventInTabAndIconAnimation(tabIndex);
            if (HasIconPresenter() && IsUnlocked)
            {
                _appIconPresenter.ShowNotificationIcon();
            }
        }

        /// <summary>
        /// Ends the bookmark's notification; the tab and icon notifications end with the last one.
        /// </summary>
        protected void MarkBookmarkAsSeen(BookmarkPresenter presenter, string id)
        {
            presenter.StopBookmarkNotificationAnimation(id);
            if (!presenter.HasBookmarkNotifications())
            {
                HideTabNotificationIcon();
                HideAppNotificationIcon();
            }
        }

        public void HideAppNotificationIcon()
        {
            if (HasIconPresenter())
            {
                _appIconPresenter.HideNotificationIcon();
            }
        }

        public void HideTabNotificationIcon()
        {
            ((TabbedWindowPresenter)_appPresenter).HideAllTabNotificationIcons();
        }

        /// <summary>
        /// Closes the app and takes its icon off the desktop.
        /// </summary>
        public void RemoveFromUI()
        {
            Close();
            if (HasIconPresenter())
            {
                _appIconPresenter.gameObject.SetActive(false);
            }
        }
    }
}
