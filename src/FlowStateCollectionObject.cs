using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All states of one day's flow, with the change sets of each newer flow version.
/// </summary>
[Serializable]
public class FlowStateCollectionObject : ScriptableObject
{
	[Serializable]
	public class FlowEdgeChanges
	{
		public List<FlowEdge> AddedEdges { get; set; } = new List<FlowEdge>();
	}

	[Serializable]
	public class FlowChanges
	{
		public FlowEdgeChanges EdgeChanges { get; set; } = new FlowEdgeChanges();
		public StateReference[] AddedStates { get; set; } = new StateReference[0];
	}

	public List<FlowState> _startingNodes = new List<FlowState>();
	public List<FlowState> _states = new List<FlowState>();
	public List<FlowChanges> _flowChangesReferences = new List<FlowChanges>();
}
