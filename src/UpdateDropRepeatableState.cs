using System;

/// <summary>
/// Registers an update for a drop slot and waits until an update is dropped there.
/// </summary>
[Serializable]
public class UpdateDropRepeatableState : FlowState
{
	public string DropId { get { throw new NotImplementedException(); } }
	public long CorrectUpdateProfile { get { throw new NotImplementedException(); } }
	public bool CorrectUpdateDropped { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
	public bool DontRepeat { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

	public override bool WaitsForUserInteraction()
	{
		throw new NotImplementedException();
	}
}
