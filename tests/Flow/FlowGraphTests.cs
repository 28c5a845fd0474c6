/*
 * Tests how flow states are traversed: the controller's walk through sibling, submerge and emerge
 * connections, the choice of outgoing pin, conflicting emerges, the latching of conditions, and
 * when incoming connections allow execution. StartFlow builds a controller with a SaveGameManager
 * and runs one frame, after which the first day has run as far as its states allow. The other
 * tests call the states directly.
 */
using System.Collections.Generic;
using System.Linq;
using Orwell.Saving;
using UnityEngine;
using Xunit;
using static FlowBuilder;
using Direction = FlowStateConnection.DirectionType;

public class FlowGraphTests : EngineTest
{
    /// <summary>
    /// Passed to the test states so the names of executed states are collected in order.
    /// </summary>
    private readonly List<string> _log = new List<string>();

    private FlowFSMController StartFlow(params FlowData[] days)
    {
        FlowFSMController controller = null;
        Engine.Build(() =>
        {
            new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
            controller = new GameObject("Flow").AddComponent<FlowFSMController>();
            controller._flows.AddRange(days);
        });
        Engine.Frame();
        return controller;
    }

    [Fact]
    public void ControllerFollowsSiblingsSubmergesAndEmergesOnce()
    {
        TestState start = State<TestState>(1, _log), parent = State<TestState>(2, _log);
        TestState child1 = State<TestState>(3, _log), child2 = State<TestState>(4, _log);
        TestState after = State<TestState>(5, _log), otherPin = State<TestState>(6, _log);
        // Start leads to parent on pin 0 and to otherPin on pin 1. Parent submerges into child1,
        // child1 leads to child2, which emerges back to parent, and then parent's sibling after
        // runs.
        Connect(start, parent);
        Connect(start, otherPin, pin: 1);
        Connect(parent, child1, Direction.Submerge);
        Connect(parent, after);
        Connect(child1, child2);
        Connect(child2, parent, Direction.Emerge);

        FlowFSMController controller = StartFlow(Day(0, start, parent, child1, child2, after, otherPin));

        // The default OutPin 0 skips otherPin, and after the emerge, both of parent's outgoing
        // connections count as traversed.
        Assert.Equal(new[] { "s1", "s2", "s3", "s4", "s5" }, _log);
        Assert.False(otherPin.WasExecuted);
        Assert.All(parent.ConnectionsOut, c => Assert.True(c.WasTraversed));

        // A further tick and two more seconds execute nothing new.
        controller.Tick();
        Engine.RunFor(2f);
        Assert.Equal(5, _log.Count);

        // Resetting the current flows clears the executed, met and traversed flags and ends
        // loading.
        controller.StartCoroutine(controller.ResetCurrentFlows());
        Engine.RunFor(0.5f);
        Assert.False(parent.WasExecuted || parent.ConditionsMet || parent.ConnectionsOut.Any(c => c.WasTraversed));
        Assert.False(controller.IsLoading);
    }

    [Fact]
    public void OtherPinsTargetsAreUnreachableButNotAnOrState()
    {
        TestState state = State<TestState>(1), taken = State<TestState>(2), skipped = State<TestState>(3);
        OrState or = State<OrState>(4);
        // OutPin 1 selects taken. The pin-0 target is returned as unreachable, but the OrState on
        // pin 0 is left out of that list.
        state.OutPin = 1;
        Connect(state, taken, pin: 1);
        Connect(state, skipped, pin: 0);
        Connect(state, or, pin: 0);

        List<FlowState> unreachable = null;
        List<FlowState> following = state.AdvanceUntraveledOutgoingConnections(ref unreachable);

        Assert.Equal(new FlowState[] { taken }, following);
        Assert.Equal(new FlowState[] { skipped }, unreachable);
        // A second call finds no untraveled connection and returns an empty list.
        Assert.Empty(state.AdvanceUntraveledOutgoingConnections(ref unreachable));
    }

    [Fact]
    public void ASecondEmergeOverwritesTheFirstWithALogAndSubmergeWins()
    {
        TestState state = State<TestState>(1), parent1 = State<TestState>(2), parent2 = State<TestState>(3);
        TestState next1 = State<TestState>(4), next2 = State<TestState>(5), inner = State<TestState>(6);
        Connect(parent1, next1);
        Connect(parent2, next2);
        Connect(parent2, inner, Direction.Submerge);
        // Of two emerge connections, the second wins and the first is logged as overwritten.
        // Parent2's sibling next2 follows, not its submerge target, and nothing is marked
        // unreachable.
        Connect(state, parent1, Direction.Emerge);
        Connect(state, parent2, Direction.Emerge);

        List<FlowState> unreachable = null;
        Assert.Equal(new FlowState[] { next2 }, state.AdvanceUntraveledOutgoingConnections(ref unreachable));
        Assert.Contains(Debug.Messages, m => m.text.Contains("Overwriting emerging target: s2 with new target: s3"));
        Assert.Null(unreachable);

        // With both a submerge and an emerge, the submerge target is returned and a message is
        // logged.
        TestState both = State<TestState>(7), child = State<TestState>(8);
        Connect(both, child, Direction.Submerge);
        Connect(both, parent1, Direction.Emerge);
        Assert.Equal(new FlowState[] { child }, both.AdvanceUntraveledOutgoingConnections(ref unreachable));
        Assert.Contains(Debug.Messages, m => m.text.Contains("emerging at submerging at the same time"));
    }

    [Fact]
    public void ConditionsLatchOnlyAfterExecutionUnlessASaveSetsThem()
    {
        TestState state = State<TestState>(1);
        Assert.False(state.ConditionsMet);

        // Executing latches ConditionsMet, so turning Conditions off afterwards does not clear it.
        state.Execute();
        Assert.True(state.ConditionsMet);
        state.Conditions = false;
        Assert.True(state.ConditionsMet);

        TestState restored = State<TestState>(2);
        restored.Conditions = false;
        // A save can set ConditionsMet without execution, even while Conditions is false.
        restored.SetConditionsMetDueToSavegame();
        Assert.True(restored.ConditionsMet);
    }

    [Fact]
    public void IncomingConnectionsBlockExecutionUnlessEmergingOrIgnoredWhileLoading()
    {
        TestState from = State<TestState>(1), other = State<TestState>(2), state = State<TestState>(3);
        OrState or = State<OrState>(4);
        // State has an emerge from other and a sibling connection from from; the OrState has two
        // sibling connections in.
        Connect(other, state, Direction.Emerge);
        FlowStateConnection added = Connect(from, state);
        Connect(from, or);
        FlowStateConnection traversed = Connect(other, or);
        StartFlow(Day(0, State<TestState>(9)));

        // Neither can run while its sibling connections are untraversed, and the emerge connection
        // does not count. For the OrState, one traversed connection is enough.
        Assert.False(state.CanBeExecuted());
        Assert.False(or.CanBeExecuted());
        traversed.WasTraversed = true;
        Assert.True(or.CanBeExecuted());

        // The ignore flag alone does not allow execution; it takes effect only once a save with
        // session states has been applied.
        added.IgnoreTraversalWhenLoading = true;
        Assert.False(state.CanBeExecuted());
        SaveGame session = new SaveGame();
        session.SessionStates.Add(99, new StateInfo());
        SaveGameManager.Instance.UpdateGame(session);
        Assert.True(state.CanBeExecuted());
    }
}
