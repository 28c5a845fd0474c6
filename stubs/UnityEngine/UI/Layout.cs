// Stand-in for the game engine's UI (UnityEngine.UI): layout. A content size fitter sets its
// rect's size to the preferred size of the layout elements on its object when the canvases update.
// Also the canvas scaler and the scroll rect with its scrolled content.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float preferredWidth { get; }
        float preferredHeight { get; }
    }

    /// <summary>Sizes its rect to the preferred size of the layout elements on its object whenever the
    /// canvases update: before each frame, as after the engine's canvas rebuild, and on Canvas.ForceUpdateCanvases.</summary>
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, PreferredSize }

        private static readonly List<ContentSizeFitter> _enabled = new List<ContentSizeFitter>();

        static ContentSizeFitter() { Engine.BeforeFrame += FitAll; }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }

        protected override void OnEnable() { _enabled.Add(this); }
        protected override void OnDisable() { _enabled.Remove(this); }

        internal static void FitAll()
        {
            foreach (ContentSizeFitter f in _enabled.ToArray()) if (f != null) f.Fit();
        }

        private void Fit()
        {
            var rt = (RectTransform)transform;
            if (horizontalFit == FitMode.PreferredSize) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Preferred(true));
            if (verticalFit == FitMode.PreferredSize) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Preferred(false));
        }

        private float Preferred(bool horizontal)
        {
            float size = 0f;
            foreach (ILayoutElement e in GetComponents<ILayoutElement>())
                if (!(e is Behaviour b) || b.enabled) size = Mathf.Max(size, horizontal ? e.preferredWidth : e.preferredHeight);
            return size;
        }
    }

    public class VerticalLayoutGroup : UIBehaviour { }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>0 scales the UI by the screen's width against the reference resolution, 1 by its height.</summary>
        public float matchWidthOrHeight { get; set; }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
    }
}
