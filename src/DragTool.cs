/*
 * Base for pointer drags that carry an icon across a drag canvas. The icon and the current
 * instance are static, so every subclass shares one drag at a time. BeginDrag expects the subclass
 * to have instantiated the icon first; it then parents the icon, starts the looping drag sound and
 * places the icon. Drag keeps the icon under the pointer. EndDrag or AbortDrag destroys it, stops
 * the sound and tells the subclass's handler how the drag ended.
 */
using Orwell.Applications;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class DragTool : MonoBehaviour
{
    private class EmptyDataChunkDragHandler : IDataChunkDragHandler
    {
        public bool CanBeginDrag() { return true; }
        public void OnBeginDataChunkDrag(DataChunk datachunk) { GreyOutTool.GetInstance().ShowOverlay(GreyOutTool.Area.All, true); }
        public void OnEndDataChunkDrag(bool dragWasAborted) { GreyOutTool.GetInstance().ShowOverlay(GreyOutTool.Area.All, false); }
        public void OnDataChunkDrop(DataChunk datachunk) { }
    }

    protected static GameObject m_DraggingIcon = null;
    private RectTransform m_DraggingPlane;

    public Canvas _dragCanvas;
    /// <summary>
    /// AbortDrag sets this flag and BeginDrag clears it; the next EndDrag reports it as
    /// dragWasAborted.
    /// </summary>
    private static bool _manuallyStoppedDragging = false;
    public bool dragOnSurfaces = true;

    protected abstract IDataChunkDragHandler GetDragHandler();
    public AudioEvent _audioLoopWhileDragging = AudioEvent.SystemDatachunkHold;

    private static DragTool _currentDragInstance;
    public static DragTool CurrentDragInstance { get { return _currentDragInstance; } }

    public void Drag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        if (m_DraggingIcon == null)
            return;

        SetDraggedPosition(eventData);
    }
    
    private void Update()
    {
        // Catches a left-button release anywhere, even away from UI event handlers, and ends the
        // drag with null event data. Subclass EndDrag overrides run through this call.
        if (Input.GetMouseButtonUp(0))
        {
            if (m_DraggingIcon != null)
            {
                EndDrag(null);
            }
        }
    }

    public void BeginDrag(PointerEventData eventData)
    {
        ApplicationManager.ChunkInfoWindowTool.CloseWindow();

        _currentDragInstance = this;
        _manuallyStoppedDragging = false;
        AudioPlayer.PlaySoundForEvent(AudioEvent.SystemDatachunkPickup);
        AudioPlayer.PlaySoundForEvent(_audioLoopWhileDragging, true);

        ApplicationManager.ChunkInfoWindowTool.StopOpenRequests();

        m_DraggingIcon.transform.SetParent(_dragCanvas.transform, false);

        _dragCanvas.gameObject.SetActive(false);
        _dragCanvas.gameObject.SetActive(true);


        // An icon with no width gets a ContentSizeFitter, so its width follows its preferred
        // content size.
        if (m_DraggingIcon.transform.GetComponent<RectTransform>().sizeDelta.x <= 0)
        {
            m_DraggingIcon.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        // On surfaces the plane starts as this object's rect, and SetDraggedPosition later swaps
        // in whichever rect is under the pointer; otherwise the icon moves on the drag canvas
        // plane.
        if (dragOnSurfaces)
        {
            m_DraggingPlane = transform as RectTransform;
        }
        else
        {
            m_DraggingPlane = _dragCanvas.transform as RectTransform;
        }
        SetDraggedPosition(eventData);
    }

    public virtual void EndDrag(PointerEventData eventData)
    {
        GetDragHandler().OnEndDataChunkDrag(_manuallyStoppedDragging);

        // The delayed Destroy leaves the icon in place for 0.15 seconds after release.
        if (m_DraggingIcon != null)
            Destroy(m_DraggingIcon, 0.15f);

        AudioPlayer.StopSoundForEvent(_audioLoopWhileDragging);

        _currentDragInstance = null;
    }

    public void AbortDrag(float delay = 0f)
    {
        if (m_DraggingIcon != null)
            Destroy(m_DraggingIcon, delay);

        AudioPlayer.StopSoundForEvent(_audioLoopWhileDragging);

        _manuallyStoppedDragging = true;
        GetDragHandler().OnEndDataChunkDrag(true);

        Debug.LogError("AbortDrag");
        _currentDragInstance = null;
    }

    protected void SetDraggedPosition(PointerEventData data)
    {
        if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
            m_DraggingPlane = data.pointerEnter.transform as RectTransform;

        if (m_DraggingPlane == null)
            return;

        var rt = m_DraggingIcon.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // If the screen point does not land on the plane, the icon keeps its last position. On
        // success it also takes the plane's rotation, so it lies flat on tilted surfaces.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
        {
            rt.position = globalMousePos;
            rt.rotation = m_DraggingPlane.rotation;
        }
    }
}
