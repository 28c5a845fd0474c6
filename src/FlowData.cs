using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The flow of one day: its states, its options and its episode name. The static calls find the
/// loaded flow of a day by its index.
/// </summary>
public class FlowData : ScriptableObject
{
	[Serializable]
	public class FlowOptions
	{
		public bool _fastForwardMode;
		public bool _stopAtFlowEnd;
	}

	public int _dayIndex;
	public string _episodeName;
	public FlowOptions _options = new FlowOptions();
	public FlowStateCollectionObject _states;

	public static FlowStateCollectionObject GetFlowStateCollectionObject(int day)
	{
		FlowData flow = Resources.FindObjectsOfTypeAll<FlowData>().FirstOrDefault(f => f._dayIndex == day);
		return flow != null ? flow._states : null;
	}

	/// <summary>
	/// The connection from one state of the day to another, or null if there is none.
	/// </summary>
	public static FlowStateConnection GetFlowStateConnection(int day, FlowState from, FlowState to)
	{
		FlowStateCollectionObject states = GetFlowStateCollectionObject(day);
		if (states == null || from == null || !states._states.Contains(from) || !from.HasConnectionsOut())
		{
			return null;
		}
		return from.ConnectionsOut.FirstOrDefault(c => c.Target == to);
	}

	public static NewDataChunkState[] GetAllImportedChunkStates(int day)
	{
		FlowStateCollectionObject states = GetFlowStateCollectionObject(day);
		return states != null ? states._states.OfType<NewDataChunkState>().ToArray() : null;
	}
}
