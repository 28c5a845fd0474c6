// Stand-in for the TextMesh Pro text renderer (TMPro): the hash of link ids and the hit tests of a
// screen point against a text's layout, the point cast onto the text's plane as the engine does.
using UnityEngine;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        /// <summary>The hash the renderer gives link ids: hash = ((hash &lt;&lt; 5) + hash) ^ character, from 0.</summary>
        public static int GetSimpleHashCode(string s)
        {
            int hashCode = 0;
            for (int i = 0; i < s.Length; i++) hashCode = ((hashCode << 5) + hashCode) ^ s[i];
            return hashCode;
        }

        /// <summary>The index in textInfo.linkInfo of the link under the point, or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            TMP_TextInfo info = text.textInfo;
            Vector3 local = ToLocal(text, position, camera);
            for (int i = 0; i < info.linkCount; i++)
            {
                TMP_LinkInfo link = info.linkInfo[i];
                for (int j = 0; j < link.linkTextLength; j++)
                    if (Contains(info.characterInfo[link.linkTextfirstCharacterIndex + j], local)) return i;
            }
            return -1;
        }

        /// <summary>The index in textInfo.characterInfo of the character under the point, or -1.</summary>
        public static int FindIntersectingCharacter(TMP_Text text, Vector3 position, Camera camera, bool visibleOnly)
        {
            TMP_TextInfo info = text.textInfo;
            Vector3 local = ToLocal(text, position, camera);
            for (int i = 0; i < info.characterCount; i++)
            {
                TMP_CharacterInfo c = info.characterInfo[i];
                if ((!visibleOnly || c.isVisible) && Contains(c, local)) return i;
            }
            return -1;
        }

        public static bool IsIntersectingRectTransform(RectTransform rectTransform, Vector3 position, Camera camera)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, position, camera);
        }

        private static Vector3 ToLocal(TMP_Text text, Vector3 position, Camera camera)
        {
            Vector3 world;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(text.rectTransform, position, camera, out world);
            return text.transform.InverseTransformPoint(world);
        }

        private static bool Contains(TMP_CharacterInfo c, Vector3 p)
        {
            return p.x >= c.bottomLeft.x && p.x <= c.topRight.x && p.y >= c.bottomLeft.y && p.y <= c.topRight.y;
        }
    }
}
