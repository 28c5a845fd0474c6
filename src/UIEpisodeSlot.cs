/*
 * Scaling goes through ScaleTo, which stops any running scale coroutine first, so only one tween
 * at a time writes localScale. Each tween starts from the current scale, so a click during a
 * shrink grows the tile from wherever it stands.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A selectable episode (or recruiter) tile showing its image: a click on a played one grows it and
/// reports it; Shrink returns it to its size. One not yet played shows its lock and takes no click.
/// </summary>
[RequireComponent(typeof(Image))]
public class UIEpisodeSlot : MonoBehaviour, IPointerClickHandler
{
    private const float SELECTED_SCALE = 1.15f;
    private const float SCALE_TIME = 0.15f;

    public int EpisodeIndex;
    public GameObject LockedOverlay;

    private UnityAction<UIEpisodeSlot> mOnClick;
    private bool mAlreadyPlayed;
    private Coroutine mScaleCoroutine;

    public void SetClickEvent(UnityAction<UIEpisodeSlot> onClick)
    {
        mOnClick = onClick;
    }

    public void SetEpisodeAlreadyPlayed(bool played)
    {
        mAlreadyPlayed = played;
        LockedOverlay.SetActive(!played);
    }

    public Sprite GetEpisodeImage()
    {
        return GetComponent<Image>().sprite;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!mAlreadyPlayed)
        {
            return;
        }
        // The tile starts growing before the handler runs, so a Shrink that the handler calls on
        // this tile overrides the growth.
        ScaleTo(SELECTED_SCALE, true);
        if (mOnClick != null)
        {
            mOnClick(this);
        }
    }

    public void Shrink(bool animated)
    {
        ScaleTo(1f, animated);
    }

    private void ScaleTo(float scale, bool animated)
    {
        if (mScaleCoroutine != null)
        {
            StopCoroutine(mScaleCoroutine);
            mScaleCoroutine = null;
        }
        // A coroutine can't run on an inactive object, so an inactive tile, or a call without
        // animation, jumps straight to the scale.
        if (animated && gameObject.activeInHierarchy)
        {
            mScaleCoroutine = StartCoroutine(ScaleRoutine(scale));
        }
        else
        {
            transform.localScale = Vector3.one * scale;
        }
    }

    private IEnumerator ScaleRoutine(float scale)
    {
        Vector3 start = transform.localScale;
        Vector3 target = Vector3.one * scale;
        // The tween counts real frame time. At 60 fps, about 0.0167 s a frame, the loop runs about
        // 9 frames with t/0.15 reaching about 0.93, and the assignment after the loop snaps the
        // tile to the exact target.
        for (float t = 0f; t < SCALE_TIME; t += Time.deltaTime)
        {
            transform.localScale = Vector3.Lerp(start, target, t / SCALE_TIME);
            yield return null;
        }
        transform.localScale = target;
        // Cleared so that a later ScaleTo doesn't try to stop a finished coroutine.
        mScaleCoroutine = null;
    }
}
