/*
 * Pairs the state an edge leaves with the state it enters.
 */
using System;

[Serializable]
public class FlowEdge
{
	public FlowState FromState { get; set; }
	public FlowState ToState { get; set; }
}
