/*
 * Base ScriptableObject for nodes in a flow graph. Each node tracks whether it ran, whether its
 * conditions hold, and its incoming and outgoing connections. A node may run once CanBeExecuted
 * finds its incoming connections traversed. Execute then marks the run in the playtime data, and
 * AdvanceUntraveledOutgoingConnections picks the next nodes on the pin chosen by
 * EvaluateOutgoingConnectionPin, marking those connections traversed. Subclasses supply the pin
 * choice, condition checks and user-interaction flag. OnEnable clears the runtime flags.
 */
using System;
using System.Collections.Generic;
using Orwell.Saving;
using UnityEngine;

[Serializable]
public abstract class FlowState : ScriptableObject
{	
	[SerializeField]
	public long _objectId;
	public string _stateName;
	[SerializeField]
	private bool _ignoreSaveGameLoadingOrder;
	[SerializeField]
	protected int _priority;
	public StatePlaytimeData _playtimeData;
	
	[SerializeField]
	private bool _conditionsMet;

	[SerializeField]
	protected List<FlowStateConnection> _connectionsIn;
	[SerializeField]
	protected List<FlowStateConnection> _connectionsOut;

	/// <summary>
	/// Convert.ToUInt32 throws OverflowException when _objectId is negative or above uint.MaxValue.
	/// </summary>
	public uint ObjectId { get { return Convert.ToUInt32(_objectId); } }
	public bool IgnoreSaveGameLoadingOrder { 
		get { return _ignoreSaveGameLoadingOrder;}
		// Each set registers this state in FlowFSMController.DirtyStates, even when the value is
		// unchanged.
		set { _ignoreSaveGameLoadingOrder = value; FlowFSMController.DirtyStates.Add(this); } }
	public int Priority { get{return _priority;} set { _priority = value; } }
	[SerializeField]
	public bool WasExecuted { get { return _playtimeData.WasExecuted; } }
	/// <summary>
	/// Latches: once true it stays true until OnEnable or a reset. EvaluateConditions runs only
	/// after execution and only while the latch is still false.
	/// </summary>
	public virtual bool ConditionsMet { get { _conditionsMet = _conditionsMet || (WasExecuted && EvaluateConditions()); return _conditionsMet; } }
	public List<FlowStateConnection> ConnectionsIn { get { return _connectionsIn; } set { _connectionsIn = value; } }
	public List<FlowStateConnection> ConnectionsOut { get{ return _connectionsOut; } }

	public abstract bool WaitsForUserInteraction();
	
	/// <summary>
	/// The base class has no state data and returns null.
	/// </summary>
	protected virtual bool[] GetStateData()
	{
		return null;
	}
	
	public virtual void OnEnable()
    {
		if(_playtimeData!=null)
		{
			_playtimeData.WasExecuted = false;
		}
		_conditionsMet = false;
		_ignoreSaveGameLoadingOrder = false;
    }

	/// <summary>
	/// Sets the latch directly, so a loaded state counts as met without WasExecuted or
	/// EvaluateConditions.
	/// </summary>
	public void SetConditionsMetDueToSavegame()
	{
		_conditionsMet = true;
	}
	
	public bool HasConnectionsOut()
	{
		return _connectionsOut != null && _connectionsOut.Count > 0;
	}

	/// <summary>
	/// Pin 0 by default, so only connections on pin 0 are followed.
	/// </summary>
	protected virtual ushort EvaluateOutgoingConnectionPin()
	{
		return 0;
	}

