using UnityEngine;

namespace Orwell.Applications
{
    /// <summary>
    /// A link inside a text, written as a TMP link tag whose id is the target document's id.
    /// </summary>
    public class TextLink : HyperLink
    {
        public const string LINK_COLOR_HEX = "4F8FE6";
        public static readonly Color LINK_COLOR = new Color(79f / 255f, 143f / 255f, 230f / 255f);

        public string _linkHash;
    }
}
