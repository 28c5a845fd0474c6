using System;
using UnityEngine;

[Serializable]
/// <summary>
/// Abstract class for arbitrary text content.
/// </summary>
public abstract class TextContent
{
    /// <summary>
    /// MAXTEXTLENGTH is not read anywhere in these classes.
    /// </summary>
    protected static readonly int MAXTEXTLENGTH = 300;

    [TextAreaAttribute(3, 10)]
    [SerializeField]
    protected string m_text;

    /// <summary>
    /// Gets the text stored in a text content.
    /// </summary>
    /// <returns>The text.</returns>
    public abstract string GetText();

    /// <summary>
    /// Gets the unmodified text stored in a text content.
    /// </summary>
    /// <returns>The text unmodified.</returns>
	public string GetRawText()
    {
        return m_text;
    }
}

/// <summary>
/// Text content click to to be used in a tooltip. Clicking on this text will lead to a <see cref="Orwell.UI.DesktopSystem.BookmarkBaseData"/>
/// and appear in the provided <see cref="Orwell.UI.BookmarkSystem.BookmarkTool"/>. For more information see: <see cref="Orwell.UI.BookmarkSystem.BookmarkTool"/>
/// </summary>
public class TextContentClickable : TextContent
{
    public string _documentLinkId;

    /// <summary>
    /// Initializes a new instance of the <see cref="TextContentClickable"/> class.
    /// </summary>
    /// <param name="text">Text.</param>
    /// <param name="documentIdLink">Document identifier link.</param>
    public TextContentClickable(string text, string documentIdLink)
    {
        m_text = text;
        _documentLinkId = documentIdLink;
    }

    public override string GetText()
    {
        // The link id is the document to open, so TMP link lookups on this text resolve to that
        // document id.
        return EmbraceTextWithTMPTags(_documentLinkId, m_text);
    }

    /// <summary>
    /// Embaces the text with TMP link tags. Adds id and colorization. Used in <see cref="Orwell.Layers.DataLayer.CreateText"/>.
    /// </summary>
    /// <returns>The text with tm p tags.</returns>
    /// <param name="id">Identifier.</param>
    /// <param name="text">Text.</param>
    public static string EmbraceTextWithTMPTags(string id, string text)
    {
        // The "<#hex>" colour form used here is closed by the same "</color>" as the
        // "<color=#hex>" form used by draggable chunks.
        return "<link=\"" + id + "\"><#" + Orwell.Applications.TextLink.LINK_COLOR_HEX + ">" + text + "</color></link>";
    }
}

/// <summary>
/// Text content draggable. Use this to add text content which can be dragged by the user.  
/// </summary>
[Serializable]
public class TextContentDraggable : TextContent
{
    public TextContentDraggable(string text, string dataChunkId)
    {
        m_text = text;
        _dataChunkId = dataChunkId;
    }

    /// <summary>
    /// Gets the data chunk identifier.
    /// </summary>
    /// <value>The data chunk identifier.</value>
    public string DataChunkId
    {
        get
        {
            return _dataChunkId;
        }
    }

    /// <summary>
    /// Gets or sets the data chunk.
    /// </summary>
    /// <value>The data chunk.</value>
    public DataChunk DataChunk
    {
        get
        {
            return _dataChunk;
        }

        set
        {
            _dataChunk = value;
        }
    }

    public override string GetText()
    {
        return EmbraceTextWithTMPTags(_dataChunkId, m_text);
    }
	
    /// <summary>
    /// Embaces the text with TMP link tags. Adds id and colorization.
    /// </summary>
    /// <returns>The text with tm p tags.</returns>
    /// <param name="id">Identifier.</param>
    /// <param name="text">Text.</param>
    public static string EmbraceTextWithTMPTags(string id, string text)
    {
        // This exact tag layout is what TextDataChunk.SetTextColor counts through to find and
        // overwrite the six hex digits, so changing it breaks recolouring.
        return "<link=\"" + id + "\"><color=#" + global::DataChunk.NORMAL_COLOR_HEX + ">" + text + "</color></link>";
    }

    [SerializeField]
    string _dataChunkId;

    /// <summary>
    /// For tick editor only.
    /// </summary>
    public DataChunk _dataChunk;
}

/// <summary>
/// Text content with interaction.
/// </summary>
[Serializable]
public class TextContentInteractive
{
    protected static readonly int MAXTEXTLENGTH = 300;

    [TextAreaAttribute(3, 10)]
    [SerializeField]
    protected string m_text;
	
    public TextContentInteractive()
    {
    }

    public string GetText()
    {
        return m_text;
    }

}

/// <summary>
/// Text content simple. This text content class can be used when you just need some simple text content.
/// </summary>
[Serializable]
public class TextContentSimple : TextContent
{
    public TextContentSimple(string text)
    {
        m_text = text;
    }

    public override string GetText()
    {
        return m_text;
    }
}

/// <summary>
/// Text content variable. This class is used when the content should change depending on a variable value.  
/// </summary>
[Serializable]
public class TextContentVariable : TextContent
{
    public TextContentVariable(string text, string attributeKey, string attributeValue, TextContentDraggable innerChunk)
    {
        m_text = text;
        _attributeKey = attributeKey;
        _attributeValue = attributeValue;
        _innerTextContentDraggable = innerChunk;
    }
	
    public override string GetText()
    {
        // Without an inner draggable the plain text is shown, and otherwise the inner chunk's
        // tagged text replaces m_text entirely.
        if (_innerTextContentDraggable == null)
            return m_text;

        return _innerTextContentDraggable.GetText();
    }
	
    public string _attributeValue;
    public string _attributeKey;

    public TextContentDraggable _innerTextContentDraggable;
}
