using UnityEngine;
using Orwell.Applications.Presenter;

namespace Orwell.Applications
{
    /// <summary>
    /// Base of the desktop apps: a window shown through its presenter, an icon with a notification
    /// badge, and tabs.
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
        protected WindowPresenter _appPresenter;
        protected internal bool _currentlyOpened;
        protected bool _hasNotificationBeforeUnlocking;

        public WindowTarget Window { get; protected set; }
        public AppType Type { get; protected set; }

        public bool IsUnlocked
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        protected void Awake()
        {
            throw new System.NotImplementedException();
        }

        protected abstract void SetWindowTarget();

        protected abstract void SetAppType();

        public virtual void Open()
        {
            throw new System.NotImplementedException();
        }

        public virtual void Close()
        {
            throw new System.NotImplementedException();
        }

        public virtual void ResetApp()
        {
            throw new System.NotImplementedException();
        }

        public virtual bool DocumentOrPersonCurrentlyVisible(Document document, Person person = null)
        {
            throw new System.NotImplementedException();
        }

        public virtual void SetOrwellServerConnection(bool isOnline)
        {
            throw new System.NotImplementedException();
        }

        public void OpenTab(Tab tab)
        {
            throw new System.NotImplementedException();
        }

        protected void CloseAllButFirstTab()
        {
            throw new System.NotImplementedException();
        }

        protected bool HasIconPresenter()
        {
            throw new System.NotImplementedException();
        }

        protected void PlayNewEventInTabAndIconAnimation(int tabIndex)
        {
            throw new System.NotImplementedException();
        }

        public void HideAppNotificationIcon()
        {
            throw new System.NotImplementedException();
        }

        public void HideTabNotificationIcon()
        {
            throw new System.NotImplementedException();
        }
    }
}
