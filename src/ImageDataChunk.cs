/*
 * An image shown as a data chunk, which marks its state with an Outline added to its object on
 * first use. Hovering a discovered image asks the chunk info window tool to open once per hover,
 * and leaving the image cancels that request. The bounds are worked out from the rect's position
 * and size, scaled by the tooltip's current factors. Colours change only through UpdateColors,
 * which skips the work unless the colours are dirty and the chunk is discovered, or the call is
 * forced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Orwell.Applications;

/// <summary>
/// A data chunk shown as an image. Its outline takes the chunk colours that a text chunk's boxes
/// take; it is hidden while the chunk is locked or undiscovered.
/// </summary>
[Serializable]
public class ImageDataChunk : DataChunk
{
    Outline _outline;

    /// <summary>
    /// Created on first read, so the Outline component exists only once something uses it; the
    /// starting 4x4 distance matches Highlight(false).
    /// </summary>
    Outline ChunkOutline
    {
        get
        {
            if (_outline == null)
            {
                _outline = gameObject.AddComponent<Outline>();
                _outline.effectDistance = new Vector2(4f, 4f);
            }
            return _outline;
        }
    }

    /// <summary>
    /// Set when the window is requested and cleared only on pointer exit, so a hover that lasts
    /// many frames sends a single request.
    /// </summary>
    bool _windowRequested;

    /// <summary>
    /// Hovering a discovered image asks for the chunk window.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (WasDiscovered && _isHoveringTextOrImageArea && !_windowRequested)
        {
            _windowRequested = true;
            ApplicationManager.ChunkInfoWindowTool.OpenWindowDelayed(this);
        }
    }

    public override List<ChunkFlashAnimation> GetFlashAnimator()
    {
        return new List<ChunkFlashAnimation>(GetComponents<ChunkFlashAnimation>());
    }

    protected override void ShowDiscoveryAnimation()
    {
        gameObject.AddComponent<ImageDiscoveryAnimation>().LaunchAnimation(Vector2.zero);
    }

    protected override IEnumerator ShowOpenInToolAnimation()
    {
        // Four toggles one DISCOVERY_ANIMATION_TIME apart: an enabled outline goes off, on, off,
        // on, so it ends as it started because the count is even.
        for (int i = 0; i < 4; i++)
        {
            yield return new WaitForSeconds(DISCOVERY_ANIMATION_TIME);
            ChunkOutline.enabled = !ChunkOutline.enabled;
        }
    }

    public override RectTransform GetChunkRect()
    {
        return transform as RectTransform;
    }

    /// <summary>
    /// The corners of the image in the order of a text chunk's box corners, its position being the
    /// upper left corner.
    /// </summary>
    public override Vector2[] GetChunkBounds()
    {
        RectTransform rect = GetChunkRect();
        Vector2 upperLeft = rect.position;
        // Example: position (100, 500), sizeDelta (200, 50) and all scale factors 1 give
        // upperRight (300, 500) and lowerLeft (100, 450).
        Vector2 upperRight = new Vector2(upperLeft.x + rect.sizeDelta.x * ToolTip.Instance.currentXScaleFactor * rect.localScale.x, upperLeft.y);
        Vector2 lowerLeft = new Vector2(upperLeft.x, upperLeft.y - rect.sizeDelta.y * ToolTip.Instance.currentYScaleFactor * rect.localScale.y);
        // The corners come in the order lower left, upper left, upper right, lower right.
        return new Vector2[] { lowerLeft, upperLeft, upperRight, new Vector2(upperRight.x, lowerLeft.y) };
    }

    protected override bool IsThereAnotherUnlockedChunkUI()
    {
        // Inactive children count too, and GetComponentsInChildren also returns this chunk, so an
        // unlocked chunk finds itself.
        foreach (ImageDataChunk chunk in GetComponentsInChildren<ImageDataChunk>(true))
            if (chunk._chunkUIUnlocked)
                return true;
        return false;
    }

    public override void UpdateColors(bool force = false)
    {
        // An undiscovered chunk keeps its dirty flag, so its colours are applied once it is
        // discovered or the call is forced.
        if (!force && (!_colorsDirty || !WasDiscovered))
            return;

        // The outline shows only while the chunk is both unlocked and discovered.
        ChunkOutline.enabled = _chunkUIUnlocked && WasDiscovered;
        ChunkOutline.effectColor = GetColorBlock().normalColor;
        _colorsDirty = false;
    }

    protected override bool IsChunkHovered()
    {
        // A null camera is what Unity expects for a screen-space overlay canvas.
        return RectTransformUtility.RectangleContainsScreenPoint(GetChunkRect(), Input.mousePosition, null);
    }

    public override void Highlight(bool b)
    {
        // The outline widens from 4 to 6 while highlighted.
        ChunkOutline.effectDistance = b ? new Vector2(6f, 6f) : new Vector2(4f, 4f);
    }

    protected override void PointerExitEvent(PointerEventData eventData)
    {
        Highlight(false);
        // Resetting the flag lets the next hover request the window again.
        _windowRequested = false;
        ApplicationManager.ChunkInfoWindowTool.StopOpenRequests();
    }

    protected override void PointerDownEvent(PointerEventData eventData)
    {
        Highlight(true);
    }

    protected override void PointerUpEvent(PointerEventData eventData)
    {
        Highlight(false);
    }
}
