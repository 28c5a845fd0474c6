using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label of the profiler showing one data entry of a person.
/// </summary>
public class PersonDataEntry : MonoBehaviour
{
    public TextMeshProUGUI _text;
    public Image _background;

    public void ApplyData(Person.DataEntry entry, Color backgroundColor)
    {
        throw new System.NotImplementedException();
    }
}
