using System;

/// <summary>
/// An imported image: the object it fills, and the chunk it shows or the document it links to, if any.
/// </summary>
[Serializable]
public class ImageParagraph : IInteractiveElement
{
    public string ImageId;
    public string DataChunkId;
    public string LinkTargetDocumentId;

    public bool CanBeDragged()
    {
        return !string.IsNullOrEmpty(DataChunkId);
    }

    public bool CanBeClicked()
    {
        return !string.IsNullOrEmpty(LinkTargetDocumentId);
    }
}
