/*
 * Pairs a flow state with its numeric id, serializable together.
 */
using System;

[Serializable]
public class StateReference
{
	public FlowState State { get; set; }
	public long StateID { get; set; }
}
