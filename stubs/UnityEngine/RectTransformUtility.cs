// Stand-in for the game engine (UnityEngine): RectTransformUtility for a screen-space overlay
// canvas, where screen and world coordinates coincide. As the engine does without a camera, a
// screen point is cast along +z from 100 units before the screen onto the rectangle's plane; the
// camera argument is not used.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 world;
            return ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world) && rect.rect.Contains(rect.InverseTransformPoint(world));
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            var origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
            Vector3 normal = rect.rotation * Vector3.back;
            float facing = Vector3.Dot(Vector3.forward, normal);
            if (Mathf.Approximately(facing, 0f)) return false;
            float distance = Vector3.Dot(rect.position - origin, normal) / facing;
            if (distance <= 0f) return false;
            worldPoint = origin + Vector3.forward * distance;
            return true;
        }
    }
}
