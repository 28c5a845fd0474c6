using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Writes persons' known names into texts in place of their ids and keeps them current when a name changes.
/// </summary>
public class NameResolver : MonoBehaviour
{
    public static NameResolver Instance { get { throw new System.NotImplementedException(); } }

    public void RegisterAndUpdateNames(TextMeshProUGUI textField, NameOccurrence.DocumentType docType = NameOccurrence.DocumentType.Neither)
    {
        throw new System.NotImplementedException();
    }

    public void UpdateOccurences(TextMeshProUGUI textField, NameOccurrence.DocumentType docType)
    {
        throw new System.NotImplementedException();
    }

    public void UnregisterOccurrences(TextMeshProUGUI textField)
    {
        throw new System.NotImplementedException();
    }

    public string GetKnownName(string personId)
    {
        throw new System.NotImplementedException();
    }

    public string GetUpdatedNames(string text, Dictionary<string, string> newPersonNames)
    {
        throw new System.NotImplementedException();
    }
}
