// Stand-in for the game engine's UI (UnityEngine.UI): the shadow and outline effects drawn around a graphic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; }
        public Vector2 effectDistance { get; set; }
    }

    public class Outline : Shadow { }
}
