// Stand-in for the game engine's UI (UnityEngine.UI): the base of everything drawn on a canvas,
// with its colour and the canvas renderer's cross-fade colour tweened over simulated time.
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine
{
    /// <summary>Holds the colour a graphic's cross-fades set, multiplied with the graphic's own colour when drawn.</summary>
    public sealed class CanvasRenderer : Component
    {
        private Color _color = Color.white;

        public Color GetColor() { return _color; }
        public void SetColor(Color color) { _color = color; }
        public float GetAlpha() { return _color.a; }
        public void SetAlpha(float alpha) { _color.a = alpha; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [NonSerialized] private Coroutine _tween;

        /// <summary>
        /// Setting the colour only stores it in this stub; in Unity the setter also marks the
        /// graphic's vertices dirty so it is redrawn.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        /// <summary>Tweens the canvas renderer's colour (its RGB, its alpha or both) to the target, as a
        /// coroutine of this graphic; at once when the graphic is inactive.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer renderer = canvasRenderer;
            if (renderer == null || (!useRGB && !useAlpha)) return;
            if (_tween != null) { StopCoroutine(_tween); _tween = null; }
            Color start = renderer.GetColor();
            if (start == targetColor) return;
            IEnumerator tween = Tween(renderer, start, targetColor, duration, ignoreTimeScale, useAlpha, useRGB);
            if (gameObject.activeInHierarchy) _tween = StartCoroutine(tween);
            else SetTweened(renderer, start, targetColor, 1f, useAlpha, useRGB);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        private static IEnumerator Tween(CanvasRenderer renderer, Color start, Color target, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                SetTweened(renderer, start, target, Mathf.Clamp01(elapsed / duration), useAlpha, useRGB);
                yield return null;
            }
            SetTweened(renderer, start, target, 1f, useAlpha, useRGB);
        }

        private static void SetTweened(CanvasRenderer renderer, Color start, Color target, float t, bool useAlpha, bool useRGB)
        {
            if (renderer == null) return;
            Color c = Color.Lerp(start, target, t);
            if (!useRGB) c = new Color(start.r, start.g, start.b, c.a);
            else if (!useAlpha) c.a = start.a;
            renderer.SetColor(c);
        }
    }
}
