using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label of the profiler showing one data entry of a person, marked while it was not seen.
/// </summary>
public class PersonDataEntry : MonoBehaviour
{
    public TextMeshProUGUI _text;
    public Image _background;
    public GameObject _newEntryIndicator;

    /// <summary>
    /// The text's person ids are shown as the names the player knows.
    /// </summary>
    public void ApplyData(Person.DataEntry entry, Color backgroundColor)
    {
        _text.text = entry.Text;
        NameResolver.Instance.RegisterAndUpdateNames(_text);
        _background.color = backgroundColor;
        _newEntryIndicator.SetActive(!entry.WasSeen);
    }
}
