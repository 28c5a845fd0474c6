using System;
using Orwell.Applications;

namespace Orwell.Flow.Events
{
    /// <summary>
    /// Gives the player a new objective, shown by the CommentaryTool and listed in the in-game
    /// menu, with the person it concerns if any.
    /// </summary>
    [Serializable]
    public class NewObjectiveState : FlowState
    {
        public TextLocalized _objectiveText;
        public string _personId = string.Empty;

        public TextLocalized ObjectiveText { get { return _objectiveText; } }

        public override bool WaitsForUserInteraction()
        {
            return false;
        }

        public override void Execute()
        {
            base.Execute();
            ApplicationManager.CommentaryTool.RegisterNewObjectiveChange(this);
            ApplicationManager.IngameMenu.AddNewObjective(_objectId, "Objective", _objectiveText.GetText(), _personId);
        }
    }
}
