using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Fades the canvas groups and graphics it holds in or out together.
/// </summary>
public class FadeInOutAnimator : MonoBehaviour
{
    /// <summary>
    /// Each element is a CanvasGroup or a Graphic.
    /// </summary>
    public Behaviour[] Elements = new Behaviour[0];

    /// <summary>
    /// Fades the elements from firstIndex to lastIndex (-1: the last one) from their current alpha
    /// to 1 or 0 over time seconds, after delay seconds.
    /// </summary>
    public IEnumerator FadeAllAtOnce(bool fadeIn, float time, float delay = 0f, UnityAction onFinished = null, int firstIndex = 0, int lastIndex = -1)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        if (lastIndex < 0)
        {
            lastIndex = Elements.Length - 1;
        }

        float target = fadeIn ? 1f : 0f;
        float[] start = new float[Elements.Length];
        for (int i = firstIndex; i <= lastIndex; i++)
        {
            start[i] = GetAlpha(Elements[i]);
        }

        float t = 0f;
        while (t < 1f)
        {
            t = time > 0f ? Mathf.Min(1f, t + Time.deltaTime / time) : 1f;
            for (int i = firstIndex; i <= lastIndex; i++)
            {
                SetAlpha(Elements[i], Mathf.Lerp(start[i], target, t));
            }

            if (t < 1f)
            {
                yield return null;
            }
        }

        if (onFinished != null)
        {
            onFinished();
        }
    }

    private static float GetAlpha(Behaviour element)
    {
        CanvasGroup group = element as CanvasGroup;
        return group != null ? group.alpha : ((Graphic)element).color.a;
    }

    private static void SetAlpha(Behaviour element, float alpha)
    {
        CanvasGroup group = element as CanvasGroup;
        if (group != null)
        {
            group.alpha = alpha;
            return;
        }

        Graphic graphic = (Graphic)element;
        Color c = graphic.color;
        c.a = alpha;
        graphic.color = c;
    }
}
