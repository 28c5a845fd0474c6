/*
 * Presentation side of the commentary. Every modal message goes through ShowModal, which fills the
 * labels, shows a portrait only when one is given and opens the window. The modal button only
 * calls CommentaryTool.SkipCurrentComment, leaving the close to the tool through ShowModalUi. Open
 * objectives are entries instantiated under the header and kept per objective state so that they
 * can be removed. The header shows either these entries or the waiting comment, switched by
 * PrioritizeCommentInHeader.
 */
using System.Collections.Generic;
using Orwell.Flow.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Orwell.Applications
{
    /// <summary>
    /// Shows what the CommentaryTool hands it: comments and objective or connection messages in a
    /// modal window that a click closes, a comment waiting for the player in the header, and the
    /// open objectives in the header.
    /// </summary>
    public class CommentaryPresenter : MonoBehaviour
    {
        public GameObject _modalWindow;
        public Button _modalButton;
        public TextMeshProUGUI _modalHeaderLabel;
        public TextMeshProUGUI _modalTextLabel;
        public TextMeshProUGUI _fileNumberLabel;
        public Image _portrait;

        public GameObject _nonModalComment;
        public TextMeshProUGUI _nonModalSpeakerLabel;
        public TextMeshProUGUI _nonModalTextLabel;

        public Transform _objectiveHeader;
        public TextMeshProUGUI _objectiveEntryPrefab;
        public GameObject _log;

        /// <summary>
        /// Adding the same objective again instantiates another entry, and the dictionary keeps
        /// only the newest one.
        /// </summary>
        private readonly Dictionary<NewObjectiveState, TextMeshProUGUI> _objectiveEntries = new Dictionary<NewObjectiveState, TextMeshProUGUI>();

        public bool IsModalWindowOpened { get { return _modalWindow.activeSelf; } }

        void Awake()
        {
            // Needs a CommentaryTool on the same object when this wakes.
            _modalButton.onClick.AddListener(GetComponent<CommentaryTool>().SkipCurrentComment);
        }

        public void ShowModalUi(bool show)
        {
            _modalWindow.SetActive(show);
        }

        public void HideNonModalItems()
        {
            _nonModalComment.SetActive(false);
            _log.SetActive(false);
        }

        public void CloseLog()
        {
            _log.SetActive(false);
        }

        public void SetCommentModal(string text, string speakerName, string speakerId, string fileNumber)
        {
            ShowModal(speakerName, text, fileNumber, PortraitManager.GetPortrait(speakerId));
        }

        /// <summary>
        /// The comment shown last stays readable in the header while the player does what it asks.
        /// </summary>
        public void SetCommentNotModal(string speakerId, string speakerName)
        {
            _nonModalSpeakerLabel.text = speakerName;
            // Copies the text last put into the modal label, so SetCommentModal must have run for
            // this comment first.
            _nonModalTextLabel.text = _modalTextLabel.text;
        }

        public void PrioritizeCommentInHeader(bool prioritize)
        {
            _nonModalComment.SetActive(prioritize);
            // The comment and the objective list share the header; showing one hides the other.
            _objectiveHeader.gameObject.SetActive(!prioritize);
        }

        public void AddObjectiveInHeader(NewObjectiveState objective)
        {
            TextMeshProUGUI entry = Instantiate(_objectiveEntryPrefab, _objectiveHeader);
            entry.text = objective.ObjectiveText.GetText();
            _objectiveEntries[objective] = entry;
        }

        public void RemoveObjectiveFromHeader(NewObjectiveState objective)
        {
            TextMeshProUGUI entry;
            // Removing an objective that has no entry does nothing.
            if (_objectiveEntries.TryGetValue(objective, out entry))
            {
                _objectiveEntries.Remove(objective);
                Destroy(entry.gameObject);
            }
        }

        public void ShowNewObjectiveModal(string text)
        {
            // Objective and connection messages pass no file number and no portrait, so the
            // portrait is hidden.
            ShowModal("New Objective", text, string.Empty, null);
        }

        public void ShowSolvedObjectiveModal(string text)
        {
            ShowModal("Objective", text, string.Empty, null);
        }

        public void ShowConnectionLostModal(string text)
        {
            ShowModal("Connection Lost", text, string.Empty, null);
        }

        public void ShowConnectionReestablishedModal(string text)
        {
            ShowModal("Connection Established", text, string.Empty, null);
        }

        void ShowModal(string header, string text, string fileNumber, Sprite portrait)
        {
            _modalHeaderLabel.text = header;
            _modalTextLabel.text = text;
            _fileNumberLabel.text = fileNumber;
            _portrait.sprite = portrait;
            // Hiding the image when no sprite is given keeps an earlier speaker's portrait from
            // showing.
            _portrait.gameObject.SetActive(portrait != null);
            _modalWindow.SetActive(true);
        }
    }
}
