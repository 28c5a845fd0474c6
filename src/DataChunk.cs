using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Orwell.Saving;

/// <summary>
/// A piece of evidence in a document (a text or an image) that the flow unlocks, the player discovers
/// by seeing it, drags onto a profile or ignores, and that may conflict with other chunks. Every copy
/// of a chunk id registers with Cosmos when it is initialised.
/// </summary>
[Serializable]
public abstract class DataChunk : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
    IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public const string NORMAL_COLOR_HEX = "2FB4E9";
    public const string IGNORE_COLOR_HEX = "8A8A8A";
    const string CONFLICT_COLOR_HEX = "E94F9B";
    public const float DISCOVERY_ANIMATION_TIME = 0.15f;

    [SerializeField]
    string _id;

    public bool _chunkUIUnlocked;
    protected bool _colorsDirty;
    protected bool _isHoveringTextOrImageArea;

    NewDataChunkState _chunkState;
    Document _document;
    bool _wasDiscovered;
    bool _interactionsBlocked;
    bool _wasSubmitted;
    bool _wasInsertedIntoProfile;
    bool _isIgnored;
    bool _hasExpired;
    bool _inactiveDueToConflict;
    bool _alreadyHasMorePreciseData;

    public string Id { get { return _id; } set { _id = value; } }
    public NewDataChunkState ChunkState { get { return _chunkState; } }
    public bool ChunkStateUnlocked { get { return _chunkState != null; } }
    public bool WasDiscovered { get { return _wasDiscovered; } }

    public Document Document
    {
        get
        {
            if (_document == null)
            {
                Document[] documents = GetComponentsInParent<Document>(true);
                if (documents.Length > 0)
                    _document = documents[0];
            }
            return _document;
        }
    }

    public bool WasSubmitted
    {
        get { return _wasSubmitted; }
        set
        {
            _wasSubmitted = value;
            if (value && IsRecordingSession())
                SaveGameManager.Instance.AddSubmittedChunkToSession(Id);
            ChangeState(d => d.UpdateUnprocessedChunkCount());
        }
    }

    public bool WasInsertedIntoProfile
    {
        get { return _wasInsertedIntoProfile; }
        set { _wasInsertedIntoProfile = value; ChangeState(d => d.UpdateUnprocessedChunkCount()); }
    }

    public bool IsIgnored
    {
        get { return _isIgnored; }
        set { _isIgnored = value; ChangeState(d => { d.UpdateIgnoredChunkCount(); d.UpdateUnprocessedChunkCount(); }); }
    }

    public bool HasExpired
    {
        get { return _hasExpired; }
        set { _hasExpired = value; ChangeState(d => d.UpdateUnprocessedChunkCount()); }
    }

    public bool InactiveDueToInsertingOtherConflictingChunk
    {
        get { return _inactiveDueToConflict; }
        set { _inactiveDueToConflict = value; ChangeState(d => d.UpdateUnprocessedChunkCount()); }
    }

    public bool AlreadyHasMorePreciseData
    {
        get { return _alreadyHasMorePreciseData; }
        set { _alreadyHasMorePreciseData = value; ChangeState(d => d.UpdateUnprocessedChunkCount()); }
    }

    /// <summary>
    /// Unlocked, discovered, and neither used nor made void: the player still has to deal with it.
    /// </summary>
    public bool IsUnprocessed
    {
        get
        {
            return _chunkUIUnlocked && _wasDiscovered && !_isIgnored && !_wasSubmitted && !_wasInsertedIntoProfile
                && !_hasExpired && !_inactiveDueToConflict && !_alreadyHasMorePreciseData;
        }
    }

    void ChangeState(Action<Document> updateCount)
    {
        _colorsDirty = true;
        if (Document != null)
            updateCount(Document);
    }

    static bool IsRecordingSession()
    {
        SaveGameManager manager = SaveGameManager.Instance;
        return manager != null && manager.CurrentSession != null && !manager.UpdatingGameFromSaveGame;
    }

    /// <summary>
    /// Registers the chunk with Cosmos; a chunk that the flow has not unlocked starts locked.
    /// </summary>
    public virtual void Initialize()
    {
        Cosmos.GetInstance().Add(this);
        if (!_chunkUIUnlocked)
            Lock();
    }

    /// <summary>
    /// An unlocked chunk is discovered once it is shown, that is once its object is active.
    /// </summary>
    protected virtual void Update()
    {
        if (_chunkUIUnlocked && !_wasDiscovered && !(SaveGameManager.Instance != null && SaveGameManager.Instance.UpdatingGameFromSaveGame))
            FlagChunkAsDiscovered();
        UpdateColors();
    }

    public abstract List<ChunkFlashAnimation> GetFlashAnimator();

    protected abstract void ShowDiscoveryAnimation();

    protected abstract IEnumerator ShowOpenInToolAnimation();

    public virtual void FlagChunkAsDiscovered(bool unblockInteractions = true)
    {
        _interactionsBlocked = !unblockInteractions;
        _colorsDirty = true;
        if (_wasDiscovered)
            return;

        _wasDiscovered = true;
        ShowDiscoveryAnimation();
        if (IsRecordingSession())
            SaveGameManager.Instance.AddDiscoveredChunkToSessionChunks(Id);
        if (Document != null)
        {
            Document.UpdateUndiscoveredChunkAndUnvisitedLinkCount();
            Document.UpdateUnprocessedChunkCount();
        }
    }

    public abstract RectTransform GetChunkRect();

    public abstract Vector2[] GetChunkBounds();

    protected abstract bool IsThereAnotherUnlockedChunkUI();

    public abstract void UpdateColors(bool force = false);

    public void ForceUpdateColors()
    {
        UpdateColors(true);
    }

    /// <summary>
    /// The colours of the chunk's boxes: its own colour while it can be used, the ignore colour while
    /// ignored, the conflict colour while it conflicts, and grey once it was used or made void.
    /// </summary>
    protected ColorBlock GetColorBlock()
    {
        string hex = NORMAL_COLOR_HEX;
        if (_wasInsertedIntoProfile || _inactiveDueToConflict || _alreadyHasMorePreciseData || _hasExpired)
            hex = "D0D0D0";
        else if (_isIgnored)
            hex = IGNORE_COLOR_HEX;
        else if (HasConflictingDataChunks())
            hex = CONFLICT_COLOR_HEX;

        Color color = HexToColor(hex);
        ColorBlock colors = ColorBlock.defaultColorBlock;
        colors.normalColor = color;
        colors.highlightedColor = Color.Lerp(color, Color.white, 0.3f);
        colors.pressedColor = Color.Lerp(color, Color.black, 0.2f);
        return colors;
    }

    static Color HexToColor(string hex)
    {
        int rgb = Convert.ToInt32(hex, 16);
        return new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
    }

    /// <summary>
    /// Shows the chunk as plain text until the flow unlocks it with its state.
    /// </summary>
    public virtual void Lock()
    {
        _chunkUIUnlocked = false;
        _colorsDirty = true;
        UpdateDocumentCounts();
    }

    public virtual void Unlock(NewDataChunkState state)
    {
        _chunkState = state;
        _chunkUIUnlocked = true;
        _colorsDirty = true;
        UpdateDocumentCounts();
    }

    void UpdateDocumentCounts()
    {
        if (Document == null)
            return;
        Document.UpdateUndiscoveredChunkAndUnvisitedLinkCount();
        Document.UpdateUnprocessedChunkCount();
        Document.UpdateIgnoredChunkCount();
    }

    protected abstract bool IsChunkHovered();

    public abstract void Highlight(bool b);

    public bool HasConflictingDataChunks()
    {
        return _chunkState != null && _chunkState.ConflictingDataChunks != null && _chunkState.ConflictingDataChunks.Count > 0;
    }

    /// <summary>
    /// Whether the player has found a chunk that this one conflicts with.
    /// </summary>
    public bool HasConflictingCounterpieceFound()
    {
        if (!HasConflictingDataChunks())
            return false;
        foreach (string conflictingId in _chunkState.ConflictingDataChunks)
        {
            List<DataChunk> chunks = Cosmos.GetInstance().GetDataChunks(conflictingId);
            if (chunks != null && chunks.Any(c => c != null && c._chunkUIUnlocked && c.WasDiscovered))
                return true;
        }
        return false;
    }

    public bool CanBeIgnoredOrUnIngnored()
    {
        return _chunkUIUnlocked && _wasDiscovered && !_wasInsertedIntoProfile && !_hasExpired
            && !_inactiveDueToConflict && !_alreadyHasMorePreciseData;
    }

    public void ToggleChunkIgnore()
    {
        Cosmos.GetInstance().ToggleIgnoreChunks(this, Id);
    }

    /// <summary>
    /// Counts the bookmark states that the chunk's state leads to: all that follow it, and those
    /// that run as soon as it is submitted, reached through states that don't wait for the player.
    /// </summary>
    public void GetNumberOfUnlockingBookmarks(ref int followingBookmarkCount, ref int bookmarksUnlockedImmediately)
    {
        followingBookmarkCount = CountFollowingBookmarkStates(_chunkState, false, new HashSet<FlowState>());
        bookmarksUnlockedImmediately = CountFollowingBookmarkStates(_chunkState, true, new HashSet<FlowState>());
    }

    /// <summary>
    /// The bookmark states not yet run after the state, along its connections as the flow follows
    /// them: an emerging one goes on with its parent's next states.
    /// </summary>
    static int CountFollowingBookmarkStates(FlowState state, bool immediately, HashSet<FlowState> visited)
    {
        if (state == null || !state.HasConnectionsOut())
            return 0;
        int count = 0;
        IEnumerable<FlowState> next = state.ConnectionsOut.SelectMany(c => c.Direction == FlowStateConnection.DirectionType.Emerge
            ? c.Target.ConnectionsOut.Where(p => p.Direction != FlowStateConnection.DirectionType.Submerge).Select(p => p.Target)
            : new[] { c.Target });
        foreach (FlowState following in next)
        {
            if (!visited.Add(following) || immediately && following.WaitsForUserInteraction())
                continue;
            if (following is NewBookmarkState && !following.WasExecuted)
                count++;
            count += CountFollowingBookmarkStates(following, immediately, visited);
        }
        return count;
    }

    bool CanBeUsed()
    {
        return _chunkUIUnlocked && _wasDiscovered && !_interactionsBlocked;
    }

    protected abstract void PointerExitEvent(PointerEventData eventData);

    protected abstract void PointerDownEvent(PointerEventData eventData);

    protected abstract void PointerUpEvent(PointerEventData eventData);

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isHoveringTextOrImageArea = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isHoveringTextOrImageArea = false;
        PointerExitEvent(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (CanBeUsed() && IsChunkHovered())
            PointerDownEvent(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (CanBeUsed())
            PointerUpEvent(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (CanBeUsed() && IsChunkHovered())
            StartCoroutine(ShowOpenInToolAnimation());
    }

    /// <summary>
    /// A used or void chunk stays where it is; the others are dragged with the scene's chunk drag tool.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!CanBeUsed() || !IsChunkHovered() || _wasInsertedIntoProfile || _isIgnored || _hasExpired
            || _inactiveDueToConflict || _alreadyHasMorePreciseData)
            return;
        DragChunkTool tool = FindObjectOfType<DragChunkTool>();
        if (tool != null)
            tool.BeginDrag(this, eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        DragChunkTool tool = FindObjectOfType<DragChunkTool>();
        if (tool != null && tool.DataChunkDragged == this)
            tool.Drag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DragChunkTool tool = FindObjectOfType<DragChunkTool>();
        if (tool != null && tool.DataChunkDragged == this)
            tool.EndDrag(eventData);
    }
}
