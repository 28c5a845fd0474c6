using System;
using UnityEngine;

namespace Orwell.Flow.Events
{
    /// <summary>
    /// Gives the player a new objective.
    /// </summary>
    [Serializable]
    public class NewObjectiveState : FlowState
    {
        public TextLocalized ObjectiveText { get { throw new NotImplementedException(); } }

        public override bool WaitsForUserInteraction()
        {
            throw new NotImplementedException();
        }
    }
}
