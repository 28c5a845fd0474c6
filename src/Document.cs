using System;
using UnityEngine;

/// <summary>
/// A document of the game world (a mail, a website page, a website header...) that holds data chunks
/// and links, and counts those the player has not yet discovered, visited, processed or ignored.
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

    public string BaseId { get { throw new NotImplementedException(); } }
    public string DisplayName { get { throw new NotImplementedException(); } }
    public int ReachableAtDay { get { throw new NotImplementedException(); } }
    public int UndiscoveredChunkCount { get { throw new NotImplementedException(); } }
    public int UnvisitedLinkCount { get { throw new NotImplementedException(); } }
    public int UnprocessedChunkCount { get { throw new NotImplementedException(); } }
    public int IgnoredChunkCount { get { throw new NotImplementedException(); } }

    protected virtual void Awake()
    {
        throw new NotImplementedException();
    }

    protected abstract void SetDocumentType();

    public virtual bool IsReachableByBookmarks()
    {
        throw new NotImplementedException();
    }

    public virtual bool IsNotReachableDueToUpdate()
    {
        throw new NotImplementedException();
    }

    public abstract void UpdateUnprocessedChunkCount();

    public abstract void UpdateUndiscoveredChunkAndUnvisitedLinkCount();

    public abstract void UpdateIgnoredChunkCount();

    public abstract int GetUndiscoveredChunkAndUnvisitedLinkCount();

    public abstract int GetUnprocessedChunkCount();

    public abstract int GetIgnoredChunkCount();
}
