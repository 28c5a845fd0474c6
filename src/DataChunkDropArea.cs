using Orwell.Applications;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The profile's area that takes data chunks: a chunk dropped here is handed to the profiler.
/// The drop comes before the end of the drag, while the drag tool still holds the chunk.
/// </summary>
public class DataChunkDropArea : MonoBehaviour, IDropHandler
{
    public void OnDrop(PointerEventData eventData)
    {
        DragChunkTool dragTool = DragTool.CurrentDragInstance as DragChunkTool;
        if (dragTool != null && dragTool.DataChunkDragged != null)
        {
            ApplicationManager.Profile.OnDataChunkDrop(dragTool.DataChunkDragged);
        }
    }
}
