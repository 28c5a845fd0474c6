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
    public UpdateDrag _updateDrag;

    /// <summary>
    /// The text's person ids are shown as the names the player knows; the label's drag carries the
    /// entry's update.
    /// </summary>
    public void ApplyData(Person.DataEntry entry, Color backgroundColor)
    {
        _updateDrag.UpdateProfileStateId = entry.updateStateId;
        _updateDrag.UpdateText = entry.Text;
        _text.text = entry.Text;
        NameResolver.Instance.RegisterAndUpdateNames(_text);
        _background.color = backgroundColor;
        _newEntryIndicator.SetActive(!entry.WasSeen);
    }
}
