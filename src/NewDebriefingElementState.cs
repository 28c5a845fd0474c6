using System;

/// <summary>
/// Adds an entry to the day's debriefing.
/// </summary>
[Serializable]
public class NewDebriefingElementState : FlowState
{
	public string PersonId { get { throw new NotImplementedException(); } }
	public string Text { get { throw new NotImplementedException(); } }
	public string GlobalHeadlineText { get { throw new NotImplementedException(); } }

	public override bool WaitsForUserInteraction()
	{
		throw new NotImplementedException();
	}
}
