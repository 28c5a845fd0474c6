using System;
using Orwell.Applications;

namespace Orwell.Flow.Events
{
    /// <summary>
    /// Loses or re-establishes the apps' connection to the Orwell server. The CommentaryTool applies
    /// the change and shows its message; the state's conditions are met once that was clicked.
    /// </summary>
    [Serializable]
    public class OrwellServerConnectionState : FlowState
    {
        public bool _hasConnectionToOrwellServer;

        private bool _systemMessageClicked;

        public bool HasConnectionToOrwellServer { get { return _hasConnectionToOrwellServer; } }
        public bool SystemMessageClicked { get { return _systemMessageClicked; } set { _systemMessageClicked = value; } }

        public override bool WaitsForUserInteraction()
        {
            return true;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            _systemMessageClicked = false;
        }

        public override void Execute()
        {
            base.Execute();
            ApplicationManager.CommentaryTool.RegisterNewOrwellConnectionChange(this);
        }

        public void DoConnectionChange()
        {
            App[] apps = { ApplicationManager.Reader, ApplicationManager.Listener, ApplicationManager.Insider, ApplicationManager.Profile };
            foreach (App app in apps)
            {
                app.SetOrwellServerConnection(_hasConnectionToOrwellServer);
            }
        }

        protected override bool EvaluateConditions()
        {
            return _systemMessageClicked;
        }
    }
}
