/*
 * Tracks the current tab of a window and shows only that tab's child, with tab buttons and
 * notification icons matched by index. Overrides of ShowTabContent end in SetCurrentTab, which
 * records the index and plays the tab-open sound when asked.
 */
using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// A window whose content is split into tabs: the children of _tabs in order, each with a
    /// button and a notification icon of the same index.
    /// </summary>
    public class TabbedWindowPresenter : WindowPresenter
    {
        public GameObject _tabs;
        public GameObject[] _tabButtons;
        public GameObject[] _tabNotificationIcons;
        public int _currentTabIndex;

        public bool IsOpened(int tabIndex)
        {
            // A tab counts as opened only while the window is shown; the index stays set after the
            // window closes.
            return IsWindowShown && _currentTabIndex == tabIndex;
        }

        public virtual void ShowTabContent(int tabIndex, bool animated, bool playSound)
        {
            // Every child but the chosen one is deactivated; an index outside the range hides them
            // all, yet is still recorded.
            for (int i = 0; i < _tabs.transform.childCount; i++)
            {
                _tabs.transform.GetChild(i).gameObject.SetActive(i == tabIndex);
            }
            SetCurrentTab(tabIndex, playSound);
        }

        protected void SetCurrentTab(int tabIndex, bool playSound)
        {
            _currentTabIndex = tabIndex;
            if (playSound)
            {
                AudioPlayer.PlaySoundForEvent(AudioEvent.SystemTabOpen);
            }
        }

        public void ShowTabButton(int tabIndex)
        {
            _tabButtons[tabIndex].SetActive(true);
        }

        public void ShowTabNotificationIcon(int tabIndex, bool show)
        {
            _tabNotificationIcons[tabIndex].SetActive(show);
        }

        public void HideAllTabNotificationIcons()
        {
            for (int i = 0; i < _tabNotificationIcons.Length; i++)
            {
                _tabNotificationIcons[i].SetActive(false);
            }
        }
    }
}
