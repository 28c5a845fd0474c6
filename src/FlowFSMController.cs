using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Orwell.Saving;
using UnityEngine;

/// <summary>
/// Runs the story flow of the current day. Each tick the reached states that can be executed are
/// executed, and those whose conditions are met hand the flow on along their outgoing connections.
/// While a save game is replayed, states run in the saved order and take their conditions from it.
/// </summary>
public class FlowFSMController : MonoBehaviour
{
	/// <summary>
	/// States changed from outside; the controller ticks on the next frame to pick them up.
	/// </summary>
	public static HashSet<FlowState> DirtyStates = new HashSet<FlowState>();

	private static FlowFSMController _instance;

	public List<FlowData> _flows = new List<FlowData>();
	public float _timeBetweenTicks = 0.5f;

	private int _currentFlowIndex;
	private List<FlowState> _activeStates = new List<FlowState>();
	private HashSet<long> _executedStateIds = new HashSet<long>();
	private Coroutine _tickRoutine;
	private bool _isLoading = true;
	private bool _flowEnded;
	private bool _ticking;
	private bool _tickAgain;
	private bool _continueAfterTick;

	public List<FlowData> Flows { get { return _flows; } }
	public int CurrentFlowIndex { get { return _currentFlowIndex; } }
	public float TimeBetweenTicks { get { return _timeBetweenTicks; } }
	public bool IsLoading { get { return _isLoading; } }
	/// <summary>
	/// True once the last flow of the sequence has run out of states.
	/// </summary>
	public bool IsPlayingEndingFlow { get { return _flowEnded && CurrentFlowIsLastinSequence(); } }

	public static FlowFSMController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	void Start()
	{
		EnterFlow(0);
		Tick();
		_tickRoutine = StartCoroutine(TickRegularly());
	}

	void Update()
	{
		if (DirtyStates.Count > 0)
		{
			DirtyStates.Clear();
			Tick();
		}
	}

	IEnumerator TickRegularly()
	{
		while (true)
		{
			yield return new WaitForSeconds(_timeBetweenTicks);
			Tick();
		}
	}

	/// <summary>
	/// Runs the current flow as far as it goes. A call made while a tick runs (e.g. by a state's
	/// Execute) makes that tick run once more instead.
	/// </summary>
	public void Tick()
	{
		if (_ticking)
		{
			_tickAgain = true;
			return;
		}

		_ticking = true;
		try
		{
			do
			{
				_tickAgain = false;
				while (TickStates())
				{
				}
			} while (_tickAgain);
		}
		finally
		{
			_ticking = false;
		}

		if (_continueAfterTick)
		{
			_continueAfterTick = false;
			ContinueWithNextFlow();
			return;
		}

		if (_activeStates.Count == 0 && !_flowEnded)
		{
			_flowEnded = true;
			Debug.Log("FlowFSMController: flow " + _currentFlowIndex + " has ended.");
		}
	}

	/// <summary>
	/// The controller runs one flow at a time, so this ticks it.
	/// </summary>
	public void TickAllFSMs()
	{
		Tick();
	}

	public FlowData.FlowOptions GetCurrentFlowOptions()
	{
		return _flows[_currentFlowIndex]._options;
	}

	/// <summary>
	/// Stops the flow and resets the runtime progress of every flow's states and connections, one
	/// flow per frame.
	/// </summary>
	public IEnumerator ResetCurrentFlows()
	{
		_isLoading = true;
		if (_tickRoutine != null)
		{
			StopCoroutine(_tickRoutine);
			_tickRoutine = null;
		}
		_activeStates.Clear();
		_executedStateIds.Clear();

		foreach (FlowData flow in _flows)
		{
			foreach (FlowState state in flow._states._states)
			{
				state.OnEnable();
				if (state.ConnectionsOut != null)
				{
					foreach (FlowStateConnection connection in state.ConnectionsOut)
					{
						connection.WasTraversed = false;
					}
				}
			}
			yield return null;
		}

		_currentFlowIndex = 0;
		_flowEnded = false;
		_isLoading = false;
	}

	/// <summary>
	/// Data chunks of the days before the current one that were not submitted expire.
	/// </summary>
	public void DisableAllChunksFromOldDays()
	{
		for (int day = 0; day < _currentFlowIndex; day++)
		{
			NewDataChunkState[] chunkStates = FlowData.GetAllImportedChunkStates(day);
			if (chunkStates == null)
			{
				continue;
			}
			foreach (NewDataChunkState chunkState in chunkStates)
			{
				List<DataChunk> chunks = Cosmos.GetInstance().GetDataChunks(chunkState.ChunkId);
				if (chunks == null)
				{
					continue;
				}
				foreach (DataChunk chunk in chunks)
				{
					if (chunk != null && !chunk.WasSubmitted)
					{
						chunk.HasExpired = true;
					}
				}
			}
		}
	}

	public bool CurrentFlowIsLastinSequence()
	{
		return _currentFlowIndex >= _flows.Count - 1;
	}

	public string GetNextEpisodeName()
	{
		return CurrentFlowIsLastinSequence() ? string.Empty : _flows[_currentFlowIndex + 1]._episodeName;
	}

