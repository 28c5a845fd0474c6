/// <summary>
/// Receives the drag of a data chunk: whether it may start, its start, its end and its drop.
/// </summary>
public interface IDataChunkDragHandler
{
    bool CanBeginDrag();
    void OnBeginDataChunkDrag(DataChunk datachunk);
    void OnEndDataChunkDrag(bool dragWasAborted);
    void OnDataChunkDrop(DataChunk datachunk);
}
