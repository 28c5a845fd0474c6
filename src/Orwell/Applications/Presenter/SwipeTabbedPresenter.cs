using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// Tabs laid side by side in _tabs, which slides to bring the chosen tab into view.
    /// </summary>
    public class SwipeTabbedPresenter : TabbedWindowPresenter
    {
        public override void ShowTabContent(int tabIndex, bool animated, bool playSound)
        {
            throw new System.NotImplementedException();
        }
    }
}
