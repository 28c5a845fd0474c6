// Stand-in for the game engine (UnityEngine): cameras. The game's UI is drawn on a screen-space
// overlay canvas, which needs none; a camera here is only passed along (PointerEventData,
// RectTransformUtility).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }
}
