using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Orwell.Applications.Presenter.Animations
{
    /// <summary>
    /// The blaze that draws the eye to a new entry's icon: its image flares up and fades out.
    /// </summary>
    public class ToolIconAnimator : MonoBehaviour
    {
        public Image _blaze;
        public float _duration = 0.6f;

        public void PlayBlazeAnimation()
        {
            StopAllCoroutines();
            StartCoroutine(Blaze());
        }

        private IEnumerator Blaze()
        {
            float half = _duration * 0.5f;
            _blaze.enabled = true;
            _blaze.canvasRenderer.SetAlpha(0f);
            _blaze.CrossFadeAlpha(1f, half, false);
            yield return new WaitForSeconds(half);
            _blaze.CrossFadeAlpha(0f, half, false);
            yield return new WaitForSeconds(half);
            _blaze.enabled = false;
        }
    }
}
