using System;

/// <summary>
/// A state that any one of its incoming connections activates.
/// </summary>
[Serializable]
public class OrState : FlowState
{
	public override bool WaitsForUserInteraction()
	{
		return false;
	}

	public override bool CanBeExecuted()
	{
		if (_connectionsIn == null || _connectionsIn.Count == 0)
		{
			return true;
		}
		foreach (FlowStateConnection con in _connectionsIn)
		{
			if (con.WasTraversed)
			{
				return true;
			}
		}
		return false;
	}
}
