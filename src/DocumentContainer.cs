using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the documents that belong together, such as the pages of an online presence.
/// </summary>
[Serializable]
public class DocumentContainer : MonoBehaviour
{
    public List<Document> _documents = new List<Document>();

    public List<Document> GetDocuments()
    {
        return _documents;
    }
}
