using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A plain state for flows built in tests: it logs its execution and takes its conditions and its
/// outgoing pin from the test.
/// </summary>
public class TestState : FlowState
{
    public List<string> Log;
    public bool Conditions = true;
    public ushort OutPin;

    public override bool WaitsForUserInteraction() { return false; }
    public override void Execute() { base.Execute(); Log?.Add(_stateName); }
    protected override bool EvaluateConditions() { return Conditions; }
    protected override ushort EvaluateOutgoingConnectionPin() { return OutPin; }
}

/// <summary>
/// Builds flows in code.
/// </summary>
public static class FlowBuilder
{
    public static T State<T>(long id, List<string> log = null) where T : FlowState
    {
        T state = ScriptableObject.CreateInstance<T>();
        state._objectId = id;
        state._stateName = "s" + id;
        if (state is TestState test) test.Log = log;
        return state;
    }

    public static FlowStateConnection Connect(FlowState from, FlowState to,
        FlowStateConnection.DirectionType direction = FlowStateConnection.DirectionType.Sibling, ushort pin = 0)
    {
        FlowStateConnection connection = ScriptableObject.CreateInstance<FlowStateConnection>();
        connection.Direction = direction;
        connection.Pin = pin;
        connection.Target = to;
        from.ConnectionsOut.Add(connection);
        to.ConnectionsIn.Add(connection);
        return connection;
    }

    /// <summary>A day's flow of the given states, the first one starting it.</summary>
    public static FlowData Day(int index, params FlowState[] states)
    {
        FlowStateCollectionObject collection = ScriptableObject.CreateInstance<FlowStateCollectionObject>();
        collection._states.AddRange(states);
        collection._startingNodes.Add(states[0]);
        FlowData flow = ScriptableObject.CreateInstance<FlowData>();
        flow._dayIndex = index;
        flow._episodeName = "Episode " + (index + 1) + ": Day " + (index + 1);
        flow._states = collection;
        return flow;
    }
}
