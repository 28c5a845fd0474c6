/*
 * Queues three kinds of modal message (server connection changes, objective changes and commentary
 * sequences) and shows them one at a time through CommentaryPresenter. A connection change goes
 * first, then objective changes, then commentaries in priority order. The _sequenceIsRunning flag
 * makes each new registration wait until the current message ends. Each modal routine waits until
 * SkipCurrentComment sets _modalWindowClicked, then ticks the flow FSM, hides the UI, pauses for
 * _timeBetweenSequences, clears the flag and calls the dispatcher again. A commentary sequence is
 * driven by the FSM: it calls ShowCommentaryLine for each line and ends through
 * UnregisterNewCommentarySequence.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Orwell.Flow.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Orwell.Applications
{
    /// <summary>
    /// This part is responsible to receive commentaries and objective changes which are then displayed
    /// in ComentaryPresenter.
    /// </summary>
    [RequireComponent(typeof(CommentaryPresenter))]
    public class CommentaryTool : MonoBehaviour
    {
        /// <summary>
        /// Pause in seconds after a message closes before the next one may start.
        /// </summary>
        public float _timeBetweenSequences = 0.6f;
        /// <summary>
        /// Capacity of the comment log; once full, each new line drops the oldest.
        /// </summary>
        public int _numberOfMaxLogEntries = 10;

        public bool SkipCommentaries { get; set; }
        public bool _useSpeechAudioFiles = false;
        private float _displayTimeCommentariesCopy;
        /// <summary>
        /// Kept sorted by Priority ascending after every registration; the dispatcher always takes
        /// index 0.
        /// </summary>
        public List<NewCommentaryState> _commentarySequences = new List<NewCommentaryState>();
        public List<FlowState> _objectiveChangesToDisplay = new List<FlowState>();
        public List<NewObjectiveState> _objectivesToSolve = new List<NewObjectiveState>();
        public Image _image;
        CommentaryPresenter _presenter;
        public OverlayController _overlay;
        /// <summary>
        /// Holds at most one pending connection change; it is cleared once the player has clicked
        /// its message.
        /// </summary>
        public OrwellServerConnectionState _newConnectionChange;

        // Control Variables
        bool _sequenceIsRunning;
        /// <summary>
        /// Cleared at the start of each modal wait and set by SkipCurrentComment; every wait loop
        /// polls it once per frame.
        /// </summary>
        bool _modalWindowClicked;
        /// <summary>
        /// Makes sure the switch to a non-modal comment happens only on the first frame of waiting
        /// for a line's conditions.
        /// </summary>
        bool _pausedCommentWaitsForInteraction;
        bool _blockNewComments;
        bool _blockInnerNewComments;
        Queue<string> _log;
        /// <summary>
        /// Number of commentaries still in their registration delay; it lets IsCommentaryPending
        /// report them before they join the queue.
        /// </summary>
        int _commentCountWaitingToRegister;

        void Awake()
        {
            _presenter = GetComponent<CommentaryPresenter>();
            _log = new Queue<string>();
            // The overlay starts hidden and is shown only while a modal message is up.
            ShowOverlay(false);
        }

        void Start()
        {
            _presenter.HideNonModalItems();
        }

        public void SkipCurrentComment()
        {
            // Ends whichever modal wait is active, whether a comment, objective or connection
            // message.
            _modalWindowClicked = true;
        }

        public void BlockCommentaries(bool b)
        {
            _blockNewComments = b;
            if (b)
            {
                // Blocking drops every queued commentary, marking it shown and ticking the FSM as
                // a blocked arrival does; those still in their delay are auto-completed on arrival.
                foreach (NewCommentaryState queued in _commentarySequences)
                    queued.WereAllCommentsShown = true;
                _commentarySequences.Clear();
                FlowFSMController.GetInstance().Tick();
            }
        }

        /// <summary>
        /// Unlike a full block, inner commentaries that arrive while blocked are dropped without
        /// being marked shown or ticking the FSM.
        /// </summary>
        public void BlockInnerCommentaries(bool b)
        {
            _blockInnerNewComments = b;
        }

        /// <summary>
        /// Returns the live queue, so callers see lines added afterward.
        /// </summary>
        public Queue<string> GetLog()
        {
            return _log;
        }

        // handling objective changes (new or solved)
        public void RegisterNewObjectiveChange(FlowState objectiveChange)
        {
            _objectiveChangesToDisplay.Add(objectiveChange);
            // The dispatcher returns at once while another message runs; the change waits in the
            // list until a finished message calls the dispatcher again.
            StartCoroutine(DisplayNextCommentaryOrObjectiveOrConnectionChange());
        }

        /// <summary>
        /// The delay is skipped while a save game is loading or in fast-forward mode, so those
        /// commentaries register in the same frame. Otherwise inner commentaries wait 1.4 s and
        /// others 0.5 s.
        /// </summary>
        IEnumerator RegisterNewCommentarySequenceDelayed(NewCommentaryState commentaryState, bool isInnerCommentary)
        {
            if (!Orwell.Saving.SaveGameManager.Instance.UpdatingGameFromSaveGame && !FlowFSMController.GetInstance().GetCurrentFlowOptions()._fastForwardMode)
            {
                ++_commentCountWaitingToRegister;
                yield return new WaitForSeconds(isInnerCommentary ? 1.4f : 0.5f);
                --_commentCountWaitingToRegister;
            }

            RegisterNewCommentarySequenceInstant(commentaryState, isInnerCommentary);
        }

        public bool IsCommentaryPending()
        {
            return _commentCountWaitingToRegister > 0 || _commentarySequences.Count > 0;
        }

        public bool IsCommentaryActive()
        {
            return _sequenceIsRunning;
        }

        /// <summary>
        /// A blocked commentary is completed at once so the FSM can move past it, while a blocked
        /// inner commentary is simply discarded.
        /// </summary>
        private void RegisterNewCommentarySequenceInstant(NewCommentaryState commentaryState, bool isInnerCommentary)
        {
            if (_blockNewComments)
            {
                commentaryState.WereAllCommentsShown = true;
                FlowFSMController.GetInstance().Tick();
                return;
            }

            if (_blockInnerNewComments && isInnerCommentary)
                return;

            _commentarySequences.Add(commentaryState);
            // OrderBy is a stable sort, so equal priorities keep arrival order. For example, [2,
            // 1] plus a new 1 becomes [1, new 1, 2].
            _commentarySequences =
                _commentarySequences.OrderBy(commentary => commentary.Priority).ToList();

            StartCoroutine(DisplayNextCommentaryOrObjectiveOrConnectionChange());
        }

        public void RegisterNewCommentarySequence(NewCommentaryState commentaryState, bool isInnerCommentary)
        {
            StartCoroutine(RegisterNewCommentarySequenceDelayed(commentaryState, isInnerCommentary));
        }

        /// <summary>
        /// A second change that arrives while one is pending is logged and discarded, not queued.
        /// </summary>
        public void RegisterNewOrwellConnectionChange(OrwellServerConnectionState connectionChangeState)
        {
            //this happens when the player quits a commentary with the escape key
            if (_newConnectionChange != null)
            {
                Debug.LogError(
                    this + ": there is a new connection change before the message of a change beforehand was clicked by the player");
                return;
            }

            _newConnectionChange = connectionChangeState;
            StartCoroutine(DisplayNextCommentaryOrObjectiveOrConnectionChange());
        }

        /// <summary>
        /// Picks at most one item per call, in the order connection change, objective change,
        /// commentary. The first two run as their own coroutines and set the running flag
        /// themselves.
        /// </summary>
        IEnumerator DisplayNextCommentaryOrObjectiveOrConnectionChange()
        {
            //if some commentary or objective change is running, wait till they are over
            if (_sequenceIsRunning)
                yield break;

            int objectivesOrObjectiveChangeIndex = 0;
            FlowState pendingObjectiveChange = GetPendingObjectiveChange(out objectivesOrObjectiveChangeIndex);
            if (_newConnectionChange != null)
                StartCoroutine(StartConnectionChange());
            else if (pendingObjectiveChange != null)
            {
                _objectiveChangesToDisplay.RemoveAt(objectivesOrObjectiveChangeIndex);
                StartCoroutine(StartObjectiveChange(pendingObjectiveChange));
            }
            else
            {
                int commentaryIndex = 0;
                NewCommentaryState pendingSequence = GetPendingSequence(out commentaryIndex);

                if (pendingSequence != null)
                {
                    _commentarySequences.RemoveAt(commentaryIndex);

                    Debug.Log("starting a commentary: " + pendingSequence);
                    // Set here rather than in a coroutine because the commentary's lines are
                    // driven by the FSM tick below, not by this class.
                    _sequenceIsRunning = true;
                    _presenter.ShowModalUi(true);
                    ShowOverlay(true);
                    // The chunk info popup is closed so it cannot sit over the modal commentary.
                    ApplicationManager.ChunkInfoWindowTool.CloseWindow();
                    pendingSequence.TickFSM();
                }
            }
        }

        /// <summary>
        /// The change is applied first, and its connection state is read after that. A 0.8 s pause
        /// follows before the modal appears, and the message text depends on whether the connection
        /// was lost or restored.
        /// </summary>
        IEnumerator StartConnectionChange()
        {
            _sequenceIsRunning = true;

            _newConnectionChange.DoConnectionChange();

            bool losesConnection = !_newConnectionChange.HasConnectionToOrwellServer;

            yield return new WaitForSeconds(0.8f);

            _presenter.ShowModalUi(true);

            ShowOverlay(true);

            if (losesConnection)
            {
                yield return StartCoroutine(ShowConnectionLost("Orwell has lost the connection to the main server."));
                //we trigger this variable so the next change is displayed different: The display of a re-established connection message
                _newConnectionChange.SystemMessageClicked = true;
            }
            else
            {
                yield return StartCoroutine(ShowConnectionReestablished("The connection to the main server has been re-established."));
                //we trigger this variable so the next change is displayed different: The display of a successfully conducted reset message
                _newConnectionChange.SystemMessageClicked = true;
            }

            // Clearing the slot lets RegisterNewOrwellConnectionChange accept the next change.
            _newConnectionChange = null;

            FlowFSMController.GetInstance().Tick();

            //just make sure HideCommentaryUi is not triggered by the normal modal window too even though the FSM was triggered by the connection change
            _presenter.ShowModalUi(false);

            ShowOverlay(false);

            yield return new WaitForSeconds(_timeBetweenSequences);

            _sequenceIsRunning = false;
            _presenter.CloseLog();

            StartCoroutine(DisplayNextCommentaryOrObjectiveOrConnectionChange());
        }

        /// <summary>
        /// A new objective joins _objectivesToSolve and the header only after the player clicks its
        /// modal, and a solved one is removed at the same point. Any other FlowState shows no modal
        /// but still ticks the FSM and waits the usual pause.
        /// </summary>
        IEnumerator StartObjectiveChange(FlowState objective)
        {
            _sequenceIsRunning = true;
            _presenter.ShowModalUi(true);

            ShowOverlay(true);

            NewObjectiveState newObjective = null;
            ObjectiveSolvedState solvedObjective = null;
            if (objective is NewObjectiveState)
            {
                newObjective = objective as NewObjectiveState;
                yield return StartCoroutine(ShowNewObjective(newObjective.ObjectiveText.GetText()));
                _objectivesToSolve.Add(newObjective);
                _presenter.AddObjectiveInHeader(newObjective);
            }
            else if (objective is ObjectiveSolvedState)
            {
                solvedObjective = objective as ObjectiveSolvedState;
                NewObjectiveState solvedNewObjective = solvedObjective.ObjectiveState;
                yield return StartCoroutine(ShowObjectiveSolved(solvedNewObjective.ObjectiveText.GetText()));
                _objectivesToSolve.Remove(solvedNewObjective);
                _presenter.RemoveObjectiveFromHeader(solvedNewObjective);
            }

            FlowFSMController.GetInstance().Tick();

            //just make sure HideCommentaryUi is not triggered by the normal modal window too even though the FSM was triggered by the connection change
            _presenter.ShowModalUi(false);

            ShowOverlay(false);

            yield return new WaitForSeconds(_timeBetweenSequences);

            _sequenceIsRunning = false;
            _presenter.CloseLog();

            StartCoroutine(DisplayNextCommentaryOrObjectiveOrConnectionChange());
        }

        public void ShowCommentaryLine(NewCommentaryLineState comment, NewCommentaryState commentary)
        {
            StartCoroutine(ShowCommentaryLineRoutine(comment, commentary));
        }

        /// <summary>
        /// Shows the line modally until clicked, marks it clicked and ticks the FSM. It then waits
        /// frame by frame for the line's conditions while the comment stays visible without
        /// blocking the UI. A second tick follows, and the text is appended to the log.
        /// </summary>
        public IEnumerator ShowCommentaryLineRoutine(NewCommentaryLineState comment, NewCommentaryState commentary)
        {
            {
                Person person = Cosmos.GetInstance().GetPerson(comment.SpeakerId);
                yield return StartCoroutine(ShowComment(comment.Text, person.RealName, comment.SpeakerId, person.FileNumber));
            }
            comment.CommentClicked = true;

            commentary.TickFSM();

            // wait a bit for ui to display new modal window after commentary change
            yield return new WaitForSeconds(0.1f);

            // While waiting, the line is shown non-modally with the overlay hidden and the header
            // comment prioritised, so the player can use the other UI to meet the conditions.
            while (!comment.ConditionsMet)
            {
                // the first time the player clicks on a commentline and the comment isn't shown modally blocking all other UI
                // we need to display it non-modally and show the indicators again. After that we can ignore the continous calls of this
                if (!_pausedCommentWaitsForInteraction)
                {
                    _presenter.ShowModalUi(false);
                    _presenter.SetCommentNotModal(comment.SpeakerId, Cosmos.GetInstance().GetPerson(comment.SpeakerId).RealName);
                    FlowEventManager.GetInstance().ShowCounterInUI(false);
                    _presenter.PrioritizeCommentInHeader(true);
                    ShowOverlay(false);
                    _pausedCommentWaitsForInteraction = true;
                }

                yield return null;
            }

            commentary.TickFSM();

            _pausedCommentWaitsForInteraction = false;
            _presenter.PrioritizeCommentInHeader(false);

            // Trims before adding: with a cap of 10 and 10 entries, the oldest is dequeued and the
            // new line becomes the tenth.
            if (_log.Count >= _numberOfMaxLogEntries)
                _log.Dequeue();
            _log.Enqueue(comment.Text);
        }

        public void UnregisterNewCommentarySequence(NewCommentaryState commentaryState)
        {
            StartCoroutine(UnregisterNewCommentarySequenceRoutine(commentaryState));
        }

        /// <summary>
        /// Ends a commentary sequence: hides the modal UI at once and keeps the running flag set
        /// through the pause, so nothing new starts during it. It then ticks the FSM and dispatches
        /// the next queued item.
        /// </summary>
        IEnumerator UnregisterNewCommentarySequenceRoutine(NewCommentaryState commentaryState)
        {
            _presenter.ShowModalUi(false);
            ShowOverlay(false);
            _presenter.CloseLog();

            yield return new WaitForSeconds(_timeBetweenSequences);

            _sequenceIsRunning = false;

            FlowFSMController.GetInstance().Tick();

            StartCoroutine(DisplayNextCommentaryOrObjectiveOrConnectionChange());
        }

        public bool IsModalWindowOpened()
        {
            return _presenter.IsModalWindowOpened;
        }

        void ShowOverlay(bool show)
        {
            _overlay.ShowOverlay(show);
        }

        /// <summary>
        /// Returns the first queued commentary, which is the lowest priority after sorting, or null
        /// with index 0 when the queue is empty.
        /// </summary>
        NewCommentaryState GetPendingSequence(out int sequenceIndex)
        {
            if (_commentarySequences.Count == 0)
            {
                sequenceIndex = 0;
                return null;
            }
            sequenceIndex = 0;
            return _commentarySequences[0];
        }

        /// <summary>
        /// Objective changes are shown in arrival order, so the first entry is always the pending
        /// one.
        /// </summary>
        FlowState GetPendingObjectiveChange(out int objectiveIndex)
        {
            if (_objectiveChangesToDisplay.Count == 0)
            {
                objectiveIndex = 0;
                return null;
            }
            objectiveIndex = 0;
            return _objectiveChangesToDisplay[0];
        }

        IEnumerator ShowConnectionLost(string connectionLostText)
        {
            _modalWindowClicked = false;

            _presenter.ShowConnectionLostModal(connectionLostText);

            while (!_modalWindowClicked)
            {
                yield return null;
            }
        }

        IEnumerator ShowConnectionReestablished(string connectionReestablishedText)
        {
            _modalWindowClicked = false;

            _presenter.ShowConnectionReestablishedModal(connectionReestablishedText);

            while (!_modalWindowClicked)
            {
                yield return null;
            }
        }

        IEnumerator ShowNewObjective(string text)
        {
            _modalWindowClicked = false;

            _presenter.ShowNewObjectiveModal(text);

            while (!_modalWindowClicked)
            {
                yield return null;
            }
        }

        IEnumerator ShowObjectiveSolved(string solvedStateText)
        {
            _modalWindowClicked = false;

            _presenter.ShowSolvedObjectiveModal("Solved: " + solvedStateText);

            while (!_modalWindowClicked)
            {
                yield return null;
            }
        }

        /// <summary>
        /// While loading from a save the click flag is not reset, so if it is already true the loop
        /// exits on its first check without waiting a frame.
        /// </summary>
        IEnumerator ShowComment(string text, string speakerName, string speakerId, string fileNumber)
        {
            if (!Orwell.Saving.SaveGameManager.Instance.UpdatingGameFromSaveGame)
                _modalWindowClicked = false;

            _presenter.SetCommentModal(text, speakerName, speakerId, fileNumber);
            // The commentary sound plays each time a comment is shown modally.
            AudioPlayer.PlaySoundForEvent(AudioEvent.SystemNewCommentary, false, 1);

            while (!_modalWindowClicked)
            {
                yield return null;
            }
        }


    }
}