	/// <summary>
	/// Enters the next day's flow, and the date tool the next day's date; asked for during a tick,
	/// once that tick is done.
	/// </summary>
	public void ContinueWithNextFlow()
	{
		if (_ticking)
		{
			_continueAfterTick = true;
			return;
		}
		if (CurrentFlowIsLastinSequence())
		{
			Debug.LogError("FlowFSMController.ContinueWithNextFlow: flow " + _currentFlowIndex + " is the last in the sequence.");
			return;
		}

		EnterFlow(_currentFlowIndex + 1);
		Orwell.Applications.ApplicationManager.DateTool.IncreaseDayIndex();
		if (!SaveGameManager.Instance.UpdatingGameFromSaveGame)
		{
			DisableAllChunksFromOldDays();
		}
		Tick();
	}

	/// <summary>
	/// Starts the flow at its starting nodes. The save keeps the flow version a day was first
	/// played with; a replayed save is adapted to the changes made since.
	/// </summary>
	void EnterFlow(int index)
	{
		_currentFlowIndex = index;
		_flowEnded = false;

		FlowStateCollectionObject states = _flows[index]._states;
		SaveGameManager saveGameManager = SaveGameManager.Instance;
		if (saveGameManager.UpdatingGameFromSaveGame)
		{
			saveGameManager.AssertSaveGameCompatibility(index);
		}
		if (saveGameManager.CurrentSession.LevelFlowVersionNumbers[index] == 0)
		{
			saveGameManager.SaveFlowVersionNumber(index, states._flowChangesReferences.Count);
		}

		_activeStates = new List<FlowState>(states._startingNodes);
		_isLoading = false;
	}

	bool TickStates()
	{
		bool progressed = false;
		foreach (FlowState state in _activeStates.ToList())
		{
			// a state may have left the list meanwhile, e.g. when the day changed
			if (!_activeStates.Contains(state))
			{
				continue;
			}
			if (!state.WasExecuted)
			{
				if (!state.CanBeExecuted() || !IsInSaveGameOrder(state))
				{
					continue;
				}
				ExecuteState(state);
				progressed = true;
			}
			if (TryAdvance(state))
			{
				progressed = true;
			}
		}
		return progressed;
	}

	/// <summary>
	/// While a save is replayed, a state runs only when it is the next one the save executed, unless
	/// it ignores the loading order; a state the save never executed waits until the replay ends.
	/// </summary>
	bool IsInSaveGameOrder(FlowState state)
	{
		SaveGameManager saveGameManager = SaveGameManager.Instance;
		if (!saveGameManager.UpdatingGameFromSaveGame || state.IgnoreSaveGameLoadingOrder)
		{
			return true;
		}

		long nextId = saveGameManager.GetNextExecutedStateId();
		// states that already ran out of order are passed over
		while (nextId != -1 && _executedStateIds.Contains(nextId))
		{
			saveGameManager.IncreaseLoadingExecutedStateCount();
			nextId = saveGameManager.GetNextExecutedStateId();
		}
		return nextId == state._objectId;
	}

	void ExecuteState(FlowState state)
	{
		SaveGameManager saveGameManager = SaveGameManager.Instance;
		if (saveGameManager.UpdatingGameFromSaveGame && saveGameManager.GetNextExecutedStateId() == state._objectId)
		{
			saveGameManager.IncreaseLoadingExecutedStateCount();
		}
		else
		{
			saveGameManager.AddExecutedStateToSession(state._objectId);
		}
		_executedStateIds.Add(state._objectId);

		state.Execute();
	}

	/// <summary>
	/// Advances an executed state whose conditions are met. While a save is replayed, conditions
	/// come from the save; only states added by a newer flow are evaluated.
	/// </summary>
	bool TryAdvance(FlowState state)
	{
		SaveGameManager saveGameManager = SaveGameManager.Instance;
		bool replaying = saveGameManager.UpdatingGameFromSaveGame;
		if (replaying && saveGameManager.RequestConditionMetStateFromSession(state))
		{
			state.SetConditionsMetDueToSavegame();
			Advance(state);
			saveGameManager.IncreaseLoadingConditionMetCount();
			return true;
		}
		if ((replaying && !state.IgnoreSaveGameLoadingOrder) || !state.ConditionsMet)
		{
			return false;
		}

		saveGameManager.AddPositiveConditionStateToSession(state);
		Advance(state);
		if (replaying)
		{
			saveGameManager.IncreaseLoadingConditionMetCount();
		}
		return true;
	}

	void Advance(FlowState state)
	{
		_activeStates.Remove(state);
		if (!state.HasConnectionsOut())
		{
			return;
		}

		List<FlowStateConnection> untraveled = state.ConnectionsOut.Where(c => !c.WasTraversed).ToList();
		List<FlowState> unreachableStates = null;
		List<FlowState> followingStates = state.AdvanceUntraveledOutgoingConnections(ref unreachableStates);

		// a state whose connections leave on several pins took a decision: its outcome is kept
		FlowStateConnection taken = untraveled.FirstOrDefault(c => c.WasTraversed);
		if (taken != null && state.ConnectionsOut.Any(c => c.Pin != taken.Pin))
		{
			SaveGameManager.Instance.AddIfElseOutcomeToSession(state._objectId, taken.Pin);
		}

		if (unreachableStates != null)
		{
			foreach (FlowState unreachable in unreachableStates)
			{
				_activeStates.Remove(unreachable);
			}
		}
		foreach (FlowState following in followingStates)
		{
			if (!following.WasExecuted && !_activeStates.Contains(following))
			{
				_activeStates.Add(following);
			}
		}
	}
}
