using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// A window whose content is split into tabs, each with a button and a notification icon.
    /// </summary>
    public class TabbedWindowPresenter : WindowPresenter
    {
        public GameObject _tabs;
        public GameObject[] _tabButtons;
        public GameObject[] _tabNotificationIcons;
        public int _currentTabIndex;

        public bool IsOpened(int tabIndex)
        {
            throw new System.NotImplementedException();
        }

        public virtual void ShowTabContent(int tabIndex, bool animated, bool playSound)
        {
            throw new System.NotImplementedException();
        }

        public void ShowTabButton(int tabIndex)
        {
            throw new System.NotImplementedException();
        }
    }
}
