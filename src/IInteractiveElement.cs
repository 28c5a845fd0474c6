/// <summary>
/// An element of imported content laid out into a document: a text paragraph, an image or a drop slot.
/// </summary>
public interface IInteractiveElement
{
}
