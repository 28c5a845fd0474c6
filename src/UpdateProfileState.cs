/*
 * A flow state that needs no player input: on Execute it hands itself to the profile application,
 * which reads the person, field and entry from its properties. The more-precise flag is reset on
 * every enable, so a state reached again starts with it cleared.
 */
using System;
using System.Collections.Generic;
using Orwell.Applications;

/// <summary>
/// One profile update of a data chunk, applied to the person's profile when the flow reaches it.
/// </summary>
[Serializable]
public class UpdateProfileState : FlowState
{
	public string _personId;
	public Person.BaseData _field;
	public string _text;
	public List<UpdateProfileState> _removesProfileUpdates = new List<UpdateProfileState>();
	public NewDataChunkState _parentChunkState;

	private bool _morePreciseDataSubmitted;

	public string PersonId { get { return _personId; } }
	public Person.BaseData Field { get { return _field; } }
	/// <summary>
	/// A new entry is built on each read, from the text and the inherited object id.
	/// </summary>
	public Person.DataEntry Data { get { return new Person.DataEntry(_text, _objectId); } }
	public bool MorePreciseDataSubmitted { get { return _morePreciseDataSubmitted; } set { _morePreciseDataSubmitted = value; } }
	public List<UpdateProfileState> RemovesProfileUpdates { get { return _removesProfileUpdates; } }
	public NewDataChunkState ParentChunkState { get { return _parentChunkState; } }

	public override bool WaitsForUserInteraction()
	{
		return false;
	}

	public override void OnEnable()
	{
		base.OnEnable();
		_morePreciseDataSubmitted = false;
	}

	public override void Execute()
	{
		base.Execute();
		ApplicationManager.Profile.ApplyProfileUpdate(this);
	}
}
