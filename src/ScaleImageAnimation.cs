/*
 * At most one pulse runs at a time, since launching stops the old one first, and stopping always
 * resets the scale to one.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Pulses the scale of its object until stopped.
/// </summary>
public class ScaleImageAnimation : MonoBehaviour
{
    public float _maxScale = 1.2f;
    public float _pulseDuration = 0.6f;

    private Coroutine _pulse;

    public void LaunchAnimation()
    {
        StopAnimation();
        _pulse = StartCoroutine(Pulse());
    }

    public void StopAnimation()
    {
        if (_pulse != null)
        {
            StopCoroutine(_pulse);
            _pulse = null;
        }
        transform.localScale = Vector3.one;
    }

    private IEnumerator Pulse()
    {
        float time = 0f;
        while (true)
        {
            time += Time.deltaTime;
            // PingPong moves the factor from 0 to 1 and back, so with the defaults the scale grows
            // from 1 to 1.2 in 0.6 s and shrinks again; z stays 1.
            float scale = Mathf.Lerp(1f, _maxScale, Mathf.PingPong(time / _pulseDuration, 1f));
            transform.localScale = new Vector3(scale, scale, 1f);
            yield return null;
        }
    }
}
