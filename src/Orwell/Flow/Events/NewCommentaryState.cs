using System;
using System.Collections.Generic;
using Orwell.Applications;

namespace Orwell.Flow.Events
{
    /// <summary>
    /// A sequence of commentary lines. The CommentaryTool shows it when its turn comes and ticks its
    /// own small FSM: each line is shown once the previous one's conditions are met.
    /// </summary>
    [Serializable]
    public class NewCommentaryState : FlowState
    {
        public List<NewCommentaryLineState> _commentLines = new List<NewCommentaryLineState>();
        public bool _isInnerCommentary;

        private int _currentLineIndex = -1;
        private bool _wereAllCommentsShown;

        public bool WereAllCommentsShown { get { return _wereAllCommentsShown; } set { _wereAllCommentsShown = value; } }

        public override bool WaitsForUserInteraction()
        {
            return true;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            _currentLineIndex = -1;
            _wereAllCommentsShown = false;
            foreach (NewCommentaryLineState line in _commentLines)
            {
                line.OnEnable();
            }
        }

        public override void Execute()
        {
            base.Execute();
            ApplicationManager.CommentaryTool.RegisterNewCommentarySequence(this, _isInnerCommentary);
        }

        /// <summary>
        /// Shows the next line once the current one's conditions are met; after the last line the
        /// sequence is unregistered.
        /// </summary>
        public void TickFSM()
        {
            if (_wereAllCommentsShown)
            {
                return;
            }
            if (_currentLineIndex >= 0 && !_commentLines[_currentLineIndex].ConditionsMet)
            {
                return;
            }

            _currentLineIndex++;
            if (_currentLineIndex < _commentLines.Count)
            {
                NewCommentaryLineState line = _commentLines[_currentLineIndex];
                line.Execute();
                ApplicationManager.CommentaryTool.ShowCommentaryLine(line, this);
            }
            else
            {
                _wereAllCommentsShown = true;
                ApplicationManager.CommentaryTool.UnregisterNewCommentarySequence(this);
            }
        }

        protected override bool EvaluateConditions()
        {
            return _wereAllCommentsShown;
        }
    }
}
