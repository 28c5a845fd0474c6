// Stand-in for the Unity UI Extensions library: HorizontalContentFitter, which sizes its rect's width
// to span its children. The game's files reach it through UnityEngine.UI.
namespace UnityEngine.UI
{
    public class HorizontalContentFitter : MonoBehaviour
    {
        public RectTransform GetRectTransform()
        {
            return transform as RectTransform;
        }

        /// <summary>Sets the width to the span from the left edge of the leftmost active child to the
        /// right edge of the rightmost one, in this rect's local space.</summary>
        public void UpdateSize()
        {
            RectTransform rt = GetRectTransform();
            float left = float.MaxValue, right = float.MinValue;
            foreach (Transform child in rt)
            {
                var c = child as RectTransform;
                if (c == null || !c.gameObject.activeSelf) continue;
                Rect r = c.rect;
                left = Mathf.Min(left, c.localPosition.x + r.xMin * c.localScale.x);
                right = Mathf.Max(right, c.localPosition.x + r.xMax * c.localScale.x);
            }
            if (left > right) return;
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, right - left);
        }
    }
}
