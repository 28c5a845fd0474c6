using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text paragraph. Primarily used wtihin <see cref="Orwell.Documents.OnlinePresence"/>
/// </summary>
[Serializable]
public class TextParagraph : IInteractiveElement
{
    [SerializeField]
    public List<TextContent> _textContents;

    public TextParagraph()
    {
    }

    /// <summary>
    /// Gets the text.
    /// </summary>
    /// <value>The text.</value>
    public string Text{
        get{
            if (_textContents == null)
                return string.Empty;

            string t = string.Empty;
            // The pieces are joined in list order with their TMP tags, for example a simple "a"
            // followed by a draggable "b" gives "a<link=...>b</color></link>".
            for (int i = 0; i < _textContents.Count; i++)
                t += _textContents[i].GetText();
			
            return t;
        }
    }

    /// <summary>
    /// Gets the raw text.
    /// </summary>
    /// <value>The raw text.</value>
    public string RawText{
        get {
            if (_textContents == null)
                return string.Empty;

            string t = string.Empty;
            foreach (TextContent c in _textContents)
                t += c.GetRawText();
			
            return t;
        }
    }

    /// <summary>
    /// Adds a text content.
    /// </summary>
    /// <param name="c">The text content.</param>
    public void AddTextContent(TextContent c)
    {
        if (_textContents == null)
            _textContents = new List<TextContent>();
        _textContents.Add(c);
    }

    /// <summary>
    /// Adds text contents.
    /// </summary>
    /// <param name="contents">Contents.</param>
    public void AddTextContents(List<TextContent> contents)
    {
        if (_textContents == null)
            _textContents = new List<TextContent>();
				
        _textContents.AddRange(contents);
    }

    /// <summary>
    /// Checks if any subelement can be dragged.
    /// </summary>
    /// <returns><c>true</c>, if be dragged was caned, <c>false</c> otherwise.</returns>
    public bool CanBeDragged()
    {
        // This and the other scans below throw when no contents were ever added, unlike Text and
        // RawText.
        foreach (TextContent c in _textContents)
        {
            bool isVariableContent = c is TextContentVariable;
            // A variable content counts as draggable only when it wraps an inner draggable, and
            // its id is then taken from that inner chunk.
            if (c is TextContentDraggable ||
                (isVariableContent && (c as TextContentVariable)._innerTextContentDraggable != null)
            )
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks if any subelement can be clicked.
    /// </summary>
    /// <returns><c>true</c>, if be clicked was caned, <c>false</c> otherwise.</returns>
    public bool CanBeClicked()
    {
        foreach (TextContent c in _textContents)
        {
            if (c is TextContentClickable)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Checks if it can be interacted wit at all.
    /// </summary>
    /// <returns><c>true</c>, if be interacted with was caned, <c>false</c> otherwise.</returns>
    public bool CanBeInteractedWith()
    {
        return this.CanBeDragged() || this.CanBeClicked();
    }

    /// <summary>
    /// Gets the chunk identifiers of all subelements which can be dragged. 
    /// Id is there but not what an Id is.
    /// </summary>
    /// <returns>The chunk identifiers.</returns>
    public List<string> GetChunkIds()
    {
        List<string> ids = new List<string>();

        foreach (TextContent c in _textContents)
        {
            bool isVariableContent = c is TextContentVariable;
            if (c is TextContentDraggable ||
                (isVariableContent && (c as TextContentVariable)._innerTextContentDraggable != null)
            ) 
            {
                if (isVariableContent)
                    ids.Add((c as TextContentVariable)._innerTextContentDraggable.DataChunkId);
                else
                    ids.Add((c as TextContentDraggable).DataChunkId);
            }
        }

        return ids;
    }

    /// <summary>
    /// Gets the chunk identifiers of all subelements which can be dragged. 
    /// Id is there but not what an Id is.
    /// </summary>
    /// <returns>The chunk identifiers.</returns>
    public string GetChunkIdsConcatenated()
    {
        string ids = string.Empty;
        int index = 0;

        foreach(string s in GetChunkIds())
        {
            // Ids are joined with ", ", for example "a, b", and no draggable contents give an
            // empty string.
            if (index > 0)
                ids += ", ";
            ids += s;
            index++;
        }
            
        return ids;
    }

    /// <summary>
    /// Gets the link identifiers of all subelements which can be clicked (-> link it to another document). 
    /// Id is there but not what an Id is.
    /// </summary>
    /// <returns>The link ids.</returns>
    public string GetLinkIds() 
    {
        string ids = string.Empty;
        int index = 0;

        foreach (TextContent c in _textContents)
        {
            if (c is TextContentClickable)
            {
                if (index > 0)
                    ids += ", ";
                ids += (c as TextContentClickable)._documentLinkId;
                index++;
            }
        }
        return ids;
    }
}
