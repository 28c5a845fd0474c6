using System;

/// <summary>
/// Ends the day: offers the logout and waits until the debriefing is opened.
/// </summary>
[Serializable]
public class LevelCompleteState : FlowState
{
	public bool DebriefingOpened { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

	public override bool WaitsForUserInteraction()
	{
		throw new NotImplementedException();
	}
}
