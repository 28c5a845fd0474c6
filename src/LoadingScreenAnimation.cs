/*
 * Spins a loading icon while the component is enabled and, when asked, turns that spinner edge-on
 * and flips a finished image into view in its place. OnEnable resets both rotations, hides the
 * finished image and starts the endless spin coroutine. The coroutine's handle is kept so that
 * OnDisable and StopAndDoCompletionAnimation can stop it. The completion sequence runs two RotateY
 * coroutines one after the other, then calls the optional callback.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenAnimation : MonoBehaviour {

    public Image LoadingIcon;
    public Image FinishedImage;

    public AnimationCurve SpeedUpCurve;
    Coroutine mAnimationCoroutine;

    void OnEnable() {
        if (FinishedImage != null) {
            FinishedImage.transform.eulerAngles = Vector3.zero;
            FinishedImage.gameObject.SetActive(false);
        }

        if (LoadingIcon != null) {
            LoadingIcon.transform.parent.eulerAngles = Vector3.zero;
        }

        // Runs one pass of SpeedUpCurve every three seconds, turning 6.5 degrees per frame times
        // the curve value, in the negative direction.
        mAnimationCoroutine = StartCoroutine(RunRotationAnimation(3, -6.5f));
    }

    void OnDisable() {
        StopCoroutine(mAnimationCoroutine);
    }

    /// <summary>
    /// Must itself be run as a coroutine. The parent of LoadingIcon reaches 90 degrees on Y,
    /// edge-on, before the finished image turns from 90 back to 0, so the two steps read as one
    /// card flip.
    /// </summary>
    public IEnumerator StopAndDoCompletionAnimation(UnityEngine.Events.UnityAction callback = null) {
        StopCoroutine(mAnimationCoroutine);

        yield return StartCoroutine(RotateY(5.0f, 90.0f, LoadingIcon.transform.parent, true));

        if (FinishedImage != null) {
            FinishedImage.gameObject.SetActive(true);
            FinishedImage.transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
            yield return StartCoroutine(RotateY(5.0f, 0.0f, FinishedImage.transform, false));
        }

        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// Steps t by speed degrees per frame toward threshold, raising Y when smallerThan is true and
    /// lowering it otherwise, and clamps so the last step lands exactly on threshold. With speed 5
    /// going from 0 to 90, this takes 18 frames.
    /// </summary>
    IEnumerator RotateY(float speed, float threshold, Transform t, bool smallerThan) {
        if (smallerThan) {
            while (t.eulerAngles.y < threshold) {
                t.Rotate(Vector3.up, speed);

                float y = Mathf.Clamp(t.eulerAngles.y, 0.0f, threshold);
                t.eulerAngles = new Vector3(0.0f, y, 0.0f);

                yield return null;
            }
        } else {
            while (t.eulerAngles.y > threshold) {
                t.Rotate(Vector3.up, -speed);
                // Going below zero makes eulerAngles read near 360 (3 minus 5 reads 358), so Y is
                // snapped to zero rather than clamped back up to 90.
                if (t.eulerAngles.y > 90.0f) {
                    t.eulerAngles = Vector3.zero;
                }

                float y = Mathf.Clamp(t.eulerAngles.y, threshold, 90.0f);
                t.eulerAngles = new Vector3(0.0f, y, 0.0f);

                yield return null;
            }
        }
    }

    IEnumerator RunRotationAnimation(float time, float speed) {
        float i = 0.0f;
        float rate = 1.0f / time;

        if (LoadingIcon == null) {
            LoadingIcon = GetComponent<Image>();
        }

        while (true) {
            LoadingIcon.transform.Rotate(Vector3.forward, speed * SpeedUpCurve.Evaluate(i));
            // i grows by deltaTime / time, so it wraps to 0 after about time seconds and the curve
            // starts again.
            i += Time.deltaTime * rate;
            if (i > 1) {
                i = 0;
            }

            yield return null;
        }
    }
}
