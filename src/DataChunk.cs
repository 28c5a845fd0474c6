using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A piece of evidence in a document (a text or an image) that the player discovers, drags onto a
/// profile, ignores, or sees conflict with other chunks. Every copy of a chunk id registers with Cosmos.
/// </summary>
[Serializable]
public abstract class DataChunk : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
    IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public const string NORMAL_COLOR_HEX = "2FB4E9";
    public const string IGNORE_COLOR_HEX = "8A8A8A";
    public const float DISCOVERY_ANIMATION_TIME = 0.15f;

    [SerializeField]
    string _id;

    public bool _chunkUIUnlocked;
    protected bool _colorsDirty;
    protected bool _isHoveringTextOrImageArea;

    public string Id { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public NewDataChunkState ChunkState { get { throw new NotImplementedException(); } }
    public bool ChunkStateUnlocked { get { throw new NotImplementedException(); } }
    public Document Document { get { throw new NotImplementedException(); } }
    public bool WasDiscovered { get { throw new NotImplementedException(); } }
    public bool WasSubmitted { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public bool WasInsertedIntoProfile { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public bool IsIgnored { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public bool HasExpired { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public bool InactiveDueToInsertingOtherConflictingChunk { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public bool AlreadyHasMorePreciseData { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

    public virtual void Initialize()
    {
        throw new NotImplementedException();
    }

    protected virtual void Update()
    {
        throw new NotImplementedException();
    }

    public virtual List<ChunkFlashAnimation> GetFlashAnimator()
    {
        throw new NotImplementedException();
    }

    protected virtual void ShowDiscoveryAnimation()
    {
        throw new NotImplementedException();
    }

    protected virtual IEnumerator ShowOpenInToolAnimation()
    {
        throw new NotImplementedException();
    }

    public virtual void FlagChunkAsDiscovered(bool unblockInteractions = true)
    {
        throw new NotImplementedException();
    }

    public virtual RectTransform GetChunkRect()
    {
        throw new NotImplementedException();
    }

    public virtual Vector2[] GetChunkBounds()
    {
        throw new NotImplementedException();
    }

    protected virtual bool IsThereAnotherUnlockedChunkUI()
    {
        throw new NotImplementedException();
    }

    public virtual void UpdateColors(bool force = false)
    {
        throw new NotImplementedException();
    }

    public void ForceUpdateColors()
    {
        throw new NotImplementedException();
    }

    protected ColorBlock GetColorBlock()
    {
        throw new NotImplementedException();
    }

    public virtual void Lock()
    {
        throw new NotImplementedException();
    }

    public virtual void Unlock(NewDataChunkState state)
    {
        throw new NotImplementedException();
    }

    protected virtual bool IsChunkHovered()
    {
        throw new NotImplementedException();
    }

    public virtual void Highlight(bool b)
    {
        throw new NotImplementedException();
    }

    public bool HasConflictingDataChunks()
    {
        throw new NotImplementedException();
    }

    public bool HasConflictingCounterpieceFound()
    {
        throw new NotImplementedException();
    }

    public bool CanBeIgnoredOrUnIngnored()
    {
        throw new NotImplementedException();
    }

    public void ToggleChunkIgnore()
    {
        throw new NotImplementedException();
    }

    public void GetNumberOfUnlockingBookmarks(ref int followingBookmarkCount, ref int bookmarksUnlockedImmediately)
    {
        throw new NotImplementedException();
    }

    protected virtual void PointerExitEvent(PointerEventData eventData)
    {
        throw new NotImplementedException();
    }

    protected virtual void PointerDownEvent(PointerEventData eventData)
    {
        throw new NotImplementedException();
    }

    protected virtual void PointerUpEvent(PointerEventData eventData)
    {
        throw new NotImplementedException();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        throw new NotImplementedException();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        throw new NotImplementedException();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        throw new NotImplementedException();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        throw new NotImplementedException();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        throw new NotImplementedException();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        throw new NotImplementedException();
    }

    public void OnDrag(PointerEventData eventData)
    {
        throw new NotImplementedException();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        throw new NotImplementedException();
    }
}
