// Stand-in for the game engine (UnityEngine): gizmos, which only the editor's scene view draws; a
// player, as here, draws nothing. The colour is kept.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
