using System.Collections;
using UnityEngine;

/// <summary>
/// An overlay covering part of the screen: shown, hidden, shown for a while or faded in and out.
/// </summary>
public class OverlayController : MonoBehaviour
{
    public GameObject _overlay;

    public bool IsActive
    {
        get { throw new System.NotImplementedException(); }
    }

    public void ShowOverlay(bool show)
    {
        throw new System.NotImplementedException();
    }

    public void ShowOverlay(bool show, Color color)
    {
        throw new System.NotImplementedException();
    }

    public void ShowOverlay(float duration, float afterSeconds)
    {
        throw new System.NotImplementedException();
    }

    public void ShowOverlayForDuration(float duration)
    {
        throw new System.NotImplementedException();
    }

    public IEnumerator ShowOverlayWithFade(float fadeInDuration, float showDuration, float fadeOutDuration, Color color)
    {
        throw new System.NotImplementedException();
    }
}
