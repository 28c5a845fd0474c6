using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Orwell.Documents;

namespace Orwell.Applications
{
    /// <summary>
    /// The layer that chunk windows are shown in. It places the window above the chunk, or below it
    /// where there is no room above, lists the chunk's conflicts as links to the conflicting chunks,
    /// holds the chunk's ignore toggle, and gives the scale of its canvas.
    /// </summary>
    public class ToolTip : MonoBehaviour, IPointerClickHandler
    {
        static ToolTip _instance;

        public float currentXScaleFactor = 1f;
        public float currentYScaleFactor = 1f;
        public float _margin = 10f;
        public TextMeshProUGUI _linksLabel;
        public Toggle _ignoreToggle;

        VerticalLayoutGroup _layoutGroup;
        List<ChunkInfoWindowToolPresenter.ChunkLinkOccurrence> _chunkLinks = new List<ChunkInfoWindowToolPresenter.ChunkLinkOccurrence>();

        public static ToolTip Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<ToolTip>();
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
            UpdateScaleFactors();
        }

        void Update()
        {
            UpdateScaleFactors();
        }

        void UpdateScaleFactors()
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            if (canvas == null)
                return;
            currentXScaleFactor = canvas.transform.lossyScale.x;
            currentYScaleFactor = canvas.transform.lossyScale.y;
        }

        /// <summary>
        /// The header and footer group of the window being shown.
        /// </summary>
        public void SetHorizontalLayoutGroup(VerticalLayoutGroup layoutGroup)
        {
            _layoutGroup = layoutGroup;
        }

        /// <summary>
        /// Places the tooltip at the chunk's left edge, above the chunk where the window fits below the
        /// screen's top, else below it, and shows the link texts. True when the chunk is below the tooltip.
        /// </summary>
        public bool SetTooltip(Vector2[] chunkBounds, string[] links)
        {
            float left = float.MaxValue, top = float.MinValue, bottom = float.MaxValue;
            foreach (Vector2 corner in chunkBounds)
            {
                left = Mathf.Min(left, corner.x);
                top = Mathf.Max(top, corner.y);
                bottom = Mathf.Min(bottom, corner.y);
            }

            ChunkWindow window = _layoutGroup != null ? _layoutGroup.GetComponentInParent<ChunkWindow>() : GetComponentInChildren<ChunkWindow>();
            float windowHeight = window != null ? ((RectTransform)window.transform).sizeDelta.y * currentYScaleFactor : 0f;

            bool chunkIsBelowTooltip = top + _margin + windowHeight <= Screen.height;
            float y = chunkIsBelowTooltip ? top + _margin + windowHeight : bottom - _margin;
            transform.position = new Vector3(left, y, transform.position.z);

            if (_linksLabel != null)
                _linksLabel.text = string.Join("\n", links);
            return chunkIsBelowTooltip;
        }

        public void SetChunkLinks(List<ChunkInfoWindowToolPresenter.ChunkLinkOccurrence> chunkLinks)
        {
            _chunkLinks = chunkLinks;
        }

        /// <summary>
        /// The toggle is shown when the chunk can be ignored or restored, and then calls toggleIgnore
        /// when it changes.
        /// </summary>
        public void SetChunkIgnoreToggle(bool canBeToggled, UnityAction toggleIgnore)
        {
            if (_ignoreToggle == null)
                return;
            _ignoreToggle.onValueChanged.RemoveAllListeners();
            _ignoreToggle.gameObject.SetActive(canBeToggled);
            _ignoreToggle.onValueChanged.AddListener(isOn => toggleIgnore());
        }

        /// <summary>
        /// A click on a conflict link (the conflicting chunk's id followed by its index) opens the
        /// document of that chunk.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (_linksLabel == null)
                return;
            int index = Orwell_TextUtilities.FindIntersectingLink(_linksLabel, eventData.position, null);
            if (index == -1)
                return;
            string linkId = _linksLabel.textInfo.linkInfo[index].GetLinkID();
            foreach (ChunkInfoWindowToolPresenter.ChunkLinkOccurrence link in _chunkLinks)
            {
                if (link.Chunk == null || link.Chunk.Id + link.Index != linkId || link.Chunk.Document == null)
                    continue;
                Mail mail = link.Chunk.Document as Mail;
                if (mail != null)
                    mail.OpenMessage();
                else if (ApplicationManager.Reader != null)
                    ApplicationManager.Reader.OpenDocument(link.Chunk.Document._id, true);
                return;
            }
        }
    }
}
