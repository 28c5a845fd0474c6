/*
 * A serializable flag recording whether a state was executed.
 */
using System;

[Serializable]
public class StatePlaytimeData
{
	public bool WasExecuted { get; set; }
}
