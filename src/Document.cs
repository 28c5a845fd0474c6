/*
 * Subclasses fix their type in SetDocumentType, which Awake calls before the document registers
 * with Cosmos. Every count is computed anew on each read by scanning all child objects, inactive
 * ones included, and keeping only the chunks and links this document owns. The virtual Get methods
 * return these counts or their sum, and subclasses may override them; they must also implement the
 * three Update methods.
 */
using System;
using System.Linq;
using UnityEngine;
using Orwell.Applications;

/// <summary>
/// A document of the game world (a mail, a website page, a website header...) that holds data chunks
/// and links, and counts those the player has not yet discovered, visited, processed or ignored. It
/// registers with Cosmos when it wakes.
/// </summary>
[Serializable]
public abstract class Document : MonoBehaviour
{
    public enum DocumentType
    {
        Mail,
        Website,
        WebsiteHeader,
        Chat,
        InsiderDocument
    }

    public string _id;
    public string _baseId;
    public string _displayName;
    public DocumentType _documentType;
    public int _reachableAtDay;
    public bool _wasUpdated;
    public bool _wasViewed;
    public PlayClipButton _playClipButton;

    /// <summary>
    /// An empty or null base id or display name falls back to _id.
    /// </summary>
    public string BaseId { get { return string.IsNullOrEmpty(_baseId) ? _id : _baseId; } }
    public string DisplayName { get { return string.IsNullOrEmpty(_displayName) ? _id : _displayName; } }
    public int ReachableAtDay { get { return _reachableAtDay; } }

    /// <summary>
    /// Undiscovered and ignored chunks count only once their chunk UI is unlocked, while
    /// unprocessed chunks count whatever their UI state.
    /// </summary>
    public int UndiscoveredChunkCount { get { return OwnChunks().Count(c => c._chunkUIUnlocked && !c.WasDiscovered); } }
    public int UnvisitedLinkCount { get { return GetComponentsInChildren<HyperLink>(true).Count(l => Owns(l) && !l.WasVisited); } }
    public int UnprocessedChunkCount { get { return OwnChunks().Count(c => c.IsUnprocessed); } }
    public int IgnoredChunkCount { get { return OwnChunks().Count(c => c._chunkUIUnlocked && c.IsIgnored); } }

    DataChunk[] OwnChunks()
    {
        return GetComponentsInChildren<DataChunk>(true).Where(Owns).ToArray();
    }

    bool Owns(Component c)
    {
        // Unity lists the object itself first and then its ancestors, so index 0 is the nearest
        // Document; a chunk inside a nested document belongs to that document, not to this one.
        return c.GetComponentsInParent<Document>(true)[0] == this;
    }

    protected virtual void Awake()
    {
        // The type is set before Cosmos.Add runs, so it is already in place when the document is
        // registered.
        SetDocumentType();
        Cosmos.GetInstance().Add(this);
    }

    protected abstract void SetDocumentType();

    public virtual bool IsReachableByBookmarks()
    {
        return true;
    }

    public virtual bool IsNotReachableDueToUpdate()
    {
        return false;
    }

    public abstract void UpdateUnprocessedChunkCount();

    public abstract void UpdateUndiscoveredChunkAndUnvisitedLinkCount();

    public abstract void UpdateIgnoredChunkCount();

    public virtual int GetUndiscoveredChunkAndUnvisitedLinkCount()
    {
        // For example, 2 undiscovered chunks and 3 unvisited links give 5.
        return UndiscoveredChunkCount + UnvisitedLinkCount;
    }

    public virtual int GetUnprocessedChunkCount()
    {
        return UnprocessedChunkCount;
    }

    public virtual int GetIgnoredChunkCount()
    {
        return IgnoredChunkCount;
    }
}
