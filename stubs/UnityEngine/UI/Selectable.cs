// Stand-in for the game engine's UI (UnityEngine.UI): Selectable, the base of the interactive
// controls. Pointer and selection events move it between its states; each state change tints its
// target graphic by the colour block (the colour-tint transition, the only one the game's controls
// have).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color32(255, 255, 255, 255),
                    highlightedColor = new Color32(245, 245, 245, 255),
                    pressedColor = new Color32(200, 200, 200, 255),
                    disabledColor = new Color32(200, 200, 200, 128),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; }
        public Sprite pressedSprite { get; }
        public Sprite disabledSprite { get; }
    }

    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger { get; } = "Normal";
        public string highlightedTrigger { get; } = "Highlighted";
        public string pressedTrigger { get; } = "Pressed";
        public string disabledTrigger { get; } = "Disabled";
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { ColorTint, SpriteSwap, Animation }

        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [NonSerialized] private bool _pointerInside, _pointerDown, _hasSelection;

        public Transition transition { get; } = Transition.ColorTint;
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; OnSetProperty(); } }
        public SpriteState spriteState { get; }
        public AnimationTriggers animationTriggers { get; } = new AnimationTriggers();
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; OnSetProperty(); } }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                OnSetProperty();
            }
        }

        /// <summary>Interactable itself and not made uninteractable by a canvas group above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Every enabled canvas group up to the root counts here; Unity stops the walk at a
            // group that ignores parent groups.
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.interactable) return false;
            return true;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (_pointerDown) return SelectionState.Pressed;
                if (_hasSelection || _pointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            _pointerInside = _pointerDown = _hasSelection = false;
            if (m_TargetGraphic != null) m_TargetGraphic.CrossFadeColor(Color.white, 0f, true, true);
        }

        private void OnSetProperty()
        {
            if (IsActive()) DoStateTransition(currentSelectionState, false);
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            Color tint;
            switch (state)
            {
                case SelectionState.Highlighted: tint = m_Colors.highlightedColor; break;
                case SelectionState.Pressed: tint = m_Colors.pressedColor; break;
                case SelectionState.Disabled: tint = m_Colors.disabledColor; break;
                default: tint = m_Colors.normalColor; break;
            }
            if (gameObject.activeInHierarchy && m_TargetGraphic != null)
                m_TargetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
        }

        /// <summary>
        /// Any pointer button counts as a press in this stub; Unity's Selectable reacts only to the
        /// left button and also selects the object.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            _pointerDown = true;
            OnSetProperty();
        }

        /// <summary>
        /// Any button's release clears the press here, where Unity's handler ignores buttons other
        /// than the left one.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            _pointerDown = false;
            OnSetProperty();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            _pointerInside = true;
            OnSetProperty();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            _pointerInside = false;
            OnSetProperty();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            _hasSelection = true;
            OnSetProperty();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            _hasSelection = false;
            OnSetProperty();
        }
    }
}
