// Stand-in for the game engine's assertions (UnityEngine.Assertions): the game's files import the
// namespace but call none of its types.
namespace UnityEngine.Assertions
{
    internal static class NamespaceAnchor
    {
    }
}
