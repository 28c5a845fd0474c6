/*
 * Drags an UpdateDrag item and acts as its own drag handler. Starting a drag shows the drop UI:
 * UpdateDrop highlights, pooled mask images framing each active drop image, and the grey-out
 * overlay. Ending the drag hides that UI. It plays the apply sound when DroppedOntoSlot was set
 * during the drag, otherwise the vanish sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragUpdateTool : DragTool, IDataChunkDragHandler
{
	public GameObject _dragIconPrefab;
	public GameObject _dropAreaMaskPrefab;
	public UpdateDrag _updateDragged;

	public List<RectTransform> _maskPool = new List<RectTransform> ();

	public UpdateDrag UpdateDragged {
		get { return _updateDragged; }
		set { _updateDragged = value; }
	}

	/// <summary>
	/// Cleared when a drag starts. The setter is public and the getter private, so code outside
	/// this class can only mark a drop, never read it.
	/// </summary>
	public bool DroppedOntoSlot { private get; set; }

	public bool CanBeginDrag ()
	{
		return true;
	}

	public void OnDataChunkDrop (DataChunk datachunk)
	{
	}

	public void OnBeginDataChunkDrag (DataChunk datachunk)
	{
	}

	public void OnEndDataChunkDrag (bool dragWasAborted)
	{
		// An aborted drag is over, so the release that follows finds no dragged update.
		if (dragWasAborted) {
			_updateDragged = null;
		}
		ShowDropUI (false);

		if (DroppedOntoSlot) {
			AudioPlayer.PlaySoundForEvent (AudioEvent.SystemDatachunkApply);
		} else {
			AudioPlayer.PlaySoundForEvent (AudioEvent.SystemDatachunkVanish);
		}
	}

	public void BeginDrag (UpdateDrag update, PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left) {
			return;
		}
		_updateDragged = update;

		IDataChunkDragHandler handler = GetDragHandler ();
		if (!handler.CanBeginDrag ()) {
			return;
		}
		m_DraggingIcon = GameObject.Instantiate (_dragIconPrefab);
		BeginDrag (eventData);
		ShowDropUI (true);
		DroppedOntoSlot = false;
	}

	private void CreateMaskObjects (int count)
	{
		for (int i = 0; i < count; i++) {
			// Masks are parented to the all-but-evaluation overlay and moved to its first child,
			// so they draw beneath the overlay's other children.
			var go = GameObject.Instantiate (_dropAreaMaskPrefab, GreyOutTool.GetInstance ()._overlayConntrollerAllButEvaluation.transform);
			RectTransform rt = go.transform as RectTransform;
			rt.SetAsFirstSibling ();
			rt.localScale = Vector3.one;
			_maskPool.Add (go.transform as RectTransform);
		}
	}

	private void HighlightActiveDrops (bool b)
	{
		int i = _maskPool.Count;
		if (b) {
			List<Image> l = UpdateDrop.GetActiveDropImages ();
			int count = l.Count;
			// The pool only grows: with 2 pooled masks and 5 active images, 3 are created, and a
			// negative difference creates none.
			CreateMaskObjects (count - i);
			RectTransform m;
			RectTransform n;
			for (int j = 0; j < count; j++) {
				n = _maskPool [j];
				m = l [j].transform as RectTransform;
				// Each mask sits 5 units left of and above its image and is 20 larger in each
				// size, so it frames the image.
				n.position = new Vector2 (m.position.x - 5, m.position.y + 5);
				n.sizeDelta = new Vector2 (m.sizeDelta.x + 20, m.sizeDelta.y + 20);
				n.GetComponent<Image> ().enabled = true;
			}
		} else {
			for (int j = 0; j < i; j++) {
				_maskPool [j].GetComponent<Image> ().enabled = false;
			}
		}
	}

	public override void EndDrag (PointerEventData eventData)
	{
		// Without a dragged update the release is ignored, which also covers the release that
		// follows an abort.
		if (_updateDragged == null)
			return;

		_updateDragged = null;
		base.EndDrag (eventData);
		ShowDropUI (false);
	}

	private void ShowDropUI (bool b)
	{
		UpdateDrop.HighlightActiveDrops (b);
		HighlightActiveDrops (b);
		GreyOutTool.GetInstance ().ShowOverlay (GreyOutTool.Area.AllButChunkEvaluation, b);
	}

	protected override IDataChunkDragHandler GetDragHandler ()
	{
		return this;
	}
}
