using UnityEngine;
using TMPro;

/// <summary>
/// Text helpers beside those of the text renderer.
/// </summary>
public static class Orwell_TextUtilities
{
    /// <summary>
    /// The index in textInfo.linkInfo of the link under a screen position, or -1.
    /// </summary>
    public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
    {
        throw new System.NotImplementedException();
    }
}
