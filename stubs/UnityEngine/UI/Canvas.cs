// Stand-in for the game engine (UnityEngine): the canvas that UI graphics are drawn on, and the
// canvas group, whose interactable state applies to the controls below it (its alpha is kept).
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }

        /// <summary>Brings the layout of every active canvas up to date now, instead of at the end of the frame.</summary>
        public static void ForceUpdateCanvases()
        {
            ContentSizeFitter.FitAll();
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}
