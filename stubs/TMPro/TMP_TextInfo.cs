// Stand-in for the TextMesh Pro text renderer (TMPro): what a layout of a text yields, its
// characters, lines and links. Positions are in the local space of the text's RectTransform.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public int lineCount;
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    /// <summary>A character of the text (tags are none); index is its position in the text string.
    /// The box of a character spans its line's height, from descender to ascender.</summary>
    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public bool isVisible;
        public float origin;
        public float xAdvance;
        public float ascender;
        public float descender;
        public float baseLine;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float descender;
        public float baseline;
        public float lineHeight;
        public float width;
    }

    /// <summary>A &lt;link="id"&gt;...&lt;/link&gt; of the text: linkIdFirstCharacterIndex and
    /// linkIdLength place the id in the text string, linkTextfirstCharacterIndex and linkTextLength
    /// the linked characters in characterInfo.</summary>
    public struct TMP_LinkInfo
    {
        internal TMP_Text textComponent;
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

        public string GetLinkText()
        {
            var chars = new char[linkTextLength];
            TMP_CharacterInfo[] info = textComponent.textInfo.characterInfo;
            for (int i = 0; i < linkTextLength; i++) chars[i] = info[linkTextfirstCharacterIndex + i].character;
            return new string(chars);
        }
    }
}
