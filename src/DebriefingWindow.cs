using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of the day's debriefing: global entries with a headline, and entries per person.
/// Each entry prefab holds two labels, the headline (or the person's name) above the text, whose
/// person ids show as names; a person entry also holds the portrait.
/// </summary>
public class DebriefingWindow : MonoBehaviour
{
    public Transform _entryParent;
    public GameObject _globalEntryPrefab;
    public GameObject _personEntryPrefab;

    public void ClearUi()
    {
        foreach (Transform entry in _entryParent)
        {
            Destroy(entry.gameObject);
        }
    }

    public void CreateGlobalEntry(string text, string headline)
    {
        CreateEntry(_globalEntryPrefab, headline, text);
    }

    public void CreatePersonEntry(string personId, string text)
    {
        GameObject entry = CreateEntry(_personEntryPrefab, NameResolver.Instance.GetKnownName(personId), text);
        Image portrait = entry.GetComponentInChildren<Image>(true);
        portrait.sprite = PortraitManager.GetPortrait(personId);
        PortraitManager.GetInstance().RegisterPortraitToBeUpdated(personId, portrait);
    }

    private GameObject CreateEntry(GameObject prefab, string headline, string text)
    {
        GameObject entry = Instantiate(prefab, _entryParent);
        entry.transform.localScale = Vector3.one;
        TextMeshProUGUI[] labels = entry.GetComponentsInChildren<TextMeshProUGUI>(true);
        labels[0].text = headline;
        labels[1].text = text;
        NameResolver.Instance.RegisterAndUpdateNames(labels[1]);
        return entry;
    }
}