	/// <summary>
	/// Advances the flow along available connections that have not been traveled yet.
	/// </summary>
	/// <returns>Flow states to advance execution with</returns>
	/// <param name="unreachableStates">Out: Nodes that cannot be reached with the current activation result</param>
	public List<FlowState> AdvanceUntraveledOutgoingConnections(ref List<FlowState> unreachableStates)
	{
		List<FlowStateConnection> siblingConnections = new List<FlowStateConnection>();
		List<FlowStateConnection> submergingConnections = new List<FlowStateConnection>();
		FlowStateConnection emergingConnection = null;
		
		// evaluate outgoing pin for decision making within this state, e.g., an or state
		ushort outPin = EvaluateOutgoingConnectionPin();

		// Connections on the chosen pin are sorted by direction if untraversed. Targets on any
		// other pin go to unreachableStates, except OrState targets. The list is created only when
		// such a connection exists.
		for(int i=0; i<_connectionsOut.Count; ++i)
		{
			if(_connectionsOut[i].Pin==outPin)
			{
				if (!_connectionsOut[i].WasTraversed)
				{
					switch(_connectionsOut[i].Direction)
					{
						case FlowStateConnection.DirectionType.Sibling:
							siblingConnections.Add(_connectionsOut[i]); 
							break;
						case FlowStateConnection.DirectionType.Submerge: 
							submergingConnections.Add(_connectionsOut[i]); 
							break;
						case FlowStateConnection.DirectionType.Emerge:
							if(emergingConnection!=null)
							{
								Debug.LogError("There was already a emerging outgoing connection for this flow state ('" + this._stateName + "'). This is prohibeted.");
								Debug.LogError("Overwriting emerging target: " + emergingConnection.Target._stateName + " with new target: " + _connectionsOut[i].Target._stateName);
							}
							emergingConnection = _connectionsOut[i]; 
							break;
					}
				}
			}
			else
			{
				if(unreachableStates==null)
				{
					unreachableStates = new List<FlowState>();
				}

				if(! (_connectionsOut[i].Target is OrState) )
				{
					unreachableStates.Add(_connectionsOut[i].Target);
				}
			}
		}

		List<FlowState> followingFlowStates = new List<FlowState>(); 

		// otherwise check subsequent states that are submerged within the current flow tree
		if(submergingConnections.Count>0)
		{
			if(emergingConnection!=null)
			{
				Debug.LogError("A state has connections emerging at submerging at the same time. This is not allowed.");
			}

			foreach(FlowStateConnection con in submergingConnections)
			{
				con.WasTraversed = true;
				followingFlowStates.Add(con.Target);
			}

			return followingFlowStates;
		}
		
		// connect to siblings first after current state execution
		if(emergingConnection!=null)
		{
			List<FlowStateConnection> siblingCopy = new List<FlowStateConnection>(siblingConnections);
			
			foreach(FlowStateConnection con in siblingCopy)
			{
				con.WasTraversed = true;
				followingFlowStates.Add(con.Target);
			}

			// The parent's connections are taken whatever their pin or traversal state.
			foreach(FlowStateConnection parentConnection in emergingConnection.Target.ConnectionsOut)
			{
				// only submerge states are directly connected to success
				if(parentConnection.Direction!=FlowStateConnection.DirectionType.Submerge) 
				{
					parentConnection.WasTraversed = true;
					followingFlowStates.Add(parentConnection.Target);
				}
			}
			
			return followingFlowStates;
		}
		else
		{
			foreach(FlowStateConnection con in siblingConnections)
			{
				con.WasTraversed = true;
				followingFlowStates.Add(con.Target);
			}
		}
		
		return followingFlowStates;
	}

	/// <summary>
	/// A null incoming list means the state is always executable.
	/// </summary>
	public virtual bool CanBeExecuted()
	{
		if(_connectionsIn == null)
		{
			return true;
		}
		foreach(FlowStateConnection con in _connectionsIn)
		{
			// Emerging inputs never block execution. While loading a save game, inputs flagged
			// IgnoreTraversalWhenLoading are skipped too. Any other untraversed input returns
			// false.
			if(! con.WasTraversed && con.Direction!=FlowStateConnection.DirectionType.Emerge)
			{
				if(SaveGameManager.Instance.UpdatingGameFromSaveGame) {
					if(!con.IgnoreTraversalWhenLoading)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
		}

		return true;
	}

	public virtual void Execute()
	{
		_playtimeData.WasExecuted = true;
	}

	/// <summary>
	/// By default conditions hold, so ConditionsMet becomes true right after Execute.
	/// </summary>
	protected virtual bool EvaluateConditions()
	{
		return true;
	}

	public virtual object GetPlayTimeData()
	{
		return _playtimeData;
	}
}
