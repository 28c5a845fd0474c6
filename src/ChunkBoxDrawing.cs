using UnityEngine;
using TMPro;

/// <summary>
/// Draws the background boxes of a text data chunk: one box per line that the chunk's link spans.
/// </summary>
public class ChunkBoxDrawing : MonoBehaviour
{
    public string _chunkId;

    public static TMP_LinkInfo? FindLinkInfo(string linkId, TMP_Text text)
    {
        throw new System.NotImplementedException();
    }

    public void DrawChunkBoxes()
    {
        throw new System.NotImplementedException();
    }
}
