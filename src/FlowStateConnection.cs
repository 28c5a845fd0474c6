using System;

[Serializable]
public class FlowStateConnection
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
