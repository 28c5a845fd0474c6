using UnityEngine;

/// <summary>
/// A connection between two states. It is an asset of its own, so that the state it leaves and
/// the state it enters share it.
/// </summary>
public class FlowStateConnection : ScriptableObject
{
	public enum DirectionType
	{
		Sibling,
		Submerge,
		Emerge
	}

	public DirectionType Direction { get; set; }
	public ushort Pin { get; set; }
	public FlowState Target { get; set; }
	public bool WasTraversed { get; set; }
	public bool IgnoreTraversalWhenLoading { get; set; }
}
