/*
 * Switches tabs by sliding the whole tab strip, all tabs staying active. The strip is moved so the
 * chosen tab's x offset is cancelled, either at once or over _swipeDuration seconds. At most one
 * slide runs; a new call stops it and starts from wherever the strip stands.
 */
using System.Collections;
using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// Tabs laid side by side in _tabs, all active; _tabs slides to bring the chosen tab into view.
    /// </summary>
    public class SwipeTabbedPresenter : TabbedWindowPresenter
    {
        public float _swipeDuration = 0.3f;

        private Coroutine _swipe;

        public override void ShowTabContent(int tabIndex, bool animated, bool playSound)
        {
            RectTransform tabs = (RectTransform)_tabs.transform;
            RectTransform tab = (RectTransform)tabs.GetChild(tabIndex);
            // Example: a tab at x 800 gives a strip target of x -800, keeping the strip's y.
            Vector2 target = new Vector2(-tab.anchoredPosition.x, tabs.anchoredPosition.y);

            if (_swipe != null)
            {
                StopCoroutine(_swipe);
                _swipe = null;
            }
            // A coroutine cannot start on an inactive object, so the strip then jumps straight to
            // the target.
            if (animated && gameObject.activeInHierarchy)
            {
                _swipe = StartCoroutine(Swipe(tabs, target));
            }
            else
            {
                tabs.anchoredPosition = target;
            }
            SetCurrentTab(tabIndex, playSound);
        }

        private IEnumerator Swipe(RectTransform tabs, Vector2 target)
        {
            Vector2 start = tabs.anchoredPosition;
            // The loop stops short of 1, so the strip is set exactly on the target afterwards.
            for (float time = 0f; time < _swipeDuration; time += Time.deltaTime)
            {
                tabs.anchoredPosition = Vector2.Lerp(start, target, time / _swipeDuration);
                yield return null;
            }
            tabs.anchoredPosition = target;
            _swipe = null;
        }
    }
}
