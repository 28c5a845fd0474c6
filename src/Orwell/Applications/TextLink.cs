using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Orwell.Applications
{
    /// <summary>
    /// A link inside a text, written as a TMP link tag whose id is the target document's id, with its
    /// colour tag right after it. A text holds one TextLink per link.
    /// </summary>
    public class TextLink : HyperLink
    {
        public const string LINK_COLOR_HEX = "4F8FE6";
        public static readonly Color LINK_COLOR = new Color(79f / 255f, 143f / 255f, 230f / 255f);

        public string _linkHash;

        TextMeshProUGUI Text { get { return GetComponent<TextMeshProUGUI>(); } }

        protected override bool IsClicked(PointerEventData eventData)
        {
            int index = Orwell_TextUtilities.FindIntersectingLink(Text, eventData.position, null);
            return index != -1 && Text.textInfo.linkInfo[index].GetLinkID() == _linkHash;
        }

        /// <summary>
        /// Writes the colour into the six hex digits after each "&lt;link="id"&gt;&lt;#" of the link's id.
        /// </summary>
        protected override void ShowColor(Color color)
        {
            string hex = ColorExtension.ColorToHex(color);
            string text = Text.text;
            foreach (TMP_LinkInfo link in Text.textInfo.linkInfo)
            {
                if (link.GetLinkID() != _linkHash)
                    continue;
                int start = link.linkIdFirstCharacterIndex + link.linkIdLength + 4;
                text = text.Remove(start, 6).Insert(start, hex);
            }
            Text.text = text;
            Text.ForceMeshUpdate();
        }
    }
}
