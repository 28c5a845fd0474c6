// Stand-in for the UnityQuery library: GameObjects.SetParent, and its namespace
// UnityQuery.Components that the game's files import.
using UnityEngine;

namespace UnityQuery
{
    public static class GameObjects
    {
        /// <summary>Moves child under parent, keeping its world position, rotation and scale.</summary>
        public static void SetParent(GameObject child, GameObject parent)
        {
            SetParent(child, parent.transform);
        }

        public static void SetParent(GameObject child, Transform parent)
        {
            child.transform.SetParent(parent);
        }
    }
}

namespace UnityQuery.Components
{
    internal static class NamespaceAnchor
    {
    }
}
