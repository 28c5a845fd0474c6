using System;
using System.Collections.Generic;

/// <summary>
/// Unlocks the data chunks of its id; its profile updates are applied once a chunk is submitted.
/// </summary>
[Serializable]
public class NewDataChunkState : FlowState
{
	public string ChunkId { get { throw new NotImplementedException(); } }
	public Dictionary<string, List<UpdateProfileState>> ProfileUpdateStates { get { throw new NotImplementedException(); } }
	public string FirstPersonInUpdates { get { throw new NotImplementedException(); } }
	public List<string> ConflictingDataChunks { get { throw new NotImplementedException(); } }
	public bool AlreadyHasMorePreciseData { get { throw new NotImplementedException(); } }

	public List<UpdateProfileState> GetProfileUpdatesForPerson(string personId)
	{
		throw new NotImplementedException();
	}

	public bool AllUpdatesObsoleteDueToMorePreciseData()
	{
		throw new NotImplementedException();
	}

	public override bool WaitsForUserInteraction()
	{
		throw new NotImplementedException();
	}
}
