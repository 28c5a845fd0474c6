// Stand-in for the Unity UI Extensions library (UnityEngine.UI.Extensions.Tweens): a float tween and
// the runner that plays a tween as a coroutine of its owner.
using System.Collections;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions.Tweens
{
    public interface ITweenValue
    {
        void TweenValue(float floatPercentage);
        bool ignoreTimeScale { get; }
        float duration { get; }
        bool ValidTarget();
        void Finished();
    }

    /// <summary>Lerps from startFloat to targetFloat; the callbacks are shared by copies of the struct.</summary>
    public struct FloatTween : ITweenValue
    {
        private UnityEvent<float> m_Target;
        private UnityEvent m_Finish;

        public float startFloat { get; set; }
        public float targetFloat { get; set; }
        public float duration { get; set; }
        public bool ignoreTimeScale { get; set; }

        public void TweenValue(float floatPercentage)
        {
            if (!ValidTarget()) return;
            m_Target.Invoke(Mathf.Lerp(startFloat, targetFloat, floatPercentage));
        }

        public void AddOnChangedCallback(UnityAction<float> callback)
        {
            if (m_Target == null) m_Target = new UnityEvent<float>();
            m_Target.AddListener(callback);
        }

        public void AddOnFinishCallback(UnityAction callback)
        {
            if (m_Finish == null) m_Finish = new UnityEvent();
            m_Finish.AddListener(callback);
        }

        public bool ValidTarget() { return m_Target != null; }

        public void Finished()
        {
            if (m_Finish != null) m_Finish.Invoke();
        }
    }

    /// <summary>Runs one tween at a time on the owner given to Init; a new tween stops the running one.</summary>
    public class TweenRunner<T> where T : struct, ITweenValue
    {
        protected MonoBehaviour m_CoroutineContainer;
        protected IEnumerator m_Tween;

        // each frame the changed callback gets the value at the elapsed share of the duration; at the
        // end it gets the target and the finish callback runs
        private static IEnumerator Start(T tweenInfo)
        {
            if (!tweenInfo.ValidTarget()) yield break;
            float elapsedTime = 0f;
            while (elapsedTime < tweenInfo.duration)
            {
                elapsedTime += tweenInfo.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                tweenInfo.TweenValue(Mathf.Clamp01(elapsedTime / tweenInfo.duration));
                yield return null;
            }
            tweenInfo.TweenValue(1f);
            tweenInfo.Finished();
        }

        public void Init(MonoBehaviour coroutineContainer)
        {
            m_CoroutineContainer = coroutineContainer;
        }

        /// <summary>An inactive owner can run no coroutine: the tween then jumps to its target.</summary>
        public void StartTween(T info)
        {
            if (m_CoroutineContainer == null)
            {
                Debug.LogWarning("Coroutine container not configured... did you forget to call Init?");
                return;
            }
            if (m_Tween != null)
            {
                m_CoroutineContainer.StopCoroutine(m_Tween);
                m_Tween = null;
            }
            if (!m_CoroutineContainer.gameObject.activeInHierarchy)
            {
                info.TweenValue(1f);
                return;
            }
            m_Tween = Start(info);
            m_CoroutineContainer.StartCoroutine(m_Tween);
        }
    }
}
