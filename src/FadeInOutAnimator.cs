using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Fades the canvas groups and graphics it holds in or out together.
/// </summary>
public class FadeInOutAnimator : MonoBehaviour
{
    public IEnumerator FadeAllAtOnce(bool fadeIn, float time, float delay = 0f, UnityAction onFinished = null, int firstIndex = 0, int lastIndex = -1)
    {
        throw new System.NotImplementedException();
    }
}
