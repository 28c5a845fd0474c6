using UnityEngine;

/// <summary>
/// The list of the day's debriefing: global entries with a headline, and entries per person.
/// </summary>
public class DebriefingWindow : MonoBehaviour
{
    public Transform _entryParent;
    public GameObject _globalEntryPrefab;
    public GameObject _personEntryPrefab;

    public void ClearUi()
    {
        throw new System.NotImplementedException();
    }

    public void CreateGlobalEntry(string text, string headline)
    {
        throw new System.NotImplementedException();
    }

    public void CreatePersonEntry(string personId, string text)
    {
        throw new System.NotImplementedException();
    }
}
