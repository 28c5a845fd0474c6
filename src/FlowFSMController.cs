using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the story flow of the current day, one tick at a time.
/// </summary>
public class FlowFSMController : MonoBehaviour
{
	public static HashSet<FlowState> DirtyStates = new HashSet<FlowState>();

	public List<FlowData> _flows = new List<FlowData>();
	public float _timeBetweenTicks = 0.5f;

	public List<FlowData> Flows { get { throw new System.NotImplementedException(); } }
	public int CurrentFlowIndex { get { throw new System.NotImplementedException(); } }
	public float TimeBetweenTicks { get { throw new System.NotImplementedException(); } }
	public bool IsLoading { get { throw new System.NotImplementedException(); } }
	public bool IsPlayingEndingFlow { get { throw new System.NotImplementedException(); } }

	public static FlowFSMController GetInstance()
	{
		throw new System.NotImplementedException();
	}

	public void Tick()
	{
		throw new System.NotImplementedException();
	}

	public void TickAllFSMs()
	{
		throw new System.NotImplementedException();
	}

	public FlowData.FlowOptions GetCurrentFlowOptions()
	{
		throw new System.NotImplementedException();
	}

	public IEnumerator ResetCurrentFlows()
	{
		throw new System.NotImplementedException();
	}

	public void DisableAllChunksFromOldDays()
	{
		throw new System.NotImplementedException();
	}

	public bool CurrentFlowIsLastinSequence()
	{
		throw new System.NotImplementedException();
	}

	public string GetNextEpisodeName()
	{
		throw new System.NotImplementedException();
	}

	public void ContinueWithNextFlow()
	{
		throw new System.NotImplementedException();
	}
}
