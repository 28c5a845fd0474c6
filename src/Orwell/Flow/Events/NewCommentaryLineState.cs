using System;
using UnityEngine;

namespace Orwell.Flow.Events
{
    /// <summary>
    /// One line of a commentary, said by a person.
    /// </summary>
    [Serializable]
    public class NewCommentaryLineState : FlowState
    {
        public string SpeakerId { get { throw new NotImplementedException(); } }
        public string Text { get { throw new NotImplementedException(); } }
        public bool CommentClicked { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public override bool WaitsForUserInteraction()
        {
            throw new NotImplementedException();
        }
    }
}
