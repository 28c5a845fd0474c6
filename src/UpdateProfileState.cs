using System;
using System.Collections.Generic;

/// <summary>
/// One profile update of a data chunk, applied to the person's profile.
/// </summary>
[Serializable]
public class UpdateProfileState : FlowState
{
	public string PersonId { get { throw new NotImplementedException(); } }
	public Person.BaseData Field { get { throw new NotImplementedException(); } }
	public Person.DataEntry Data { get { throw new NotImplementedException(); } }
	public bool MorePreciseDataSubmitted { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
	public List<UpdateProfileState> RemovesProfileUpdates { get { throw new NotImplementedException(); } }
	public NewDataChunkState ParentChunkState { get { throw new NotImplementedException(); } }

	public override bool WaitsForUserInteraction()
	{
		throw new NotImplementedException();
	}
}
