/*
 * A flow state that unlocks every data chunk Cosmos returns for _chunkId, passing itself to each,
 * and then waits for the user until any of them is submitted. Its profile updates are grouped by
 * person on first read and cached. The cache is not serialized, so it is rebuilt after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Unlocks the data chunks of its id. Its conditions are met once one of them is submitted; its
/// profile updates follow in the flow.
/// </summary>
[Serializable]
public class NewDataChunkState : FlowState
{
	public string _chunkId;
	public string _firstPersonInUpdates;
	public List<UpdateProfileState> _profileUpdates = new List<UpdateProfileState>();
	public List<string> _conflictingDataChunks = new List<string>();

	/// <summary>
	/// Built on first read of ProfileUpdateStates and not rebuilt if _profileUpdates changes
	/// afterwards.
	/// </summary>
	[NonSerialized]
	private Dictionary<string, List<UpdateProfileState>> _profileUpdateStates;

	public string ChunkId { get { return _chunkId; } }
	public string FirstPersonInUpdates { get { return _firstPersonInUpdates; } }
	public List<string> ConflictingDataChunks { get { return _conflictingDataChunks; } }
	public bool AlreadyHasMorePreciseData { get { return AllUpdatesObsoleteDueToMorePreciseData(); } }

	/// <summary>
	/// The profile updates grouped by the person they update.
	/// </summary>
	public Dictionary<string, List<UpdateProfileState>> ProfileUpdateStates
	{
		get
		{
			if (_profileUpdateStates == null)
			{
				_profileUpdateStates = new Dictionary<string, List<UpdateProfileState>>();
				foreach (UpdateProfileState update in _profileUpdates)
				{
					List<UpdateProfileState> updates;
					if (!_profileUpdateStates.TryGetValue(update.PersonId, out updates))
					{
						updates = new List<UpdateProfileState>();
						_profileUpdateStates.Add(update.PersonId, updates);
					}
					updates.Add(update);
				}
			}
			return _profileUpdateStates;
		}
	}

	public List<UpdateProfileState> GetProfileUpdatesForPerson(string personId)
	{
		List<UpdateProfileState> updates;
		ProfileUpdateStates.TryGetValue(personId, out updates);
		// Null when the person has no updates here.
		return updates;
	}

	public bool AllUpdatesObsoleteDueToMorePreciseData()
	{
		// False when there are no updates, so a chunk without updates never counts as already
		// known more precisely.
		return _profileUpdates.Count > 0 && _profileUpdates.All(u => u.MorePreciseDataSubmitted);
	}

	public override bool WaitsForUserInteraction()
	{
		return true;
	}

	public override void Execute()
	{
		base.Execute();
		List<DataChunk> chunks = Cosmos.GetInstance().GetDataChunks(_chunkId);
		if (chunks != null)
		{
			foreach (DataChunk chunk in chunks)
			{
				chunk.Unlock(this);
			}
		}
	}

	protected override bool EvaluateConditions()
	{
		List<DataChunk> chunks = Cosmos.GetInstance().GetDataChunks(_chunkId);
		// No chunks for the id means the conditions are never met.
		return chunks != null && chunks.Any(c => c.WasSubmitted);
	}
}
