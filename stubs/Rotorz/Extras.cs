// Stand-in for the Rotorz extras library: the game's files import its namespace Rotorz.Extras
// but use none of its types.
namespace Rotorz.Extras
{
    internal static class NamespaceAnchor
    {
    }
}
