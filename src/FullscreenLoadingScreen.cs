/*
 * Only the first instance is kept and survives scene loads; any later copy destroys its own
 * object. Show runs one coroutine at a time, which fades to fully opaque, waits for the operation,
 * calls back while the screen still covers everything, then fades back to transparent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A screen over everything, kept across scene loads, shown while a scene loads: it fades in,
/// waits for the operation, calls back and fades out again. Without an operation it stays.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class FullscreenLoadingScreen : MonoBehaviour
{
    public static FullscreenLoadingScreen Instance { get; private set; }

    private CanvasGroup _canvasGroup;
    private Coroutine _showRoutine;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        _canvasGroup = GetComponent<CanvasGroup>();
        // The screen starts transparent and shows only through Show.
        _canvasGroup.alpha = 0f;
    }

    public void Show(float fadeTime, AsyncOperation operation, UnityAction onLoaded)
    {
        if (_showRoutine != null)
        {
            // Stopping the running routine keeps two fades from fighting over alpha; the new fade
            // starts from whatever alpha was reached.
            StopCoroutine(_showRoutine);
        }
        _showRoutine = StartCoroutine(ShowRoutine(fadeTime, operation, onLoaded));
    }

    private IEnumerator ShowRoutine(float fadeTime, AsyncOperation operation, UnityAction onLoaded)
    {
        yield return Fade(1f, fadeTime);
        if (operation == null)
        {
            yield break;
        }

        while (!operation.isDone)
        {
            yield return null;
        }

        if (onLoaded != null)
        {
            // The callback runs while the screen is fully opaque, before the fade-out starts.
            onLoaded();
        }
        yield return Fade(0f, fadeTime);
    }

    private IEnumerator Fade(float target, float time)
    {
        while (_canvasGroup.alpha != target)
        {
            // Each frame alpha moves by deltaTime / time, so a full fade takes time seconds, e.g.
            // 0.5 seconds at 60 fps is about 0.033 per frame; MoveTowards lands exactly on the
            // target, which ends the loop, and a time of zero or less snaps there in one frame.
            _canvasGroup.alpha = time > 0f ? Mathf.MoveTowards(_canvasGroup.alpha, target, Time.deltaTime / time) : target;
            yield return null;
        }
    }
}
