using System;
using UnityEngine;

namespace Orwell.Flow.Events
{
    /// <summary>
    /// Loses or re-establishes the connection to the Orwell server.
    /// </summary>
    [Serializable]
    public class OrwellServerConnectionState : FlowState
    {
        public bool HasConnectionToOrwellServer { get { throw new NotImplementedException(); } }
        public bool SystemMessageClicked { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public void DoConnectionChange()
        {
            throw new NotImplementedException();
        }

        public override bool WaitsForUserInteraction()
        {
            throw new NotImplementedException();
        }
    }
}
