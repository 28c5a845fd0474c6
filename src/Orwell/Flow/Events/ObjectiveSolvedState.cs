using System;
using Orwell.Applications;

namespace Orwell.Flow.Events
{
    /// <summary>
    /// Marks an objective as solved, in the CommentaryTool and in the in-game menu.
    /// </summary>
    [Serializable]
    public class ObjectiveSolvedState : FlowState
    {
        public NewObjectiveState _objectiveState;

        public NewObjectiveState ObjectiveState { get { return _objectiveState; } }

        public override bool WaitsForUserInteraction()
        {
            return false;
        }

        public override void Execute()
        {
            base.Execute();
            ApplicationManager.CommentaryTool.RegisterNewObjectiveChange(this);
            ApplicationManager.IngameMenu.SetObjectiveCompleted(_objectiveState._objectId, _objectiveState._personId);
        }
    }
}
