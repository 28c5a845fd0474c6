using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An overlay covering part of the screen: shown, hidden, shown for a while or faded in and out.
/// The overlay is an image below this object, so that the controller keeps running while it is
/// hidden.
/// </summary>
public class OverlayController : MonoBehaviour
{
    public Image _overlay;

    private Coroutine _timedShow;

    public bool IsActive
    {
        get { return _overlay.gameObject.activeSelf; }
    }

    /// <summary>
    /// Also ends a timed showing that is still running.
    /// </summary>
    public void ShowOverlay(bool show)
    {
        if (_timedShow != null)
        {
            StopCoroutine(_timedShow);
            _timedShow = null;
        }
        _overlay.gameObject.SetActive(show);
    }

    public void ShowOverlay(bool show, Color color)
    {
        _overlay.color = color;
        ShowOverlay(show);
    }

    /// <summary>
    /// Shows the overlay after afterSeconds for duration seconds, then hides it.
    /// </summary>
    public void ShowOverlay(float duration, float afterSeconds)
    {
        ShowOverlay(false);
        _timedShow = StartCoroutine(ShowTimed(duration, afterSeconds));
    }

    public void ShowOverlayForDuration(float duration)
    {
        ShowOverlay(duration, 0f);
    }

    private IEnumerator ShowTimed(float duration, float afterSeconds)
    {
        if (afterSeconds > 0f)
        {
            yield return new WaitForSeconds(afterSeconds);
        }
        _overlay.gameObject.SetActive(true);
        yield return new WaitForSeconds(duration);
        _overlay.gameObject.SetActive(false);
        _timedShow = null;
    }

    /// <summary>
    /// Fades the overlay in to the colour, holds it and fades it out again; runs as a coroutine of
    /// the caller.
    /// </summary>
    public IEnumerator ShowOverlayWithFade(float fadeInDuration, float showDuration, float fadeOutDuration, Color color)
    {
        ShowOverlay(true);
        yield return Fade(color, 0f, color.a, fadeInDuration);
        yield return new WaitForSeconds(showDuration);
        yield return Fade(color, color.a, 0f, fadeOutDuration);
        _overlay.gameObject.SetActive(false);
    }

    private IEnumerator Fade(Color color, float fromAlpha, float toAlpha, float duration)
    {
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            color.a = Mathf.Lerp(fromAlpha, toAlpha, time / duration);
            _overlay.color = color;
            yield return null;
        }
        color.a = toAlpha;
        _overlay.color = color;
    }
}
