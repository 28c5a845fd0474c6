using System;
using Orwell.Applications;

/// <summary>
/// Adds an entry to the day's debriefing: about a person, or a global one with a headline.
/// </summary>
[Serializable]
public class NewDebriefingElementState : FlowState
{
	public string _personId;
	public string _text;
	public string _globalHeadlineText;

	public string PersonId { get { return _personId; } }
	public string Text { get { return _text; } }
	public string GlobalHeadlineText { get { return _globalHeadlineText; } }

	public override bool WaitsForUserInteraction()
	{
		return false;
	}

	public override void Execute()
	{
		base.Execute();
		ApplicationManager.LogoutTool.AddElement(this);
	}
}
