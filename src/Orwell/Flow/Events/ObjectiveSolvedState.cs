using System;
using UnityEngine;

namespace Orwell.Flow.Events
{
    /// <summary>
    /// Marks an objective as solved.
    /// </summary>
    [Serializable]
    public class ObjectiveSolvedState : FlowState
    {
        public NewObjectiveState ObjectiveState { get { throw new NotImplementedException(); } }

        public override bool WaitsForUserInteraction()
        {
            throw new NotImplementedException();
        }
    }
}
