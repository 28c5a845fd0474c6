using System;

/// <summary>
/// Registers an update with the drop slots of its id and waits until an update is dropped there.
/// A state without a correct update profile is the slot's answer to a wrong update.
/// </summary>
[Serializable]
public class UpdateDropRepeatableState : FlowState
{
	public string _dropId;
	public long _correctUpdateProfile;

	private bool _correctUpdateDropped;

	public string DropId { get { return _dropId; } }
	public long CorrectUpdateProfile { get { return _correctUpdateProfile; } }
	public bool CorrectUpdateDropped { get { return _correctUpdateDropped; } set { _correctUpdateDropped = value; } }
	public bool DontRepeat { get; set; }

	public override bool WaitsForUserInteraction()
	{
		return true;
	}

	public override void OnEnable()
	{
		base.OnEnable();
		_correctUpdateDropped = false;
	}

	public override void Execute()
	{
		base.Execute();
		UpdateDrop.RegisterDropState(this, _correctUpdateProfile != 0);
	}

	protected override bool EvaluateConditions()
	{
		return _correctUpdateDropped;
	}
}
