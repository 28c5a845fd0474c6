// Stand-in for the game engine (UnityEngine): cameras. The game's UI is drawn on a screen-space
// overlay canvas, which needs none; a camera here is only passed along (PointerEventData,
// RectTransformUtility) and found as Camera.main.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera of an active object tagged MainCamera.</summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }
    }
}
