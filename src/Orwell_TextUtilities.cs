using UnityEngine;
using TMPro;

/// <summary>
/// Text helpers beside those of the text renderer.
/// </summary>
public static class Orwell_TextUtilities
{
    /// <summary>
    /// The index in textInfo.linkInfo of the link whose characters lie under a screen position, or -1.
    /// The text is on an overlay canvas, where screen and world positions are the same; the camera is
    /// not needed there.
    /// </summary>
    public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
    {
        Vector3 local = text.transform.InverseTransformPoint(position);
        TMP_TextInfo info = text.textInfo;
        for (int i = 0; i < info.linkCount; i++)
        {
            TMP_LinkInfo link = info.linkInfo[i];
            for (int c = link.linkTextfirstCharacterIndex; c < link.linkTextfirstCharacterIndex + link.linkTextLength; c++)
            {
                TMP_CharacterInfo character = info.characterInfo[c];
                if (local.x >= character.bottomLeft.x && local.x <= character.topRight.x
                    && local.y >= character.bottomLeft.y && local.y <= character.topRight.y)
                    return i;
            }
        }
        return -1;
    }
}
