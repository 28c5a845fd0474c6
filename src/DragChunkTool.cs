/*
 * Starts and ends drags of a data chunk, handing drag events to ApplicationManager.Profile and
 * choosing the dragging icon by whether the chunk has conflicting chunks.
 */
using Orwell.Applications;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragChunkTool : DragTool
{
	public GameObject _draggingNormalChunk;
	public GameObject _draggingConflictingChunk;

	private DataChunk _dataChunkDragged;
	public DataChunk DataChunkDragged
	{
		get { return _dataChunkDragged; }
		set { _dataChunkDragged = value; }
	}
	
	public struct DropInfo
	{
		public DataChunk chunk;
		public bool wasDroppedOntoDroppingArea;
		public bool IsDraggingChunk { get { return chunk != null; } }
	}

	public void BeginDrag(DataChunk chunk, PointerEventData eventData)
	{
		// The chunk is stored before the button check, so a non-left press still sets
		// DataChunkDragged even though no drag begins.
		_dataChunkDragged = chunk;
		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		IDataChunkDragHandler handler = GetDragHandler();
		if (!handler.CanBeginDrag()) 
			return;

		handler.OnBeginDataChunkDrag(_dataChunkDragged);
		if (_dataChunkDragged.HasConflictingDataChunks())
		{
			DragTool.m_DraggingIcon = GameObject.Instantiate(_draggingConflictingChunk);
		}
		else
		{
			DragTool.m_DraggingIcon = GameObject.Instantiate(_draggingNormalChunk);
		}
		// The icon must exist before the base BeginDrag, which parents and positions it.
		BeginDrag(eventData);
	}

	public override void EndDrag(PointerEventData eventData)
	{
		_dataChunkDragged = null;
		base.EndDrag(eventData);
	}

	protected override IDataChunkDragHandler GetDragHandler()
	{
		return ApplicationManager.Profile;
	}
}
