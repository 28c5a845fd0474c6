/// <summary>
/// Receives the drag of a data chunk: whether it may start, its start and its end.
/// </summary>
public interface IDataChunkDragHandler
{
    bool CanBeginDrag();
    void OnBeginDataChunkDrag(DataChunk datachunk);
    void OnEndDataChunkDrag(bool dragWasAborted);
}
