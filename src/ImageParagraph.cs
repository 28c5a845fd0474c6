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
        throw new NotImplementedException();
    }

    public bool CanBeClicked()
    {
        throw new NotImplementedException();
    }
}
