using System;

/// <summary>
/// An imported drop slot for profile updates, named by its id.
/// </summary>
[Serializable]
public class DropSlotParagraph : IInteractiveElement
{
    public string DropSlotId;
}
