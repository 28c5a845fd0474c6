using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Orwell.Documents;
using Orwell.Saving;

/// <summary>
/// The registry of the game world: its persons, its documents by id (insider documents apart) and,
/// per chunk id, the data chunk components that show it. Documents and chunks register themselves.
/// </summary>
public class Cosmos : MonoBehaviour
{
    static Cosmos _instance;

    public List<Person> _persons = new List<Person>();
    public Dictionary<string, Document> _documentsEng = new Dictionary<string, Document>();
    public Dictionary<string, Document> _insiderDocumentsEng = new Dictionary<string, Document>();

    readonly Dictionary<string, List<DataChunk>> _dataChunks = new Dictionary<string, List<DataChunk>>();

    public static Cosmos GetInstance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<Cosmos>();
            if (_instance == null)
                _instance = new GameObject("Cosmos").AddComponent<Cosmos>();
        }
        return _instance;
    }

    public void Add(Person person)
    {
        _persons.RemoveAll(p => p.Id == person.Id);
        _persons.Add(person);
    }

    public void Add(Document document)
    {
        if (document._documentType == Document.DocumentType.InsiderDocument)
            _insiderDocumentsEng[document._id] = document;
        else
            _documentsEng[document._id] = document;
    }

    public void Add(DataChunk chunk)
    {
        List<DataChunk> chunks;
        if (!_dataChunks.TryGetValue(chunk.Id, out chunks))
        {
            chunks = new List<DataChunk>();
            _dataChunks.Add(chunk.Id, chunks);
        }
        if (!chunks.Contains(chunk))
            chunks.Add(chunk);
    }

    public Person GetPerson(string personId)
    {
        return _persons.Find(p => p.Id == personId);
    }

    public Document GetDocument(string documentId, bool isInsiderDocument)
    {
        Document document;
        (isInsiderDocument ? _insiderDocumentsEng : _documentsEng).TryGetValue(documentId, out document);
        return document;
    }

    public Mail GetMail(long mailId)
    {
        return _documentsEng.Values.OfType<Mail>().FirstOrDefault(m => m != null && m.MailId == mailId);
    }

    /// <summary>
    /// Every live chunk component showing the chunk id, or null when there is none.
    /// </summary>
    public List<DataChunk> GetDataChunks(string chunkId)
    {
        List<DataChunk> chunks;
        if (chunkId == null || !_dataChunks.TryGetValue(chunkId, out chunks))
            return null;
        chunks.RemoveAll(c => c == null);
        return chunks.Count > 0 ? chunks : null;
    }

    List<DataChunk> GetChunksOrNone(string chunkId)
    {
        return GetDataChunks(chunkId) ?? new List<DataChunk>();
    }

    /// <summary>
    /// Every copy of the chunk id counts as inserted into the profile (and as submitted when asked).
    /// </summary>
    public void MarkChunksInserted(DataChunk chunk, string chunkId, bool markSubmitted)
    {
        foreach (DataChunk c in GetChunksOrNone(chunkId))
        {
            c.WasInsertedIntoProfile = true;
            if (markSubmitted)
                c.WasSubmitted = true;
            c.ForceUpdateColors();
        }
    }

    /// <summary>
    /// The chunks whose every profile update this chunk's updates replace get void: the profile
    /// already has more precise data.
    /// </summary>
    public void SetReplacedChunksInactive(DataChunk chunk)
    {
        if (chunk.ChunkState == null)
            return;
        foreach (List<UpdateProfileState> updates in chunk.ChunkState.ProfileUpdateStates.Values)
            foreach (UpdateProfileState update in updates)
                foreach (UpdateProfileState replaced in update.RemovesProfileUpdates)
                    if (replaced.ParentChunkState != null && replaced.ParentChunkState.AllUpdatesObsoleteDueToMorePreciseData())
                        MarkChunksHaveMorePreciseData(replaced.ParentChunkState);
    }

    /// <summary>
    /// The chunks that conflict with an inserted chunk can no longer be used.
    /// </summary>
    public void MarkConflictingChunksInserted(DataChunk chunk)
    {
        if (!chunk.HasConflictingDataChunks())
            return;
        foreach (string conflictingId in chunk.ChunkState.ConflictingDataChunks)
        {
            foreach (DataChunk c in GetChunksOrNone(conflictingId))
            {
                c.InactiveDueToInsertingOtherConflictingChunk = true;
                c.ForceUpdateColors();
            }
        }
    }

    public void MarkChunksHaveMorePreciseData(NewDataChunkState state)
    {
        foreach (DataChunk c in GetChunksOrNone(state.ChunkId))
        {
            c.AlreadyHasMorePreciseData = true;
            c.ForceUpdateColors();
        }
    }

    /// <summary>
    /// Ignores every copy of the chunk id, or stops ignoring them, as the given chunk is not or is ignored.
    /// </summary>
    public void ToggleIgnoreChunks(DataChunk chunk, string chunkId)
    {
        bool ignore = !chunk.IsIgnored;
        foreach (DataChunk c in GetChunksOrNone(chunkId))
        {
            c.IsIgnored = ignore;
            c.ForceUpdateColors();
        }
        SaveGameManager manager = SaveGameManager.Instance;
        if (manager != null && manager.CurrentSession != null && !manager.UpdatingGameFromSaveGame)
            manager.FlagChunkAsIgnored(chunkId, ignore);
    }
}
