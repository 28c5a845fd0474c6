/*
 * DrawChunkBoxes pairs the TextDataChunk on this object whose Id equals _chunkId with the text's
 * link of the same id, then reads that link's laid-out characters from textInfo. It merges the
 * visible characters into one rectangle per line number and turns each rectangle into a child with
 * an Image and a Button. Each Button is added to the chunk's BackgroundButtons. The text must
 * already be laid out, since only textInfo is read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Draws the background boxes of a text data chunk: one box per line that the chunk's link spans,
/// placed behind the linked characters with its pivot at its upper left corner.
/// </summary>
public class ChunkBoxDrawing : MonoBehaviour
{
    public string _chunkId;

    public static TMP_LinkInfo? FindLinkInfo(string linkId, TMP_Text text)
    {
        TMP_TextInfo info = text.textInfo;
        for (int i = 0; i < info.linkCount; i++)
        {
            if (info.linkInfo[i].GetLinkID() == linkId)
                return info.linkInfo[i];
        }
        return null;
    }

    public void DrawChunkBoxes()
    {
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        TextDataChunk chunk = null;
        // When several chunks on the object share the id, the last one found is used.
        foreach (TextDataChunk c in GetComponents<TextDataChunk>())
            if (c.Id == _chunkId)
                chunk = c;
        TMP_LinkInfo? link = FindLinkInfo(_chunkId, text);
        if (chunk == null || link == null)
        {
            Debug.LogWarning("No chunk or link '" + _chunkId + "' to draw boxes for in " + this);
            return;
        }

        TMP_TextInfo info = text.textInfo;
        var lines = new SortedDictionary<int, Rect>();
        // end is exclusive: a link starting at character 12 with length 5 covers characters 12 to
        // 16.
        int end = link.Value.linkTextfirstCharacterIndex + link.Value.linkTextLength;
        for (int i = link.Value.linkTextfirstCharacterIndex; i < end; i++)
        {
            TMP_CharacterInfo c = info.characterInfo[i];
            // Invisible characters such as spaces don't widen a box, and a line with no visible
            // character gets no box.
            if (!c.isVisible)
                continue;
            float xMin = c.bottomLeft.x, yMin = c.bottomLeft.y, xMax = c.topRight.x, yMax = c.topRight.y;
            Rect line;
            // A later character on a line already seen grows that line's rectangle: x 0..40 merged
            // with 40..48 gives 0..48.
            if (lines.TryGetValue(c.lineNumber, out line))
            {
                xMin = Mathf.Min(line.xMin, xMin);
                yMin = Mathf.Min(line.yMin, yMin);
                xMax = Mathf.Max(line.xMax, xMax);
                yMax = Mathf.Max(line.yMax, yMax);
            }
            Rect r = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
            lines[c.lineNumber] = r;
        }

        foreach (KeyValuePair<int, Rect> line in lines)
        {
            GameObject box = new GameObject("chunk box '" + _chunkId + "' line " + line.Key, typeof(Image), typeof(Button));
            RectTransform rt = box.transform as RectTransform;
            rt.SetParent(transform, false);
            // With the pivot at the upper left, placing the box at (xMin, yMax) lays it over the
            // line's rectangle in the text's local space.
            rt.pivot = new Vector2(0f, 1f);
            rt.sizeDelta = line.Value.size;
            rt.localPosition = new Vector3(line.Value.xMin, line.Value.yMax, 0f);
            box.GetComponent<Image>().raycastTarget = false;
            chunk.BackgroundButtons.Add(box.GetComponent<Button>());
        }
    }
}
