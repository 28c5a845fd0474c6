using System;

/// <summary>
/// A state that any one of its incoming connections activates.
/// </summary>
[Serializable]
public class OrState : FlowState
{
	public override bool WaitsForUserInteraction()
	{
		throw new NotImplementedException();
	}

	public override bool CanBeExecuted()
	{
		throw new NotImplementedException();
	}
}
