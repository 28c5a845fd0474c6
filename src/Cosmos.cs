using System.Collections.Generic;
using UnityEngine;
using Orwell.Documents;

/// <summary>
/// The registry of the game world: persons, documents and the data chunk components that show each chunk id.
/// </summary>
public class Cosmos : MonoBehaviour
{
    public Dictionary<string, Document> _documentsEng = new Dictionary<string, Document>();
    public Dictionary<string, Document> _insiderDocumentsEng = new Dictionary<string, Document>();

    public static Cosmos GetInstance()
    {
        throw new System.NotImplementedException();
    }

    public void Add(Person person)
    {
        throw new System.NotImplementedException();
    }

    public void Add(Document document)
    {
        throw new System.NotImplementedException();
    }

    public void Add(DataChunk chunk)
    {
        throw new System.NotImplementedException();
    }

    public Person GetPerson(string personId)
    {
        throw new System.NotImplementedException();
    }

    public Document GetDocument(string documentId, bool isInsiderDocument)
    {
        throw new System.NotImplementedException();
    }

    public Mail GetMail(long mailId)
    {
        throw new System.NotImplementedException();
    }

    public List<DataChunk> GetDataChunks(string chunkId)
    {
        throw new System.NotImplementedException();
    }

    public void MarkChunksInserted(DataChunk chunk, string chunkId, bool markSubmitted)
    {
        throw new System.NotImplementedException();
    }

    public void SetReplacedChunksInactive(DataChunk chunk)
    {
        throw new System.NotImplementedException();
    }

    public void MarkConflictingChunksInserted(DataChunk chunk)
    {
        throw new System.NotImplementedException();
    }

    public void MarkChunksHaveMorePreciseData(NewDataChunkState state)
    {
        throw new System.NotImplementedException();
    }

    public void ToggleIgnoreChunks(DataChunk chunk, string chunkId)
    {
        throw new System.NotImplementedException();
    }
}
