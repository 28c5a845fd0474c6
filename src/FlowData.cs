using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The flow of one day: its states, its options and its episode name.
/// </summary>
public class FlowData : ScriptableObject
{
	[Serializable]
	public class FlowOptions
	{
		public bool _fastForwardMode;
		public bool _stopAtFlowEnd;
	}

	public FlowOptions _options = new FlowOptions();
	public string _episodeName;
	public FlowStateCollectionObject _states;

	public static FlowStateCollectionObject GetFlowStateCollectionObject(int day)
	{
		throw new NotImplementedException();
	}

	public static FlowStateConnection GetFlowStateConnection(int day, FlowState from, FlowState to)
	{
		throw new NotImplementedException();
	}

	public static NewDataChunkState[] GetAllImportedChunkStates(int day)
	{
		throw new NotImplementedException();
	}
}
