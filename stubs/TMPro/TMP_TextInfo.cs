// Stand-in for the TextMesh Pro text renderer (TMPro): what a layout of a text yields, its
// characters and links. Positions are in the local space of the text's RectTransform.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    /// <summary>A character of the text (tags are none). The box of a character spans its line's
    /// height, from bottomLeft to topRight.</summary>
    public struct TMP_CharacterInfo
    {
        public int lineNumber;
        public bool isVisible;
        public float origin;
        public float xAdvance;
        public Vector3 bottomLeft;
        public Vector3 topRight;
    }

    /// <summary>A &lt;link="id"&gt;...&lt;/link&gt; of the text: linkIdFirstCharacterIndex and
    /// linkIdLength place the id in the text string, linkTextfirstCharacterIndex and linkTextLength
    /// the linked characters in characterInfo.</summary>
    public struct TMP_LinkInfo
    {
        internal string linkId;
        public int hashCode;
        public int linkIdFirstCharacterIndex;
        public int linkIdLength;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        public string GetLinkID()
        {
            return linkId ?? string.Empty;
        }
    }
}
