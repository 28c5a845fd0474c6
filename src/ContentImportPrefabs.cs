using UnityEngine;

/// <summary>
/// The prefabs that imported content and the in-game menu are built from.
/// </summary>
public class ContentImportPrefabs : MonoBehaviour
{
    static ContentImportPrefabs _instance;

    public GameObject _dummyElementContainer;
    public GameObject _dummyImagePrefab;
    public GameObject _dummyTextTMPImportPrefab;
    public GameObject _newObjectiveIngameMenuEntry;
    public GameObject _completedObjectiveIngameMenuEntry;

    public static ContentImportPrefabs Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<ContentImportPrefabs>();
            return _instance;
        }
    }
}
