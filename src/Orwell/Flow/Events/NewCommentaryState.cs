using System;
using UnityEngine;

namespace Orwell.Flow.Events
{
    /// <summary>
    /// A sequence of commentary lines, shown one after another by the CommentaryTool.
    /// </summary>
    [Serializable]
    public class NewCommentaryState : FlowState
    {
        public bool WereAllCommentsShown { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public void TickFSM()
        {
            throw new NotImplementedException();
        }

        public override bool WaitsForUserInteraction()
        {
            throw new NotImplementedException();
        }
    }
}
