using System;

namespace Orwell.Flow.Events
{
    /// <summary>
    /// One line of a commentary, said by a person. Its conditions are met once it was clicked and,
    /// if it names a state to wait for, once that state's conditions are met too.
    /// </summary>
    [Serializable]
    public class NewCommentaryLineState : FlowState
    {
        public string _speakerId;
        public string _text;
        public FlowState _waitForState;

        private bool _commentClicked;

        public string SpeakerId { get { return _speakerId; } }
        public string Text { get { return _text; } }
        public bool CommentClicked { get { return _commentClicked; } set { _commentClicked = value; } }

        public override bool WaitsForUserInteraction()
        {
            return true;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            _commentClicked = false;
        }

        protected override bool EvaluateConditions()
        {
            return _commentClicked && (_waitForState == null || _waitForState.ConditionsMet);
        }
    }
}
