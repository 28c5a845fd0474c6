/*
 * Forms one selectable box of an UpdateDrag. Drag events go to ApplicationManager.DragUpdateTool
 * along with the owning UpdateDrag, and hovering switches the cursor. Selection states tint the
 * box's target graphic and every graphic in an extra list together. On Awake it shows its owner's
 * boxes at once if any drop is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Orwell.Applications;

/// <summary>
/// Update drag box. Used within Updatedrag.
/// </summary>
public class UpdateDragBox : Selectable, IBeginDragHandler, IEndDragHandler, IPointerUpHandler, IPointerEnterHandler, IDragHandler, IPointerDownHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
#pragma warning disable 0108
    public UpdateDrag UpdateDrag;
#pragma warning restore 0108

    public int BoxIndex;
    public ChunkBoxDiscoveryAnimation Animation;

    /// <summary>
    /// These graphics are tinted alongside targetGraphic. AddGraphic appends without creating the
    /// list, so the serialized list has to exist.
    /// </summary>
    [SerializeField] private List<Graphic> m_TargetGraphics;

    /// <summary>
    /// Adds the graphic.
    /// </summary>
    /// <param name="g">The graphic.</param>
    public void AddGraphic(Graphic g)
    {
        m_TargetGraphics.Add(g);
    }
			
    private void Awake()
    {
        base.Awake();
        Debug.Log("UpdateDragBox.Awake. UpdateDrop.IsAnyDropVisible(): " + UpdateDrop.IsAnyDropVisible());
        // Activates all of the owner's boxes and runs their animation instantly, so a box that
        // appears while drops are shown matches them without a visible fade.
        if (UpdateDrop.IsAnyDropVisible()) // all other drops are visible
        {
            UpdateDrag.ShowBackgroundBoxes(true, true);
        }
    }

    /// <summary>
    /// Picks the color, sprite and trigger for the new state, but only the color is ever applied
    /// below.
    /// </summary>
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        Color tintColor;
        Sprite transitionSprite;
        string triggerName;

        switch (state)
        {

            case SelectionState.Normal:
                tintColor = colors.normalColor;
                transitionSprite = null;
                triggerName = animationTriggers.normalTrigger;
                break;
            case SelectionState.Highlighted:
                tintColor = colors.highlightedColor;
                transitionSprite = spriteState.highlightedSprite;
                triggerName = animationTriggers.highlightedTrigger;
                break;
            case SelectionState.Pressed:
                tintColor = colors.pressedColor;
                transitionSprite = spriteState.pressedSprite;
                triggerName = animationTriggers.pressedTrigger;
                break;
            case SelectionState.Disabled:
                tintColor = colors.disabledColor;
                transitionSprite = spriteState.disabledSprite;
                triggerName = animationTriggers.disabledTrigger;
                break;
            // Unknown states fall back to a black tint.
            default:
                tintColor = Color.black;
                transitionSprite = null;
                triggerName = string.Empty;
                break;
        }

        // Inactive boxes get no tween and keep their previous color until the next transition.
        if (gameObject.activeInHierarchy)
        {
            switch (transition)
            {
                case Transition.ColorTint:
                    // The tint is scaled by the multiplier. For example, a highlighted color of
                    // (0.8, 0.8, 1, 1) with a multiplier of 1.5 gives (1.2, 1.2, 1.5, 1.5).
                    StartColorTween(tintColor * colors.colorMultiplier, instant);
                    break;
                // Sprite swap and animation transitions leave the box unchanged.
                case Transition.SpriteSwap:
                    break;
                case Transition.Animation:
                    break;
            }
        }
    }

    void StartColorTween(Color targetColor, bool instant)
    {
        // Without a target graphic, the extra graphics are not tinted either.
        if (targetGraphic == null)
            return;

        // An instant transition uses a duration of 0. The fade ignores time scale and also fades
        // alpha.
        targetGraphic.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
        for (int i = 0; i < m_TargetGraphics.Count; i++)
        {
            m_TargetGraphics[i].CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
        }
    }

    #region Drag Event Listeners

    /// <summary>
    /// Raises the begin drag event.
    /// </summary>
    /// <param name="eventData">Pointer event data.</param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        // The owning UpdateDrag is passed on, so the drag covers the whole update rather than this
        // single box.
        ApplicationManager.DragUpdateTool.BeginDrag(UpdateDrag, eventData);
    }

    /// <summary>
    /// Raises the end drag event.
    /// </summary>
    /// <param name="eventData">Pointer event data.</param>
    public void OnEndDrag(PointerEventData eventData)
    {
        ApplicationManager.DragUpdateTool.EndDrag(eventData);
    }

    /// <summary>
    /// Raises the drag event.
    /// </summary>
    /// <param name="eventData">Pointer event data.</param>
    public void OnDrag(PointerEventData eventData)
    {
        ApplicationManager.DragUpdateTool.Drag(eventData);
    }

    #endregion

    #region Interface Implementations

    /// <summary>
    /// Raises the pointer enter event.
    /// </summary>
    /// <param name="eventData">Pointer event data.</param>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // The base call runs first so the highlight state updates before the cursor changes.
        CursorController.GetInstance().ShowCursor(CursorController.CursorEvent.DataChunkHovered, false);
    }

    /// <summary>
    /// Raises the pointer exit event.
    /// </summary>
    /// <param name="eventData">Pointer event data.</param>
    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        // Restores the normal cursor that was set on enter.
        CursorController.GetInstance().ShowCursor(CursorController.CursorEvent.Normal, false);
    }

    #endregion
}
